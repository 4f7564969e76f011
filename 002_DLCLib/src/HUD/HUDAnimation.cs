/*
 * Wraps an AnimationPlayer in a HUD container so an animation is drawn centred over the
 * container's own drawing. The owner has to call Update with the frame time. Both Update and Draw
 * do nothing while the element is hidden or no animation has been played.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Render;

namespace HUD
{
    public class HUDAnimation : HUDContainer
    {
        protected AnimationPlayer animPlayer;

        public SpriteEffects SpriteEffects
        {
            get { return animPlayer.SpriteEffects; }
            set { animPlayer.SpriteEffects = value; }
        }

        public HUDAnimation(Vector2 size, Vector2 animScale)
            : base(size)
        {
            Tint = Color.White;
            animPlayer = new AnimationPlayer(animScale);
        }

        public void PlayAnimation(Animation anim)
        {
            animPlayer.Play(anim);
        }

        public void ResetAndStop()
        {
            animPlayer.ResetAndStop();
        }

        public override void SetSize(Vector2 size)
        {
            base.SetSize(size);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (Visible)
            {
                base.Draw(gameTime, spriteBatch);

                if (animPlayer.Animation != null)
                {
                    // Centre of the bounds, e.g. Position (100, 50) and size (40, 20) draw at
                    // (120, 60); the player is given White, not Tint.
                    animPlayer.Draw(gameTime, spriteBatch, Position + size / 2, Color.White);
                }
            }
        }

        public void Update(float dt)
        {
            if (Visible && animPlayer.Animation != null)
            {
                animPlayer.Update(dt);
            }
        }
    }
}
