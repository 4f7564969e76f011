/*
 * Provides a timed on-screen prompt whose subclasses supply Draw, while the base Update runs the
 * countdown.
 */
using DLCDataTypes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.HUD
{
    public abstract class Callout
    {
        public float Timer;
        public bool IsActive;
        public Vector2 Position;
        protected Vector2 worldSpacePosition;

        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch);

        public virtual void Update(float dt)
        {
            if (IsActive)
            {
                // Counts down only while active, clamps the timer at 0 and switches itself off
                // once time runs out.
                Timer -= dt;
                if (Timer <= 0)
                {
                    this.Timer = 0f;
                    this.IsActive = false;
                }
            }
        }
    }
}
