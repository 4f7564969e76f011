/*
 * Steps through the frames of an Animation and draws the current frame, with an optional queued
 * follow-up animation and a blinking "flash" mode. Update advances the timing and also works out
 * the source rectangle, origin and height offset that Draw uses, so Update must run at least once
 * after Play before Draw. Flashing is split between the two methods. Update arms a skip counter,
 * and each Draw or DrawShadow call uses it up by one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.Render
{
    public class AnimationPlayer
    {
        protected Animation currentAnimation;
        protected Animation nextAnimation;
        protected float frameTime;
        protected int frameIndex;
        protected Vector2 scale;
        private Rectangle sourceRect;
        private Vector2 origin;
        private Vector2 shadowOffset = new Vector2(-0.05f, 0.05f);
        private float animationHeightInMeters;
        protected float flashTime;
        protected int frameSkipCount;

        public SpriteEffects SpriteEffects { get; set; }
        public float Rotation = 0f;

        public Animation Animation
        {
            get { return currentAnimation; }
        }

        public bool Playing { get; protected set; }

        public bool Flashing { get; set; }

        public AnimationPlayer(Vector2 scale)
        {
            this.scale = scale;
        }

        public void Play(Animation animation)
        {
            this.Play(animation, null);
        }

        /// <summary>
        /// The queued animation and Playing are always set, but the frame position resets only when
        /// a different animation is given. Replaying the current animation continues from its
        /// present frame.
        /// </summary>
        public void Play(Animation animation, Animation nextAnimation)
        {
            this.nextAnimation = nextAnimation;
            this.Playing = true;

            if (currentAnimation == animation)
                return;

            currentAnimation = animation;
            frameTime = 0f;
            frameIndex = 0;
        }

        public void ResetAndStop()
        {
            frameIndex = 0;
            frameTime = 0f;
            Playing = false;

        }

        public bool Update(float dt)
        {
            bool advanceFrame = false;
            if (Playing)
            {
                frameTime += dt;
                // At most one frame advances per call, and the leftover time is dropped. When the
                // index wraps to 0, a queued animation takes over and is then cleared.
                if (frameTime > currentAnimation.FrameTime)
                {
                    frameIndex = (frameIndex + 1) % currentAnimation.FrameCount;
                    frameTime = 0f;
                    if (frameIndex == 0 && nextAnimation != null)
                    {
                        currentAnimation = nextAnimation;
                        nextAnimation = null;
                    }
                    advanceFrame = true;
                }

                if (this.Flashing)
                {
                    // Flash time builds up only while no frames are being skipped. Every 0.2
                    // seconds it arms 15 skipped draws, which causes the blink.
                    if (frameSkipCount <= 0)
                    {
                        flashTime += dt;
                        if (this.Flashing && flashTime > 0.2f)
                        {
                            flashTime = 0f;
                            frameSkipCount = 15;
                        }
                    }
                }
            }

            // Unless the "animation" purchase check passes or an NIS has control, the frame is
            // pinned to 0, so the sprite stays on its first frame.
            if (!DLC.DLCManager.Instance.IsPurchased("animation", true) &&
                !SceneManager.Instance.CurrentScene.NISManager.HasControl)
            {
                frameIndex = 0;
            }

            sourceRect = currentAnimation.SourceRectangles[frameIndex];
            origin = new Vector2(sourceRect.Width / 2.0f, sourceRect.Height / 2.0f);

            // This is half the frame height in world units. For example, a 32 pixel tall frame
            // gives origin.Y 16, so Draw lifts the sprite by 16*MetersPerPixel and the given
            // position sits at the frame's bottom edge.
            animationHeightInMeters = (origin.Y) * Units.MetersPerPixel;
            
            return advanceFrame;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Color tint)
        {
            // Silhouette darkening applies only when the caller passes plain white, so shadows and
            // other tinted draws keep their own colour.
            if (tint == Color.White &&
                SceneManager.Instance.CurrentScene.EffectsManager.IsSilhouetteMode &&
                DLCScreenManager.Instance.IsGameplayScreenOnTop())
            {
                float silhouetteTint = 1f - SceneManager.Instance.CurrentScene.EffectsManager.SilhouetteAmount;
                tint = new Color(silhouetteTint, silhouetteTint, silhouetteTint);
            }

            // DrawShadow calls also go through here, so a shadow draw and a normal draw in the
            // same frame each use up one of the 15 skips.
            if (this.Flashing && frameSkipCount > 0)
            {
                frameSkipCount--;
                return;
            }

            spriteBatch.Draw(currentAnimation.Texture,
                    position - new Vector2(0f, animationHeightInMeters),
                    sourceRect, tint, Rotation,
                    origin, scale, this.SpriteEffects, 0f);
        }

        public void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position)
        {
            Draw(gameTime, spriteBatch, position + shadowOffset, Color.Black * 0.6f);
        }
    }
}
