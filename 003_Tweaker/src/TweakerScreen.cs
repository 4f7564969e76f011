/// <summary>
/// A minimalistic menu screen, which uses the values of
/// Tweakable in TweakMan
/// </summary>

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Core;
using Core.Render;

namespace Tweaker
{
	// the menu screen itself
	public class TweakerScreen : DrawableGameComponent
	{
		public System.Collections.Generic.List<TweakerMenuEntry> MenuEntries { get; protected set; }
		protected int selectedEntry = 0;

		public SpriteFont Font { get; protected set; }
		public Texture2D BlankTexture { get; protected set; }
		protected SpriteBatch spriteBatch;
		protected InputState input;

		public PlayerIndex? ControllingPlayer { get; set; }

		/// <summary>
		/// This constructor reads TweakMan's list, so it must run after all tweakables are gathered
		/// and sorted. Later additions never get rows.
		/// </summary>
		public TweakerScreen(Game game)
			: base(game)
		{
			MenuEntries = new System.Collections.Generic.List<TweakerMenuEntry>();

			foreach(Tweakable t in TweakMan.Instance.Tweakables)
			{
				TweakerMenuEntry entry = new TweakerMenuEntry(this, t.Name + ": " + t.GetValue(), t);
				MenuEntries.Add(entry);
			}

			// A placeholder row keeps MenuEntries non-empty, because Update indexes it with
			// selectedEntry.
			if(MenuEntries.Count == 0)
			{
				MenuEntries.Add(new TweakerMenuEntry(this, "No tweakables found", null ));
			}
		}

		protected override void LoadContent()
		{
			base.LoadContent();

			spriteBatch = new SpriteBatch(Game.GraphicsDevice);
			// The "tweakerFont" asset must exist in the game's content, or loading fails here.
			Font = Game.Content.Load<SpriteFont>("tweakerFont");

			// A single white pixel, stretched and tinted to draw the box behind each entry.
			BlankTexture = new Texture2D(Game.GraphicsDevice, 1, 1);
			BlankTexture.SetData(new Color[] { Color.White });

			input = new InputState();
		}

		protected virtual void OnEntryRight(int entryIndex, PlayerIndex playerIndex)
		{
			MenuEntries[entryIndex].OnEntryRight();
		}

		protected virtual void OnEntryLeft(int entryIndex, PlayerIndex playerIndex)
		{
			MenuEntries[entryIndex].OnEntryLeft();
		}

		protected void UpdateMenuEntryLocations()
		{
			UpdateMenuEntryLocations(100);
		}

		// Places the entries one below the other, starting at the given height
		protected void UpdateMenuEntryLocations(float startingHeight)
		{
			Vector2 position = new Vector2(0, startingHeight);

			// update each menu entry's location in turn
			for (int i = 0; i < MenuEntries.Count; i++)
			{
				TweakerMenuEntry menuEntry = MenuEntries[i];

				// each entry is left-aligned
				position.X = 20;

				// set the entry's position
				menuEntry.Position = position;

				// move down for the next entry the size of this entry
				position.Y += menuEntry.GetHeight();
			}
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			input.Update(GamePadDeadZone.Circular);

			PlayerIndex playerIndex;

			// figure out what menu entry is being selected (if any)
			if (input.IsMenuUp(ControllingPlayer))
			{
				bool validEntry = false;
				int tries = 0;
				// The search loops until it reaches a selectable entry, wrapping at the ends, or
				// until it has tried each entry once.
				while (!validEntry && tries++ < MenuEntries.Count)
				{
					selectedEntry--;
					if (selectedEntry < 0)
						selectedEntry = MenuEntries.Count - 1;
					validEntry = MenuEntries[selectedEntry].Selectable;
				}
			}
			if (input.IsMenuDown(ControllingPlayer))
			{
				bool validEntry = false;
				int tries = 0;
				while (!validEntry && tries++ < MenuEntries.Count)
				{
					selectedEntry++;
					if (selectedEntry >= MenuEntries.Count)
						selectedEntry = 0;
					validEntry = MenuEntries[selectedEntry].Selectable;
				}
			}

			// Right and left repeat on every frame the input is held, unless the entry asks for
			// new presses only.
			bool isNewPressRequired = MenuEntries[selectedEntry].AcceptNewButtonPressesOnly;

			// Only one action is handled per frame; right takes priority over left, and left over
			// cancel.
			if (input.IsMenuRight(ControllingPlayer, isNewPressRequired, out playerIndex))
			{
				OnEntryRight(selectedEntry, playerIndex);
			}
			else if (input.IsMenuLeft(ControllingPlayer, isNewPressRequired, out playerIndex))
			{
				OnEntryLeft(selectedEntry, playerIndex);
			}
			else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
			{
				// Cancel hides the overlay through TweakMan, so the shown and enabled state stays
				// in one place.
				TweakMan.Instance.ToggleTweakerScreen(playerIndex);
			}
		}

		public override void Draw(GameTime gameTime)
		{
			// make sure our entries are in the right place before we draw them
			UpdateMenuEntryLocations();

			// The scale matrix makes the overlay follow the game's render scaling.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, RenderManager.Instance.ScaleMatrix);

			// Draw each menu entry in turn.
			for (int i = 0; i < MenuEntries.Count; i++)
			{
				TweakerMenuEntry menuEntry = MenuEntries[i];

				bool isSelected = (i == selectedEntry);

				menuEntry.Draw(spriteBatch, isSelected, gameTime);
			}

			spriteBatch.End();
		}
	}
}
