/*
 * An examinable gravestone. It draws a single-frame sprite and shows an "Examine" callout above
 * itself while the player touches it. On Activate it opens a message box with its text, which is
 * closed with an "Okay" input.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Core;
using DLCLib.Input;
using DLCLib.Physics;
using DLCLib.Screens;
using DLCLib.World;
using GameStateManagement;

using DLCLib.World.Props;
using DLCLib.Render;

 
namespace DLCLib.World.Props
{
	public class GravestoneProp : Prop, IActivatable
	{
		protected static Vector2 SIZE = new Vector2(0.5f);

		protected Animation idleAnim;

		protected string message;

		public GravestoneProp(Vector2 position, string message)
			: base(position, SIZE)
		{
			// Literal backslash-n pairs in the given text become real line breaks, so "Rest\nhere"
			// (with a literal backslash) shows on two lines.
			this.message = message.Replace("\\n", "\n");
		}

		override public void LoadContent()
		{
			// The stone always faces right.
			FacingRight = true;

			SpriteSheetRuntime.SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.BaseCharacterSpriteSheet;
			// With one frame, the 0.4 s frame time never changes the picture.
			idleAnim = new Animation(spriteSheet.Texture,
			                         new List<Rectangle>
			                         {
				spriteSheet.SourceRectangle("gravestone")
			},
			0.4f);

			animPlayer.Play(idleAnim);
		}

		/// <summary>
		/// Always reports success and opens the box for the controlling player.
		/// </summary>
		public bool Activate()
		{
			var messageBoxScreen = new MessageBoxScreen(message);

			List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
			List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
			List<InputAction> actions = new List<InputAction>();
			actions.Add(InputAction.Action);
			actions.Add(InputAction.Jump);
			// The "Okay" input takes the second slot, and the other two stay empty.
			messageBoxScreen.SetInputs(null,
									   new MenuInput(buttons, keys, actions, "Okay", messageBoxScreen.OnAccept),
									   null);
			DLCScreenManager.Instance.AddScreen(messageBoxScreen, DLCScreenManager.Instance.GetControllingPlayer());

			return true;
		}

		override public bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			if (objB.Entity is Player)
			{
				// The callout sits 1.5 m above the prop and is requested again on every contact
				// callback with a player; the return value still comes from the base class.
				Vector2 position = objA.Position - new Vector2(0, 1.5f);
				SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(position,
				        Buttons.X,
				        InputAction.Action,
				        "Examine");
			}

			return base.OnCollision(objA, objB);
		}
	}
}
