/*
 * Creates a swirling trail effect by redrawing the previous frame into a second render target,
 * scaled up and partly rotated, and then showing that target. Swirl records a duration and sets
 * JustStarted. Setup clears previousRT and leaves it bound, sets Active, and starts a scene timer
 * that clears Active when it ends. Each frame, DrawUpdatedSwirlToRT layers previousRT into
 * currentRT, and DrawSwirlRT shows currentRT and then swaps the two targets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using Core.Render;
using DLCLib.Render;

namespace DLCLib.Effects
{
    public class ScreenSwirl
    {
        /// <summary>
        /// Opacity of each of the two copies drawn per pass, so older layers lose strength every
        /// time they are redrawn.
        /// </summary>
        [Tweaker.TweakFloat(0f, 1f)]
        protected static float BLEND_AMOUNT = 0.9f;

        [Tweaker.TweakFloat(0f, 1f)]
        protected static float ROT_SPEED = 0.03f;

        [Tweaker.TweakFloat(1f, 2f)]
        protected static float SCALE_AMOUNT = 1.025f;

        protected Core.Timer timer;
        protected float swirlTime;
        protected RenderTarget2D rt1;
        protected RenderTarget2D rt2;
        protected RenderTarget2D currentRT;
        protected RenderTarget2D previousRT;

        public bool Active { get; protected set; }
        public bool JustStarted { get; protected set; }

        public void LoadContent()
        {
            // Both targets are 2048x1024, but only their top-left 1280x720 area is drawn or read.
            // PreserveContents keeps a target's pixels while the other one is bound, and the
            // ping-pong between them relies on that.
            this.rt1 = new RenderTarget2D(Singleton<RenderManager>.Instance.GraphicsDevice,
                2048, 1024,
                false, SurfaceFormat.Color,
                DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            this.rt2 = new RenderTarget2D(Singleton<RenderManager>.Instance.GraphicsDevice,
                2048, 1024,
                false, SurfaceFormat.Color,
                DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            this.currentRT = this.rt1;
            this.previousRT = this.rt2;
        }

        public void Swirl(float time)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }

            this.swirlTime = time;
            JustStarted = true;
        }

        internal void Setup()
        {
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(previousRT);
            Singleton<RenderManager>.Instance.GraphicsDevice.Viewport = new Viewport(0, 0, 1280, 720);
            Singleton<RenderManager>.Instance.GraphicsDevice.Clear(Color.Green);

            Active = true;
            JustStarted = false;

            // This timer runs once for swirlTime seconds, and its callback ends the effect and
            // drops the timer reference.
            timer = Core.Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(swirlTime, false, (done) =>
                {
                    Active = false;
                    timer = null;
                });
        }

        protected void SwapRT()
        {
            RenderTarget2D tmp = currentRT;
            currentRT = previousRT;
            previousRT = tmp;
        }

        public void DrawSwirlRT(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(currentRT, new Rectangle(0, 0, 1280, 720), new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.End();

            // After the swap, the image just shown becomes previousRT, which is the source for the
            // next DrawUpdatedSwirlToRT.
            SwapRT();
        }

        public void DrawUpdatedSwirlToRT(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(currentRT);
            Singleton<RenderManager>.Instance.GraphicsDevice.Viewport = new Viewport(0, 0, 1280, 720);
            spriteBatch.Begin();
            float alpha = BLEND_AMOUNT;

            // Both copies are anchored at the screen centre (640,360) and scaled by SCALE_AMOUNT,
            // so the history keeps growing: at 1.025 per pass, ten passes give about 1.28x. Only
            // the second copy is also turned by ROT_SPEED radians, and that gives the twist.
            spriteBatch.Draw(previousRT, new Vector2(640f, 360f), new Rectangle(0, 0, 1280, 720), Color.White * alpha, 0f, new Vector2(640f, 360f), SCALE_AMOUNT, SpriteEffects.None, 0f);

            float curRot = ROT_SPEED;
            spriteBatch.Draw(previousRT, new Vector2(640f, 360f), new Rectangle(0, 0, 1280, 720), Color.White * alpha, curRot, new Vector2(640f, 360f), SCALE_AMOUNT, SpriteEffects.None, 0f);
            spriteBatch.End();
            // Rebinds the back buffer so that later drawing in the frame goes to the screen again.
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(Singleton<RenderManager>.Instance.BackBufferRT);
            Singleton<RenderManager>.Instance.GraphicsDevice.Viewport = new Viewport(0, 0, 1280, 720);
        }
    }
}
