/*
 * Draws a full-screen tinted rectangle whose color is tweened from a start color to a target
 * color, using an interpolator from the current scene. LoadContent must run before Draw, because
 * Draw stretches the 1x1 white texture it creates. A fade to Color.Transparent turns the overlay
 * off when it finishes. Any other target leaves the screen drawn in that color until CancelFade or
 * a later fade.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using Core.Input;
using Core.Render;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using DLCLib.HUD;
using DLCLib.DLC;
using DLCLib.Input;
using DLCLib.Scripts;

namespace DLCLib.Effects
{
    public class ScreenFade
    {
        protected bool enabled;
        protected Interpolator interpolator;
        protected Color currentColor;
        protected Texture2D blankTexture;

        public ScreenFade()
        {
        }

        public void LoadContent()
        {
            // A single white pixel, stretched and tinted in Draw, so the tint alone decides the
            // overlay color.
            blankTexture = new Texture2D(Singleton<RenderManager>.Instance.GraphicsDevice, 1, 1);
            blankTexture.SetData( new Color[] { Color.White } );
        }

        public void Fade(Color startColor, Color targetColor, float time)
        {
            // Cancelling first stops any running tween and nulls it. The null check below
            // therefore always passes, and a new fade replaces the old one instead of running
            // beside it.
            CancelFade();
            if (interpolator == null)
            {
                enabled = true;
                // Runs for time seconds on a quadratic scale. Each step lerps start to target by
                // step.Value, so a value of 0.5 gives the midpoint of each color channel.
                interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0f, 1f, time, 
                                                                                                   InterpolatorScales.Quadratic, 
                                                                                                   (step) => { currentColor = Color.Lerp(startColor, targetColor, step.Value); }, 
                                                                                                   (complete) => 
                                                                                                   { 
                                                                                                       // Clearing the reference when the tween finishes
                                                                                                       // means CancelFade will not try to stop a finished
                                                                                                       // interpolator.
                                                                                                       interpolator = null;
                                                                                                       // Equality with Color.Transparent needs all four
                                                                                                       // channels to be zero. A target with zero alpha but
                                                                                                       // nonzero RGB leaves the overlay enabled.
                                                                                                       if (targetColor == Color.Transparent)
                                                                                                       {
                                                                                                           enabled = false;
                                                                                                       }
                                                                                                   });
            }
        }

        public void CancelFade()
        {
            if (interpolator != null)
            {
                interpolator.Stop();
                interpolator = null;
            }
            // Cancelling also hides the overlay at once, whatever color it had reached.
            enabled = false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (enabled)
            {
                // The rectangle is a fixed 1280x720, in the sprite batch's coordinate space.
                spriteBatch.Draw(blankTexture, new Rectangle(0, 0, 1280, 720), null, currentColor);
            }
        }
    }
}
