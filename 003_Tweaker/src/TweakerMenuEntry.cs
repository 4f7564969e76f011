/// <summary>
/// A single entry of the tweaker menu screen, showing one
/// Tweakable in TweakMan
/// </summary>

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Core;
using Core.Render;

namespace Tweaker
{
	/// <summary>
	/// One menu row holding its display text and position, plus an optional Tweakable that right
	/// and left presses step up and down.
	/// </summary>
	public class TweakerMenuEntry
	{
		private Tweakable tweakable;
		public Tweakable Tweakable
		{
			get { return tweakable; }
			private set { tweakable = value; }
		}
		public string Text { get; set; }
		public Vector2 Position { get; set; }
		public bool AcceptNewButtonPressesOnly { get; set; }
		public bool Selectable { get; set; }

		protected TweakerScreen screen;

		public void OnEntryRight()
		{
			// A null Tweakable marks the placeholder row shown when no tweakables were gathered,
			// and that row ignores left and right.
			if (this.Tweakable == null)
				return;
			TweakMan.Instance.Increment(this.Tweakable);
			// Text is rebuilt after each step because the row draws Text and never reads the value
			// itself.
			Text = this.Tweakable.Name + ": " + this.Tweakable.GetValue().ToString();
		}
		public void OnEntryLeft()
		{
			if (this.Tweakable == null)
				return;
			TweakMan.Instance.Decrement(this.Tweakable);
			Text = this.Tweakable.Name + ": " + this.Tweakable.GetValue().ToString();
		}

		public TweakerMenuEntry(TweakerScreen screen, string text, Tweakable tweakable)
		{
			this.screen = screen;
			this.Text = text;
			this.Tweakable = tweakable;
			// False lets the screen step the value on every update while right or left is held
			// down.
			AcceptNewButtonPressesOnly = false;
			Selectable = true;
		}

		public void Draw(SpriteBatch spriteBatch, bool isSelected, GameTime gameTime)
		{
			// Draw the menu entry's text on a background box at its position
			Color col = ((isSelected) ? Color.White : Color.Black);
			float scale = 1.0f;
			SpriteFont font = screen.Font;
			// Using half the line spacing as the vertical origin centres the text on Position.Y.
			Vector2 origin = new Vector2(0, font.LineSpacing / 2);
			Vector2 dims = font.MeasureString(Text);

			// The box sits 5 pixels left of and 8 above Position and is 10 wider and 5 shorter
			// than the measured text, in colours inverted from the text.
			spriteBatch.Draw(screen.BlankTexture, new Rectangle((int)Position.X - 5, (int)Position.Y-8, (int)dims.X + 10,
				(int)dims.Y - 5), ((isSelected) ? Color.Black : Color.White));
			spriteBatch.DrawString(font, this.Text, Position, col, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
		}

		public int GetHeight()
		{
			return screen.Font.LineSpacing;
		}

		public int GetWidth()
		{
			return (int)screen.Font.MeasureString(Text).X;
		}
	}
}
