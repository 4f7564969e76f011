/*
 * A drawable game component that shows a run timer as right-aligned HUD text. The displayed time
 * is a Stopwatch's elapsed time plus a start offset set by Reset. Update rebuilds the text each
 * frame through AppendTime and tints it by IsValidTime. Draw renders the text with a
 * point-filtered sampler. The constructor stores itself in a static Instance, and Start, Stop and
 * Reset need LoadContent to have created the stopwatch first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using System.IO;
using System.Diagnostics;
using DLCLib.HUD;

namespace DLCLib
{
    public class StopwatchComponent : DrawableGameComponent
    {
        /// <summary>
        /// Overwritten by each constructor call, so Instance returns the component constructed
        /// last.
        /// </summary>
        protected static StopwatchComponent instance;

        /// <summary>
        /// Offset added to the stopwatch reading. It lets a timer carry on from an earlier time.
        /// </summary>
        protected TimeSpan startTime; 
        protected Stopwatch stopWatch;
        protected SpriteFont fontSmall;
        protected SpriteBatch spriteBatch;
        protected HUDText timerText;
        protected SamplerState pointSamplerState;
        protected Color textColor;
        protected bool isValidTime;

        public static StopwatchComponent Instance
        {
            get { return instance; }
        }

        public bool IsValidTime
        {
            // The constructor sets this to false, so the text is tinted PaleVioletRed until it is
            // marked valid.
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


        public StopwatchComponent(Game game)
            : base(game)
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

            // The height of "W" gives the line height for the text box, which is 200 wide.
            Vector2 size = fontSmall.MeasureString("W");

            timerText = new HUDText(fontSmall, new Vector2(200, size.Y));
            timerText.AffectedByCanadian = false;
            timerText.TextAlignment = HUDText.TextAlignmentEnum.Right;
            timerText.Tint = ColorUtil.NotificationText;
            timerText.TextDropShadowColor = ColorUtil.NotificationTextShadow;
            timerText.HasTextDropShadow = true;

            timerText.SetPosition(new Vector2(960, 650));

            timerText.Visible = true;

            pointSamplerState = new SamplerState
            {
                AddressU = TextureAddressMode.Clamp,
                AddressV = TextureAddressMode.Clamp,
                AddressW = TextureAddressMode.Clamp,
                Filter = TextureFilter.Point,
                MaxAnisotropy = 0,
                MaxMipLevel = 0,
                MipMapLevelOfDetailBias = 0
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
        /// Stopwatch.Reset also stops the watch, so Start has to be called again afterwards.
        /// </summary>
        public void Reset(TimeSpan startTime)
        {
            stopWatch.Reset();
            this.startTime = startTime;
        }

        public TimeSpan GetElapsedTime()
        {
            // For example, a 1:30 offset with 10 seconds measured gives 1:40.
            return stopWatch.Elapsed+startTime;
        }

        public override void Update(GameTime gameTime)
        {
            double seconds = gameTime.ElapsedGameTime.TotalSeconds;
            
            // The text is cleared and rebuilt every frame from the current elapsed time.
            timerText.ClearString();
        
            AppendTime(timerText, GetElapsedTime());
            timerText.Tint = textColor;
        }

        /// <summary>
        /// Writes h:mm:ss:mmm when there are hours and m:ss:mmm otherwise. For example, 1h 5m 3s
        /// 7ms gives 1:05:03:007, and 5m 3s 45ms gives 5:03:045. TimeSpan.Hours leaves out whole
        /// days.
        /// </summary>
        public static void AppendTime(HUDText hudText, TimeSpan timeSpan)
        {
            // show hours only if present.
            if (timeSpan.Hours > 0)
            {
                hudText.AppendLong(timeSpan.Hours);
                hudText.Append(":");
            }

            // add padding to minutes only if hours are shown
            if (timeSpan.Hours > 0 && timeSpan.Minutes < 10)
            {
                hudText.Append("0");
            }

            hudText.AppendLong(timeSpan.Minutes);
            hudText.Append(":");

            // show seconds, always
            if (timeSpan.Seconds < 10)
            {
                hudText.Append("0");
            }
            hudText.AppendLong(timeSpan.Seconds);
            hudText.Append(":");

            //show ms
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
            // begin the spritebatch with the proper parameters
            spriteBatch.Begin(SpriteSortMode.Deferred,
                BlendState.AlphaBlend, pointSamplerState, null, null);

            timerText.Draw(gameTime, spriteBatch);

            spriteBatch.End();
        }

    }
}
