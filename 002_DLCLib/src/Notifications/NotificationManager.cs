/*
 * Shows queued notifications one at a time as a panel that slides in from the left, holds, then
 * slides off to the left. AddNotification starts a display only when the queue was empty. The
 * shown notification stays at the head of the queue until its outro ends; then it is dequeued and
 * the next one, if any, starts. Update advances the shared timers and interpolators and places the
 * panel from positionOffset every frame. Instance returns the most recently constructed manager.
 * LoadContent must run before the first notification, since it builds the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using DLCLib;
using System.IO;
using DLCLib.HUD;
using DLCLib.Audio;

namespace Notifications
{
    public class NotificationManager : DrawableGameComponent
    {
        #region Static fields

        /// <summary>
        /// Seconds the panel holds still between the slide in and the slide out.
        /// </summary>
        public static float NOTIFICATION_TIME = 5.0f;

        #endregion

        #region Static methods

        public static NotificationManager Instance
        {
            get
            {
                return NotificationManager.instance;
            }
        }

        #endregion

        public NotificationManager(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            // Each new instance replaces the static one that Instance returns.
            instance = this;
            notifications = new Queue<Notification>();
            timers = new TimerCollection();
            interpolators = new InterpolatorCollection();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            font = Core.Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "notificationFont"));
            fontSmall = Core.Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "notificationFontSmall"));
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            // The height of "W" in the regular font sets both text heights, including the title,
            // which is drawn in the small font.
            Vector2 charSize = font.MeasureString("W");
            mainContainer = new HUDStackContainer(new Vector2(300, 100), false);
            mainContainer.BackgroundColor = ColorUtil.NotificationBackground;
            mainContainer.BorderColor = ColorUtil.NotificationBorder;
            mainContainer.HasBorder = true;
            mainContainer.BorderThickness = 3;
            mainContainer.HasDropShadow = true;
            mainContainer.DropShadowOffset = new Vector2(3);
            mainContainer.DropShadowColor = ColorUtil.NotificationDropShadow;
            textContainer = new HUDStackContainer(new Vector2(200, 10), true);
            // These starting sizes are replaced by SetSize in SetupComponent for each
            // notification.
            notificationTitleText = new HUDText(fontSmall, new Vector2(200, charSize.Y));
            notificationTitleText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            notificationTitleText.Tint = ColorUtil.NotificationText;
            notificationTitleText.TextDropShadowColor = ColorUtil.NotificationTextShadow;
            notificationTitleText.HasTextDropShadow = true;
            notificationDescriptionText = new HUDText(font, new Vector2(200, charSize.Y));
            notificationDescriptionText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            notificationDescriptionText.Tint = ColorUtil.NotificationText;
            notificationDescriptionText.TextDropShadowColor = ColorUtil.NotificationTextShadow;
            notificationDescriptionText.HasTextDropShadow = true;
            notificationIcon = new HUDIcon(new Vector2(64));
            mainContainer.Visible = false;
            // Point filtering with wrap addressing, used by Draw for the whole panel.
            this.pointSamplerState = new SamplerState
            {
                AddressU = TextureAddressMode.Wrap,
                AddressV = TextureAddressMode.Wrap,
                AddressW = TextureAddressMode.Wrap,
                Filter = TextureFilter.Point,
                MaxAnisotropy = 0,
                MaxMipLevel = 0,
                MipMapLevelOfDetailBias = 0.0f
            };
        }

        public void AddNotification(Notification notification)
        {
            notifications.Enqueue(notification);
            // A count of 1 means the queue was empty and nothing is showing; otherwise the new
            // item waits until OnOutroComplete reaches it.
            if (notifications.Count == 1)
            {
                ShowNextNotification();
            }
        }

        protected void ShowNextNotification()
        {
            // Peek rather than Dequeue keeps the shown item in the queue, which keeps Count above
            // zero so AddNotification does not start a second one.
            currentNotification = notifications.Peek();
            SetupComponent();
            // The sound starts half a second after the slide in begins.
            timers.Create(0.5f, false, soundDelay =>
            {
                DLCAudioManager.Instance.PlaySound(currentNotification.CueName);
            });
            // Example: offset X eases quadratically from -1000 to 0 over one second, so the
            // panel's X moves from -872 to its resting 128.
            currentNotificationInterpolator = interpolators.Create(-1000f, 0.0f, 1f, InterpolatorScales.Quadratic, introStep =>
            {
                positionOffset = new Vector2(1, 0) * introStep.Value;
            }, onComplete =>
            {
                OnIntroComplete();
            });
        }

        protected void OnIntroComplete()
        {
            // After NOTIFICATION_TIME seconds (5 by default), the panel eases quartically from
            // offset 0 to -1500 over one second, ending at X = -1372.
            currentNotificationTimer = timers.Create(NotificationManager.NOTIFICATION_TIME, false, done =>
            {
                currentNotificationInterpolator = interpolators.Create(0f, -1500f, 1f, InterpolatorScales.Quartic, outroStep =>
                {
                    positionOffset = new Vector2(1, 0) * outroStep.Value;
                }, onComplete =>
                {
                    OnOutroComplete();
                }
                );
            });
        }

        protected void OnOutroComplete()
        {
            // Removes the notification that was only peeked when it was shown.
            notifications.Dequeue();
            // Null makes Draw skip the panel until the next notification is set up.
            currentNotification = null;
            mainContainer.Visible = false;
            if (notifications.Count > 0)
            {
                ShowNextNotification();
            }
        }

        private void SetupComponent()
        {
            notificationTitleText.ClearString();
            notificationTitleText.Append(currentNotification.Title);
            notificationTitleText.SetSize(notificationTitleText.MeasureString());
            notificationDescriptionText.ClearString();
            notificationDescriptionText.Append(currentNotification.Description);
            notificationDescriptionText.SetSize(notificationDescriptionText.MeasureString());
            notificationIcon.Texture = currentNotification.Texture;
            notificationIcon.SourceRectangle = currentNotification.SourceRectangle;
            notificationIcon.Tint = currentNotification.Tint;
            textContainer.ClearElements();
            textContainer.AddElement(notificationTitleText, new AlignmentConstraints
            {
                AlignmentType = Alignment.CenterLeft
            });
            textContainer.AddElement(notificationDescriptionText, new AlignmentConstraints
            {
                AlignmentType = Alignment.CenterLeft
            });
            textContainer.StretchToFitContents();
            mainContainer.ClearElements();
            mainContainer.AddElement(notificationIcon, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                HorizontalPad = 5f
            });
            mainContainer.AddElement(textContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                HorizontalPad = 10f
            });
            // Width is 5 + icon width + 10 + text width + 5, matching the two horizontal pads plus
            // a trailing margin; for example a 64-pixel icon and 180-pixel text give 264. Height
            // is fixed at 74.
            mainContainer.SetSize(new Vector2((float)(5.0 + notificationIcon.Size.X + 10.0 + textContainer.Size.X + 5.0), 74f));
            // Starts offscreen so the first frame drawn before the interpolator runs does not
            // flash at the resting spot.
            positionOffset = new Vector2(-1000, 0);
            mainContainer.SetPosition(new Vector2(128f, 200f) + positionOffset);
            mainContainer.Layout();
            mainContainer.Visible = true;
        }

        public override void Update(GameTime gameTime)
        {
            float totalSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            timers.Update(totalSeconds);
            interpolators.Update(totalSeconds);
            // Recomputed every frame, even with nothing showing, so the panel follows
            // positionOffset as the interpolators change it.
            mainContainer.SetPosition(new Vector2(128f, 200f) + positionOffset);
            mainContainer.Layout();
        }

        public override void Draw(GameTime gameTime)
        {
            if (currentNotification == null)
            {
                return;
            }
            // Draw is skipped while the notification's texture is disposed.
            if (currentNotification.Texture != null && currentNotification.Texture.IsDisposed)
            {
                return;
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, pointSamplerState, null, null);
            mainContainer.Draw(gameTime, spriteBatch);
            spriteBatch.End();
        }

        #region Instance fields

        protected static NotificationManager instance;
        protected Queue<Notification> notifications;
        protected Notification currentNotification;
        protected Timer currentNotificationTimer;
        protected Interpolator currentNotificationInterpolator;
        protected TimerCollection timers;
        protected InterpolatorCollection interpolators;
        protected SpriteFont font;
        protected SpriteFont fontSmall;
        protected SpriteBatch spriteBatch;
        protected HUDStackContainer mainContainer;
        protected HUDStackContainer textContainer;
        protected HUDIcon notificationIcon;
        protected HUDText notificationDescriptionText;
        protected HUDText notificationTitleText;
        protected Vector2 positionOffset;
        protected SamplerState pointSamplerState;

        #endregion
    }
}
