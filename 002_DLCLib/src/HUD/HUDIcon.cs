/*
 * A container that, after drawing its own decorations and children, draws one region of a texture
 * stretched to its size, with ScaleModifier enlarging or shrinking it about its center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
	/// <summary>
	/// A HUDElement representing a textured icon.
	/// </summary>
	public class HUDIcon : HUDContainer
	{
        public Texture2D Texture;

		protected Rectangle sourceRect;
		protected Vector2 origin;
        protected Vector2 scale;

        public Rectangle SourceRectangle
        {
            get { return sourceRect; }
            set
            {
                sourceRect = value;
                origin = new Vector2(sourceRect.Width / 2, sourceRect.Height / 2);
                // Origin is the region's center and scale maps the region onto Size; for a
                // 96-pixel icon and a 48-pixel region, origin is (24, 24), scale 2, and drawing at
                // Position plus (48, 48) puts the top-left at Position. Scale is fixed when this
                // is set.
                scale = new Vector2(Size.X / sourceRect.Width, Size.Y / sourceRect.Height);
            }
        }
        public float ScaleModifier
        {
            get;
            set;
        }

		public HUDIcon(Vector2 size) : base(size)
        {
            Tint = Color.White;
            ScaleModifier = 1f;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            if (Visible && Texture != null)
            {
                spriteBatch.Draw(Texture, Position + (origin * scale), sourceRect, Tint, 0, origin, scale * ScaleModifier, SpriteEffects.None, 0);
            }
        }
    }
}
