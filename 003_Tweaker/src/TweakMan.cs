/*
 * Collects the static fields and properties marked with TweakFloat or TweakBool from the calling
 * assembly and any named extra assemblies, wraps each in a Tweakable, and sorts them by name.
 * Initialize must run first: the TweakerScreen it creates builds its menu entries from
 * TweakMan.Instance.Tweakables in its constructor and adds none later. Menu entries route each
 * step through Increment and Decrement, which write the new value back to the static member.
 * ToggleTweakerScreen opens and closes the screen based on its Enabled flag.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Core;
using Core.Render;

namespace Tweaker
{
	/*
	 * TweakMan
	 * Manages keeping track of and accessing tweakable variables in-game
	 */
	public class TweakMan : Singleton<TweakMan>
	{
		// Graphical tweakable screen
		private Game game;
		/// <summary>
		/// Assigned by Initialize and null until then, so ToggleTweakerScreen fails if it is called
		/// earlier.
		/// </summary>
		private TweakerScreen screen;
		public TweakerScreen Screen
		{
			get { return screen; }
		}

		/// <summary>
		/// Only Initialize fills this list and nothing clears it, so a second Initialize call
		/// appends a second copy of each tweakable.
		/// </summary>
		private List<Tweakable> tweakables = new List<Tweakable>();
		public List<Tweakable> Tweakables
		{
			get { return tweakables; }
			private set { tweakables = value; }
		}

		#region Parsing in initialisation
		public void Initialize(Game game, List<string> additionalAssemblyNames)
		{
			this.game = game;

			// load all types in the calling assembly and the additional assemblies
			Assembly[] assemblies = new Assembly[additionalAssemblyNames.Count + 1];
			// Resolves to the assembly whose code called Initialize, so the caller's own
			// tweakables are found without naming that assembly.
			assemblies[0] = Assembly.GetCallingAssembly();
			int index = 1;
			foreach (string name in additionalAssemblyNames)
			{
				// Loads each assembly by name; an empty list leaves only the calling assembly to
				// search.
				assemblies[index] = Assembly.Load(name);
				index++;
			}

			// gather the tweakable variables
			foreach (Assembly asm in assemblies)
			{
				foreach (Type type in asm.GetTypes())
				{
					AddTweakablesFromType(type);
				}
			}

			// sort tweakables alphabetically
			Tweakables.Sort();

			// create the screen
			screen = new TweakerScreen(game);
			// The screen starts disabled and hidden until ToggleTweakerScreen shows it.
			HideTweakerScreen();
		}

		/// <summary>
		/// Searches only static members, because values are read here and written later with a null
		/// target. Fields and properties are parsed in separate try blocks. A NotSupportedException
		/// is printed and ends only the current pass, and tweakables already added stay in the
		/// list.
		/// </summary>
		private void AddTweakablesFromType(Type type)
		{
			// parse fields
			try
			{
				foreach (FieldInfo fieldInfo in type.GetFields(BindingFlags.Static | BindingFlags.Public |
															   BindingFlags.NonPublic))
				{
					object[] attributes = fieldInfo.GetCustomAttributes(typeof(TweakFloat), false);
					foreach (Attribute attr in attributes)
					{
						TweakFloat attribute = (TweakFloat)attr;

						// The name is the reflected type's full name plus the member name, so
						// field Speed in Game.Player gives "Game.Player.Speed". The unboxing cast
						// needs the field's type to be exactly float.
						TweakableFloat member = new TweakableFloat(fieldInfo.ReflectedType + "." + fieldInfo.Name, fieldInfo,
																  (float)fieldInfo.GetValue(null), attribute.Min, attribute.Max);
						Tweakables.Add(member);
					}

					attributes = fieldInfo.GetCustomAttributes(typeof(TweakBool), false);
					foreach (Attribute attr in attributes)
					{
						TweakBool attribute = (TweakBool)attr;

						// The cast needs a bool field, and the value read here becomes both the
						// current and the default value.
						TweakableBool member = new TweakableBool(fieldInfo.ReflectedType + "." + fieldInfo.Name, fieldInfo,
																  (bool)fieldInfo.GetValue(null));
						Tweakables.Add(member);
					}
				}
			}
			catch (NotSupportedException exc) { Console.Out.WriteLine(exc); }


			// parse properties
			try
			{
				foreach (PropertyInfo propInfo in type.GetProperties(BindingFlags.Static | BindingFlags.Public |
															   BindingFlags.NonPublic))
				{
					object[] attributes = propInfo.GetCustomAttributes(typeof(TweakFloat), false);
					foreach (Attribute attr in attributes)
					{
						TweakFloat attribute = (TweakFloat)attr;

						// The getter is called with a null target and no index arguments, so only
						// static properties without indexers can be read.
						TweakableFloat member = new TweakableFloat(propInfo.ReflectedType + "." + propInfo.Name, propInfo,
																  (float)propInfo.GetValue(null, null), attribute.Min, attribute.Max);
						Tweakables.Add(member);
					}

					attributes = propInfo.GetCustomAttributes(typeof(TweakBool), false);
					foreach (Attribute attr in attributes)
					{
						TweakBool attribute = (TweakBool)attr;

						TweakableBool member = new TweakableBool(propInfo.ReflectedType + "." + propInfo.Name, propInfo,
																  (bool)propInfo.GetValue(null, null));
						Tweakables.Add(member);
					}
				}
			}
			catch (NotSupportedException exc) { Console.Out.WriteLine(exc); }
		}
		#endregion

		#region Gathering in updates from inputs

		public void Increment(Tweakable t)
		{
			// Contains compares by reference because Tweakable does not override Equals, so a
			// Tweakable that was not gathered here is silently ignored.
			if (tweakables.Contains(t))
				t.Increment();
		}

		public void Decrement(Tweakable t)
		{
			if (tweakables.Contains(t))
				t.Decrement();
		}

		public void ToggleTweakerScreen(PlayerIndex playerIndex)
		{
			TweakerScreen tweaker = screen;
			// The screen's Enabled flag is the only record of whether the menu is open.
			if (tweaker.Enabled)
			{
				HideTweakerScreen();
			}
			else
			{
				ShowTweakerScreen(playerIndex);
			}
		}

		protected void ShowTweakerScreen(PlayerIndex playerIndex)
		{
			// Binds the menu to the player who opened it, so the screen reads input from that
			// player only.
			screen.ControllingPlayer = playerIndex;
			screen.Enabled = true;
			screen.Visible = true;
		}

		protected void HideTweakerScreen()
		{
			// Both flags are cleared together, just as ShowTweakerScreen sets both, which lets
			// Enabled alone stand for the open state.
			screen.Enabled = false;
			screen.Visible = false;
		}
		#endregion

		#region Debug...?
		public void Debug_ListAll()
		{
			int i = 0;
			foreach (Tweakable t in this.Tweakables)
			{
				// Prints one line per tweakable, for example "Game.Player.Speed: 5 [default: 5,
				// min: 0, max: 10]".
				Console.Out.WriteLine(t.Name + ": " + t.GetValue() + " [default: " + t.GetDefaultValue()
									  + ", min: " + t.GetMinValue() + ", max: " + t.GetMaxValue() + "]");
				i++;
			}
		}
		#endregion
	}
}
