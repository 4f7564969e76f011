/*
 * Base for drawable HUD items, holding a size, public Position, Tint and Visible flag; Draw and
 * Layout do nothing by default, and SetSize and SetPosition are virtual so containers can pass
 * changes on to their parts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HUD
{
    /// <summary>
    /// Represents an element drawable on a HUD.
    /// </summary>
    public abstract class HUDElement : ILayoutable
    {
        protected Vector2 size;
        public Vector2 Position;

        public Vector2 Size
        {
            get { return size; }
        }
        public bool Visible { get; set; }
        public Rectangle Bounds
        {
            get
            {
                // Coordinates are truncated to ints, so a Position of (10.7, 3.2) gives a
                // rectangle starting at (10, 3).
                return new Rectangle((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y);
            }
        }

        public Color Tint;
        
        public HUDElement(Vector2 size)
        {
            Visible = true;
            this.size = size;
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            
        }

        public Vector2 GetSize()
        {
            return size;
        }
        public virtual void SetSize(Vector2 size)
        {
            this.size = size;
        }
        public virtual void SetPosition(Vector2 pos)
        {
            Position = pos;
        }

        public virtual void Layout()
        {
            
        }
    }
}
