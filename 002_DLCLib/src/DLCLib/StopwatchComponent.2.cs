/*
 * Game component that times a run and draws the time as right-aligned HUD text at a fixed screen
 * position. The constructor publishes itself through the static Instance, but the underlying
 * Stopwatch is created in LoadContent, so Start, Stop, Reset and Update work only after content is
 * loaded. The shown time is the stopwatch's elapsed time plus a starting offset set by Reset.
 * Update rebuilds the text every frame and Draw renders it with point filtering; IsValidTime
 * affects only the text colour.
 */
using System;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using HUD;
using DLCLib.HUD;
using System.Diagnostics;

namespace DLCLib
{
    public class StopwatchComponent : DrawableGameComponent
    {
        /// <summary>
        /// Holds the most recently constructed component; a second construction replaces it.
        /// </summary>
        protected static StopwatchComponent instance;
        public static StopwatchComponent Instance { get { return instance; } }

        /// <summary>
        /// Offset added to the measured time. For example, after Reset(TimeSpan.FromSeconds(30))
        /// with nothing elapsed, the display reads "0:30:000".
        /// </summary>
        protected TimeSpan startTime;
        protected Stopwatch stopWatch;

        protected SpriteFont fontSmall;
        protected SpriteBatch spriteBatch;

        protected HUDText timerText;

        protected SamplerState pointSamplerState;

        protected Color textColor;

        protected bool isValidTime;
        /// <summary>
        /// Setting this also picks the colour that Update applies: white when valid, pale
        /// violet-red otherwise. The constructor starts it false.
        /// </summary>
        public bool IsValidTime
        {
            get
            {
                return isValidTime;
            }
            set
            {
                isValidTime = value;
                textColor = isValidTime ? Color.White : Color.PaleVioletRed;
            }
        }

        public StopwatchComponent(Game game) : base(game)
        {
            instance = this;

            IsValidTime = false;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            stopWatch = new Stopwatch();

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            fontSmall = Core.Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "notificationFontSmall"));

            Vector2 mW = fontSmall.MeasureString("W");

            timerText = new HUDText(fontSmall, new Vector2(200, mW.Y));
            timerText.AffectedByCanadian = false;
            timerText.TextAlignment = HUDText.TextAlignmentEnum.Right;
            timerText.Tint = ColorUtil.NotificationText;
            timerText.TextDropShadowColor = ColorUtil.NotificationTextShadow;
            timerText.HasTextDropShadow = true;
            timerText.SetPosition(new Vector2(960, 650));
            timerText.Visible = true;

            // Point filtering samples the font texture without smoothing between texels.
            pointSamplerState = new SamplerState
            {
                AddressU = TextureAddressMode.Wrap,
                AddressV = TextureAddressMode.Wrap,
                AddressW = TextureAddressMode.Wrap,
                Filter = TextureFilter.Point,
                MaxAnisotropy = 0,
                MaxMipLevel = 0,
                MipMapLevelOfDetailBias = 0,
            };
        }

        public void Start()
        {
            stopWatch.Start();
        }

        public void Stop()
        {
            stopWatch.Stop();
        }

        /// <summary>
        /// Stopwatch.Reset stops the watch as well as zeroing it, so Start must be called again
        /// afterwards.
        /// </summary>
        public void Reset(TimeSpan startTime)
        {
            stopWatch.Reset();
            this.startTime = startTime;
        }

        public TimeSpan GetElapsedTime()
        {
            // For example, 1 min 2 s elapsed with a 30 s start offset gives "1:32:000".
            return stopWatch.Elapsed + startTime;
        }

        public override void Update(GameTime gameTime)
        {
            // The text is cleared and refilled every frame. The tint is reapplied too, so an
            // IsValidTime change shows on the next update.
            timerText.ClearString();
            AppendTime(timerText, GetElapsedTime());
            timerText.Tint = textColor;
        }

        /// <summary>
        /// Formats the time as [h:]m:ss:mmm. Seconds are padded to two digits and milliseconds to
        /// three, and minutes to two only when hours are shown. For example, 1 h 5 min 3 s 42 ms
        /// gives "1:05:03:042", and 5 min 3 s 7 ms gives "5:03:007".
        /// </summary>
        public static void AppendTime(HUDText hudText, TimeSpan timeSpan)
        {
            if (timeSpan.Hours > 0)
            {
                hudText.AppendLong(timeSpan.Hours);
                hudText.Append(":");
            }

            if (timeSpan.Hours > 0 && timeSpan.Minutes < 10)
            {
                hudText.Append("0");
            }
            hudText.AppendLong(timeSpan.Minutes);
            hudText.Append(":");

            if (timeSpan.Seconds < 10)
            {
                hudText.Append("0");
            }
            hudText.AppendLong(timeSpan.Seconds);
            hudText.Append(":");

            if (timeSpan.Milliseconds < 10)
            {
                hudText.Append("00");
            }
            else if (timeSpan.Milliseconds < 100)
            {
                hudText.Append("0");
            }
            hudText.AppendLong(timeSpan.Milliseconds);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, pointSamplerState, null, null);

            timerText.Draw(gameTime, spriteBatch);

            spriteBatch.End();
        }
    }
}
