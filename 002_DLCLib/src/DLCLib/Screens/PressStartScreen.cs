/*
 * Shows a disclaimer over a sky background, and after a two-second global timer reveals a start
 * entry and enables its input. Pressing that entry sets the controlling player, asks the save
 * manager for storage, hides the disclaimer and relabels the entry "Loading...". Once the save
 * manager's initial load is complete, Update waits WAIT_FRAMES calls, then loads the campaign and
 * saved game data and adds the gameplay and main menu screens. On the following update it starts a
 * one-second timer that hides the entry and exits this screen. The flags isLoading,
 * finishedInitialLoad, finishedAllLoading and isAboutToExit keep each of these stages from running
 * twice.
 */
using Core;
using DLCLib.Audio;
using DLCLib.Campaigns;
using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.Save;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using System;
using System.Collections.Generic;

namespace DLCLib.Screens
{
    public class PressStartScreen : DLCMenuScreen
    {
        /// <summary>
        /// Seconds before the start entry is shown and its input is enabled.
        /// </summary>
        protected static float I_AGREE_DELAY = 2.0f;
        /// <summary>
        /// Number of Update calls to wait after the initial load is seen before the heavy loading
        /// begins.
        /// </summary>
        protected static int WAIT_FRAMES = 60;

        protected string PressStartString = "Press Start to begin";

        protected HUDText disclaimerTitle;
        protected HUDText disclaimerText;
        protected HUDContainer disclaimerTextContainer, disclaimerTitleContainer;
        protected DLCMenuEntry pressStartEntry;
        /// <summary>
        /// Set on the first press. It blocks repeat presses and makes OnInitialLoadComplete ignore
        /// the event if it arrives before any press.
        /// </summary>
        private bool isLoading;
        private int waitedFrames;

        private bool finishedInitialLoad;
        private bool finishedAllLoading;
        protected SpriteSheet backgroundSpriteSheet;
        /// <summary>
        /// Destination for the sky background, covering a fixed 1280x720 area.
        /// </summary>
        protected Rectangle drawRect;
        protected bool isAboutToExit = false;

        public PressStartScreen()
            : base()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            backgroundSpriteSheet = DLCScreenManager.Instance.SkySpriteSheet;
            drawRect = new Rectangle(0, 0, 1280, 720);

            // Subscribe to an event that triggers when the save manager finishes
            DLCSaveManager.Instance.InitialLoadComplete += OnInitialLoadComplete;

            #region Title Screen

            // The thing in the middle that you have to say if you understand
            disclaimerTitle = new HUDText(DLCScreenManager.Instance.FontLarge, new Vector2(500, 300));
            disclaimerTitle.TextAlignment = HUDText.TextAlignmentEnum.Center;
            disclaimerTitle.Tint = ColorUtil.TextColor;
            disclaimerTitle.HasTextDropShadow = true;
            disclaimerTitle.TextDropShadowColor = ColorUtil.TextDropShadowColor;
            disclaimerTitle.Append("Disclaimer!");
            // Sizes the text to its measured string, so centring inside the 300x50 container uses
            // the real text bounds.
            disclaimerTitle.SetSize(disclaimerTitle.MeasureString());

            disclaimerTitleContainer = new HUDContainer(new Vector2(300, 50));
            disclaimerTitleContainer.BackgroundColor = ColorUtil.CurrentScheme.LightBackground;
            disclaimerTitleContainer.BorderColor = ColorUtil.CurrentScheme.DarkBorder;
            disclaimerTitleContainer.HasBorder = true;
            disclaimerTitleContainer.BorderThickness = 3f;
            disclaimerTitleContainer.HasDropShadow = true;
            disclaimerTitleContainer.DropShadowColor = ColorUtil.DropShadowColor;
            disclaimerTitleContainer.DropShadowOffset = new Vector2(6, 6);
            disclaimerTitleContainer.AddElement(disclaimerTitle, new AlignmentConstraints()
                {
                    AlignmentType = Alignment.Center,
                    AllowOutsideSafeArea = true
                });

            disclaimerText = new HUDText(DLCScreenManager.Instance.FontNormal, new Vector2(800, 100));
            disclaimerText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            disclaimerText.Tint = ColorUtil.TextColor;
            disclaimerText.HasTextDropShadow = true;
            disclaimerText.TextDropShadowColor = ColorUtil.TextDropShadowColor;
            string disclaimer = "This game is satire. There is no actual Downloadable Content. "
                + "Everything is purchased using in-game coins. "
                + "So have fun, yeah?";
            // Wraps or trims the disclaimer to the 800-pixel width of its text box before it is
            // appended.
            disclaimer = TextUtil.FitStringToWidth(disclaimerText.Font, disclaimer, disclaimerText.Size.X);
            disclaimerText.Append(disclaimer);
            disclaimerText.SetSize(disclaimerText.MeasureString());

            // 250 / 2 is integer division, giving a 125-pixel-tall container.
            disclaimerTextContainer = new HUDContainer(new Vector2(800, 250 / 2));
            disclaimerTextContainer.BackgroundColor = ColorUtil.CurrentScheme.LightBackground;
            disclaimerTextContainer.BorderColor = ColorUtil.CurrentScheme.DarkBorder;
            disclaimerTextContainer.HasBorder = true;
            disclaimerTextContainer.BorderThickness = 3f;
            disclaimerTextContainer.HasDropShadow = true;
            disclaimerTextContainer.DropShadowColor = ColorUtil.DropShadowColor;
            disclaimerTextContainer.DropShadowOffset = new Vector2(6, 6);
            disclaimerTextContainer.AddElement(disclaimerText, new AlignmentConstraints()
                {
                    AlignmentType = Alignment.Center,
                });

            AddElement(disclaimerTitleContainer, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                VerticalMargin = -0.2f
            });
            AddElement(disclaimerTextContainer, new AlignmentConstraints()
                {
                    AlignmentType = Alignment.Center,
                });

            // The Start Menu Button
            pressStartEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, PressStartString, 0, this);
            pressStartEntry.Visible = false;
            // Registered as a menu entry with order index 0, the index its Draw compares with the
            // current selection.
            dlcMenuEntries.Add(pressStartEntry);
            AddElement(pressStartEntry, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                VerticalMargin = 0.3f
            });

            // Runs once after I_AGREE_DELAY seconds. It reveals the entry and maps Start or B,
            // Space or Enter, and the Action or Jump inputs to PressStartSelected.
            DLCScreenManager.Instance.GlobalTimers.Create(I_AGREE_DELAY, false, (Timer done) =>
            {
                pressStartEntry.Visible = true;
                List<Buttons> buttons = new List<Buttons>() { Buttons.Start, Buttons.B };
                List<Keys> keys = new List<Keys>() { Keys.Space, Keys.Enter };
                List<InputAction> actions = new List<InputAction>() { InputAction.Action, InputAction.Jump };
                EnableInput(new MenuInput(buttons, keys, actions, "Press Start", PressStartSelected), null, null);
            });

            // Lays out all the elements added above in a single pass.
            container.Layout();
            #endregion
        }

        // Method that fires when the Start Button is used
        private void PressStartSelected(PlayerIndex playerIndex)
        {
            if (!isLoading)
            {
                isLoading = true;

                // Whichever player pressed start becomes the controlling player, which is later
                // passed to the screens added in Update.
                ScreenManager.SetControllingPlayer(playerIndex);
                DLCSaveManager.Instance.PromptForStorage();

                disclaimerTitleContainer.Visible = false;
                disclaimerTextContainer.Visible = false;
                pressStartEntry.Label.ClearString();
                pressStartEntry.Label.Append("Loading...");

                // If the save manager finished before start was pressed, its event arrived while
                // isLoading was false and was ignored. This call replays it so loading can
                // proceed.
                if(DLCSaveManager.Instance.IsInitialLoadComplete)
                {
                    OnInitialLoadComplete(null, EventArgs.Empty);
                }
            }
        }

        // Marks the initial load as completed
        public void OnInitialLoadComplete(object sender, EventArgs e)
        {
            if (isLoading)
            {
                finishedInitialLoad = true;
            }
        }

        // We have to wait until certain things are done loading before the entire set of screens has loaded
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            const float exitTimer = 1.0f;

            // finishedAllLoading is set further down in Update, so the exit timer starts on the
            // Update after loading. isAboutToExit ensures only one timer is created.
            if (finishedAllLoading && !isAboutToExit)
            {
                isAboutToExit = true;
                ScreenManager.GlobalTimers.Create(exitTimer, false, (Timer exit) =>
                {
                    pressStartEntry.Visible = false;
                    ExitScreen(false);
                });
            }

            if (finishedInitialLoad && !finishedAllLoading)
            {
                // waitedFrames counts from 0 up to 60 over 60 calls, so the loading branch runs on
                // the 61st Update after the initial load is seen.
                if (waitedFrames < WAIT_FRAMES)
                {
                    waitedFrames++;
                }
                else
                {
                    // Restarts the shared stopwatch just before the campaign and game data are
                    // loaded.
                    DLCScreenManager.Instance.Stopwatch.Reset();
                    DLCScreenManager.Instance.Stopwatch.Start();

                    CampaignManager.Instance.SetCampaign("lfod");
                    CampaignManager.Instance.LoadCampaign();
                    
                    DLCSaveManager.Instance.LoadGameData();

                    // The gameplay screen is added before the main menu, with the order values 0
                    // and 1.
                    ScreenManager.AddScreen(new DLCGameplayScreen(), ControllingPlayer, 0);
                    ScreenManager.AddScreen(new MainMenuScreen(false), ControllingPlayer, 1);

                    // Forces a collection after loading, before gameplay frames begin.
                    GC.Collect();

                    finishedAllLoading = true;
                    // Resets the elapsed game time, so the long loading frame is not treated as
                    // time the game loop must catch up on.
                    ScreenManager.Game.ResetElapsedTime();
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            // The sky is tinted by TransitionAlpha clamped to 0–1, so it fades in with the screen
            // transition. It is drawn before base.Draw, so the HUD appears on top.
            ScreenManager.SpriteBatch.Draw(backgroundSpriteSheet.Texture,
                drawRect, backgroundSpriteSheet.SourceRectangle("sky"),
                Color.White * MathHelper.Clamp(TransitionAlpha, 0, 1));
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
