/*
 * Shows a studio logo splash and then exits to the main menu. The timeline advances inside Draw,
 * not Update, so it only moves on frames that are drawn. A black overlay fades out over FADE_TIME,
 * the logo holds for MIN_HOLD_TIME, the overlay fades back in over FADE_TIME, and then canExit is
 * set. Update watches canExit, starts the main menu music and exits; Skip sets the same flag early
 * from input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Input;
using Core.Render;
using DLCLib.Screens;
using Microsoft.Xna.Framework.Input;
using DLCLib.Audio;

using DLCLib.Input;
using DLCLib;
namespace GameStateManagement
{
    public class LogoScreen : DLCMenuScreen
    {
        protected static float FADE_TIME = 1500f;
        protected static float MIN_HOLD_TIME = 2000f;
        /// <summary>
        /// fadedIn is set when the fade from black ends and waitedOnFadeIn when the hold ends;
        /// together they pick one of three phases each frame.
        /// </summary>
        protected bool fadedIn;
        protected bool waitedOnFadeIn;
        protected float scaleTimer;
        protected float fadeTime = FADE_TIME;
        /// <summary>
        /// Opacity of the black overlay; starting at 1 makes the first frame fully black.
        /// </summary>
        protected float currentAlpha = 1f;
        protected float scale = 1f;

        private bool canExit;

        public LogoScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Any of these pad buttons, keys or DLC input actions calls Skip.
            List<Buttons> abxXB = new List<Buttons>()
            {
                Buttons.A,
                Buttons.Start,
                Buttons.B,
                Buttons.Back
            };
            List<Keys> abxKB = new List<Keys>()
            {
                Keys.Space,
                Keys.Enter,
                Keys.Escape
            };
            List<InputAction> abxDLC = new List<InputAction>();
            abxDLC.Add(InputAction.Action);
            abxDLC.Add(InputAction.Jump);
             EnableInput(new MenuInput(abxXB, abxKB, abxDLC, "Select", Skip), null, null);
        }

        protected void Skip(PlayerIndex playerIndex)
        {
            canExit = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // canExit is never cleared, so without the IsExiting check the music restart and
            // ExitScreen would repeat on every frame of the exit transition.
            if (canExit && !IsExiting)
            {
                Core.Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.MainMenu);
                ExitScreen(false);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            DrawLogoScreen(gameTime, ScreenManager.SpriteBatch);
        }
      
        private void DrawLogoScreen(GameTime gameTime, SpriteBatch spriteBatch)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            Core.Singleton<RenderManager>.Instance.GraphicsDevice.Clear(Color.White);
            ScreenManager.FadeBackBufferToBlack(currentAlpha,spriteBatch);

            Rectangle sourceRect = GameStateManagement.ScreenManager.Instance.SpriteSheet.SourceRectangle("studio_logo_credits");

            Vector2 center = new Vector2(sourceRect.Width / 2, sourceRect.Height / 2); //find the center of our source rectangle
            Vector2 screenSize = new Vector2(1280f, 720f);
            Vector2 size = new Vector2(sourceRect.Width, sourceRect.Height);

            // This top-left corner centers the logo on a 1280x720 screen; the draw adds center and
            // uses it as origin, so scaling happens around the logo's middle.
            Vector2 position = screenSize / 2f - size / 2f;
            if (fadedIn)
            {
                // make the scale go from 300% to 100% over 200 ms, then stretch
                // from 100% to 120% over the hold time
                float startScale = 3f;
                float midScale = 1f;
                float endScale = 1.2f;
                float scaleTimeII = 200f;
                float holdTime = 3500f;

                scaleTimer += elapsedTime;

                // For example, at scaleTimer 100, scale = Lerp(3, 1, 0.5) = 2. After 3700 ms no
                // branch runs and scale keeps its last value; the hold (2000) plus fade-out (1500)
                // also total 3500, so the stretch ends about when the screen goes black.
                if (scaleTimer < scaleTimeII)
                {
                    scale = MathHelper.Lerp(startScale, midScale, scaleTimer / scaleTimeII);
                }
                else if (scaleTimer < scaleTimeII + holdTime)
                {
                    scale = MathHelper.Lerp(midScale, endScale, (scaleTimer - scaleTimeII) / holdTime);
                }
               
                // Draw the sprite.
                spriteBatch.Begin();
                // The clamp is needed because the last fade-in step can leave currentAlpha
                // slightly below 0, which pushes 1 - currentAlpha above 1.
                spriteBatch.Draw(GameStateManagement.ScreenManager.Instance.SpriteSheet.Texture, position + center,
                    sourceRect, Color.White * MathHelper.Clamp(1f - currentAlpha, 0f, 1f), 0f, center, scale, 
                    SpriteEffects.None, 1);
                spriteBatch.End();
            }

            if (!fadedIn)
            {
                fadeTime -= elapsedTime;
                // fadeTime counts down from 1500, so alpha goes from 1 to 0; for example, 750 ms
                // in, fadeTime is 750 and alpha is 0.5. The logo is not drawn in this phase.
                currentAlpha = MathHelper.Lerp(0f, 1f, fadeTime / FADE_TIME);

                if (fadeTime <= 0f)
                {
                    fadeTime = MIN_HOLD_TIME;
                    fadedIn = true;

                    DLCAudioManager.Instance.PlaySound("cyvavo");
                }
            }
            else if (!waitedOnFadeIn)
            {
                fadeTime -= elapsedTime;

                if (fadeTime <= 0f)
                {
                    fadeTime = FADE_TIME;
                    waitedOnFadeIn = true;
                }
            }
            else
            {
                // This mirrors the fade-in: as fadeTime falls from 1500 to 0, alpha rises from 0
                // to 1, and canExit is set on the next frame.
                if (fadeTime > 0f)
                {
                    fadeTime -= elapsedTime;
                    currentAlpha = MathHelper.Lerp(1f, 0f, fadeTime / FADE_TIME);
                }
                else
                {
                    canExit = true;
                }
            }
        }
    }

}
