/*
 * A HUD element drawn as a solid rectangle in its Tint, made by stretching the "blank" region of
 * the screen sprite sheet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DLCLib;

 
namespace HUD
{
	public class HUDFilledQuad : HUDElement
	{
		protected Rectangle sourceRect;
		protected Vector2 origin;

		public HUDFilledQuad(Vector2 size)
			: base(size)
		{
			origin = new Vector2(0);
		}

		override public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// Hidden or fully transparent quads are skipped.
			if (Visible
			    && Tint != Color.Transparent)
			{
				// With a zero origin the top-left corner sits at Position, and size is passed as
				// the scale, so it stretches the blank region.
				spriteBatch.Draw(DLCScreenManager.Instance.SpriteSheet.Texture,
				                 Position + origin,
				                 DLCScreenManager.Instance.SpriteSheet.SourceRectangle("blank"),
				                 Tint,
				                 0,
				                 origin,
				                 size,
				                 SpriteEffects.None,
				                 0);
			}
		}
	}
}
