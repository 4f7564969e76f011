using HUD;
using DLCLib.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DLCLib.HUD
{
    /// <summary>
    /// Shows a button prompt or a sign's message over a spot in the world. Callers raise them on
    /// every frame the player is in reach, and they go away on their own shortly after they stop.
    /// </summary>
    public class CalloutHUD : HUDComponent
    {
        /// <summary>
        /// Seconds a callout stays up after it was last raised.
        /// </summary>
        protected static float CALLOUT_TIME = 0.2f;

        protected ButtonCallout buttonCallout;
        protected SignCallout signCallout;

        public CalloutHUD(DLCHUDManager hudManager)
            : base(hudManager, Vector2.Zero, false)
        {
        }

        public override void LoadContent()
        {
            buttonCallout = new ButtonCallout(hudManager.Font, hudManager.SpriteSheet);
            signCallout = new SignCallout(hudManager.Font, hudManager.SpriteSheet);
        }

        public void ShowButtonCallout(Vector2 position, Buttons button, InputAction action, string message)
        {
            buttonCallout.SetData(position, button, action, message);
            buttonCallout.Timer = CALLOUT_TIME;
            buttonCallout.IsActive = true;
        }

        public void ShowSignCallout(Vector2 position, string message)
        {
            signCallout.SetData(position, message);
            signCallout.Timer = CALLOUT_TIME;
            signCallout.IsActive = true;
        }

        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            buttonCallout.Update(dt);
            signCallout.Update(dt);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (signCallout.IsActive)
            {
                signCallout.Draw(gameTime, spriteBatch);
            }
            if (buttonCallout.IsActive)
            {
                buttonCallout.Draw(gameTime, spriteBatch);
            }
        }
    }
}
