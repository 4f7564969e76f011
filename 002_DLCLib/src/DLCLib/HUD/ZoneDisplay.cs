/*
 * Shows a zone's name as centred HUD text that rises into place while fading in, holds for a
 * while, then sinks back while fading out. EnterZone fits the name to the 1200-wide area, lays it
 * out again, records its resting position, and chains three interpolators that write offset and
 * alpha. Every frame, Update turns those two fields into the text's position and colours. Calling
 * EnterZone again stops the stage in progress.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib;
using DLCLib.Character;
using DLCLib.World;
using Core;
using HUD;
using System.Linq;
using System.IO;


namespace DLCLib.HUD
{
    public class ZoneDisplay : HUDComponent
    {
        protected static Vector2 DEFAULT_SIZE = new Vector2(1200f, 64f);

        [Tweaker.TweakFloat(0.1f, 2f)]
        protected static float TRANSITION_TIME = 1.25f;

        [Tweaker.TweakFloat(0.1f, 2f)]
        protected static float DISPLAY_TIME = 2f;

        [Tweaker.TweakFloat(0f, 1000f)]
        protected static float VERT_OFFSET = 200f;

        protected SpriteFont font;

        protected HUDText zoneName;

        protected Vector2 basePosition;
        protected Vector2 offset;

        protected Color baseTint;
        protected Color baseDropShadow;
        /// <summary>
        /// Starts at zero, so the text stays fully transparent until EnterZone drives it up.
        /// </summary>
        protected float alpha;

        protected bool invertColors;

        protected Interpolator interpolator;

        public ZoneDisplay(HUDManager hudManager)
            : base(hudManager, DEFAULT_SIZE, false)
        {
            // Replaces the base layout manager with a stack layout over the same client area.
            layoutManager = new StackLayoutManager(layoutManager.ClientArea);
        }

        public override void LoadContent()
        {
            font = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "coinDisplayFont"));
            zoneName = HUDUtil.CreateText(font, 30);

            baseTint = zoneName.Tint;
            baseDropShadow = zoneName.TextDropShadowColor;

            AddElement(zoneName, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            Layout();
        }

        public void EnterZone(string zoneNameStr, bool invertColors)
        {
            this.invertColors = invertColors;

            string name = TextUtil.FitStringToWidth(font, zoneNameStr, DEFAULT_SIZE.X);
            zoneName.ClearString();
            zoneName.Append(name);
            zoneName.SetSize(new Vector2(DEFAULT_SIZE.X, font.MeasureString(name).Y));
            Layout();

            basePosition = zoneName.Position;

            // Only the current stage's interpolator is stopped, and resetting offset and alpha
            // restarts from the hidden, lowered state.
            if (interpolator != null)
            {
                interpolator.Stop();
                interpolator = null;
                offset = Vector2.Zero;
                alpha = 0f;
            }

            // In stage one, over 1.25 s on a cubic scale, offset goes from 0 to -200 while alpha
            // follows progress from 0 to 1. Each stage's end callback creates the next stage and
            // stores it, so interpolator always holds the running stage until the last stage sets
            // it to null.
            interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0f, -VERT_OFFSET, TRANSITION_TIME, InterpolatorScales.Cubic, introStep =>
                {
                    offset = new Vector2(0f, 1f) * introStep.Value;
                    alpha = introStep.Progress;
                }, introEnd =>
                {
                    // Stage two holds the text at -200 with full alpha for DISPLAY_TIME seconds.
                    interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0f, 1f, DISPLAY_TIME, waitStep =>
                        {
                            offset = new Vector2(0f, 1f) * -VERT_OFFSET;
                            alpha = 1f;
                        }, waitEnd =>
                        {
                            // Stage three reverses stage one, moving offset from -200 back to 0
                            // while alpha falls from 1 to 0. With the default times the whole
                            // sequence takes 4.5 s.
                            interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(-VERT_OFFSET, 0f, TRANSITION_TIME, InterpolatorScales.Cubic, (outroStep => {
                                offset = new Vector2(0f, 1f) * outroStep.Value;
                                alpha = 1f - outroStep.Progress;
                            }), (outroEnd => {
                                interpolator = null;
                            }));
                        });
                });
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Adding VERT_OFFSET cancels the -200 end point: at offset 0 the text sits 200 units
            // past basePosition, and at -200 it rests exactly on basePosition.
            zoneName.SetPosition(basePosition + offset + new Vector2(0f, VERT_OFFSET));

            // Inverted mode swaps the original tint and drop-shadow colours, and both are scaled
            // by alpha so the shadow fades along with the text.
            if (invertColors)
            {
                zoneName.Tint = baseDropShadow * alpha;
                zoneName.TextDropShadowColor = baseTint * alpha;
            }
            else
            {
                zoneName.Tint = baseTint * alpha;
                zoneName.TextDropShadowColor = baseDropShadow * alpha;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!Singleton<SceneManager>.Instance.CurrentScene.NISManager.HasControl)
                base.Draw(gameTime, spriteBatch);
        }
    }
}
