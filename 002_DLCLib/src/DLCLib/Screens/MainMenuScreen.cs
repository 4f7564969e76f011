/*
 * Runs the main menu overlay for a campaign. It loads a title logo, version text and every menu
 * entry once, then picks which entries to show from the save and trial state. SetupEntries runs on
 * every Update, so the entry list and layout are rebuilt each frame. Its pads, computed from
 * TransitionPosition, make the logo and entries slide during transitions. Selecting an entry does
 * one of three things: pushes another screen, starts or continues a game and closes the menu, or
 * exits every screen and returns to campaign selection. The static AllowBack flag, set by the
 * constructor, decides whether Back closes the menu and whether Continue manages music.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using DLCLib.DLC;
using DLCLib.HUD;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;
using Tweaker;
using PlayerIndexEventArgs = GameStateManagement.PlayerIndexEventArgs;
using SpriteSheetRuntime;
using DLCLib.Render;
using Awardments;
using System.Reflection;
using DLCLib.Save;
using DLCLib.Audio;
using DLCLib.Input;
using DLCLib.Campaigns;

namespace DLCLib.Screens
{
	public class MainMenuScreen : DLCMenuScreen
	{
        #region Constants

        /// <summary>
        /// Spacing given to every entry inside the stacked entry container. It is static and not
        /// readonly, so changing it affects all instances.
        /// </summary>
        protected static float VERT_PADDING = 10f;

        #endregion
        #region Fields

        // hud elements
        protected HUDStackContainer entryContainer;
        protected HUDAnimation titleLogo;
        protected HUDText versionText;

        // menu entries
        protected DLCMenuEntry debugStartNewGameEntry;
        protected DLCMenuEntry startNewGameEntry;
        protected DLCMenuEntry continueGameEntry;
        protected DLCMenuEntry optionsEntry;
        protected DLCMenuEntry awardmentEntry;
        protected DLCMenuEntry creditsEntry;
        protected DLCMenuEntry leaderboardEntry;
        protected DLCMenuEntry purchaseEntry;
        protected DLCMenuEntry saveAndQuitEntry;
        protected DLCMenuEntry quitWithoutSavingEntry;

        #endregion

        #region Properties

        /// <summary>
        /// Static, so every MainMenuScreen shares it; each constructor call overwrites the value
        /// seen by existing instances. When false, Back is ignored and Continue also starts or
        /// stops the normal music.
        /// </summary>
        public static bool AllowBack { get; set; }

        #endregion
        #region Initialization

        protected String SaveAndQuitString = "Save and Quit Campaign";
        protected String QuitWithoutSavingString = "Quit Campaign";
        /// <summary>
        /// TransitionOnTime sets how long the TransitionPosition-driven slide-in lasts: 1.3 s on,
        /// against 0.1 s off.
        /// </summary>
        public MainMenuScreen(bool allowBack) : base()
        {
            IsPopup = true;
            StealsFocus = false;

            TransitionOnTime = TimeSpan.FromSeconds(1.3f);
            TransitionOffTime = TimeSpan.FromSeconds(0.1f);

            AllowBack = allowBack;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            titleLogo = new HUDAnimation(
                new Vector2(850, 450), Vector2.One);
            SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            Animation titleLogoAnimation = new Animation(spriteSheet.Texture, new List<Rectangle>() { spriteSheet.SourceRectangle("title_logo") }, 0.5f);

            titleLogo.PlayAnimation(titleLogoAnimation);

            versionText = HUDUtil.CreateText(ScreenManager.FontNormal, 16);
            versionText.Tint = ColorUtil.VersionTextColor;
            versionText.TextDropShadowColor = ColorUtil.VersionTextDropShadowColor;
            // Shows the version of the assembly that called LoadContent, followed by ".S".
            versionText.Append(Assembly.GetCallingAssembly().GetName().Version.ToString());
            versionText.Append(".S");

            //Setup entries
            continueGameEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Continue Game", 1, this);
            continueGameEntry.Selected += continueGameEntry_Selected;
            startNewGameEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Start New Game", 2, this);
            startNewGameEntry.Selected += startNewGameEntry_Selected;
            awardmentEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Awardments", 5, this);
            awardmentEntry.Selected += awardmentEntry_Selected;
            leaderboardEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Leaderboards", 6, this);
            leaderboardEntry.Selected += leaderboardEntry_Selected;
            optionsEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Options", 7, this);
            optionsEntry.Selected += optionsEntry_Selected;
            creditsEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Credits", 10, this);
            creditsEntry.Selected += creditsEntry_Selected;
            purchaseEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Unlock Full Game", 15, this);
            purchaseEntry.Selected += PurchaseMenuEntrySelected;
            saveAndQuitEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, SaveAndQuitString, 100, this);
            saveAndQuitEntry.Selected += saveAndQuitEntry_Selected;
            quitWithoutSavingEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, QuitWithoutSavingString, 100, this);
            quitWithoutSavingEntry.Selected += quitWithoutSavingEntry_Selected;

            // SetupEntries clears and refills this container, so it must exist before the call
            // below.
            entryContainer = new HUDStackContainer(new Vector2(800f, 300f), stackVertically: true);

            SetupEntries();

            //Set up input and action acceptable to activate this screen's function
            List<Buttons> InputButtons = new List<Buttons>() { Buttons.A, Buttons.Start };
            List<Keys> InputKeys = new List<Keys>() { Keys.Space, Keys.Enter };
            List<InputAction> InputActions = new List<InputAction>() { InputAction.Action, InputAction.Jump };
            // Confirm accepts A or Start, Space or Enter, and the Action or Jump input actions,
            // and routes them to the base menu's EntrySelected. Back has no input actions and goes
            // to BackSelected.
            MenuInput ConfirmInput = new MenuInput(InputButtons, InputKeys, InputActions, "Select", EntrySelected);

            List<Buttons> backInputButtons = new List<Buttons>() { Buttons.B, Buttons.Back };
            List<Keys> backInputKeys = new List<Keys>() { Keys.Escape };
            MenuInput BackInput = new MenuInput(backInputButtons, backInputKeys, null, "Back", BackSelected);

            EnableInput(ConfirmInput, null, BackInput);

            // set camera
            MoveSceneCamera();

            // mouse visible
            ScreenManager.SetMouseVisibility(enabled: false);
        }

        /// <summary>
        /// Puts the scene on its pause camera while the menu is open; Exit switches back with
        /// ResetCamera before closing.
        /// </summary>
        private void MoveSceneCamera()
        {
            SceneManager.Instance.CurrentScene.SetCamera(SceneManager.Instance.CurrentScene.PauseCamera);
        }

        /// <summary>
        /// Fills two things with the same conditions in the same order: dlcMenuEntries, the
        /// selectable list, and entryContainer, the drawn stack. A change to one branch has to be
        /// made in both passes. The list is filled first because GetHorizontalPad divides by its
        /// final Count, which is 6, or 7 while in trial.
        /// </summary>
        protected void SetupEntries()
        {
            dlcMenuEntries.Clear();

            if (DLCSaveManager.Instance.HasSavedGame)
            {
                dlcMenuEntries.Add(continueGameEntry);
            }
            else
            {
                dlcMenuEntries.Add(startNewGameEntry);
            }

            dlcMenuEntries.Add(awardmentEntry);
            dlcMenuEntries.Add(leaderboardEntry);
            dlcMenuEntries.Add(optionsEntry);
            dlcMenuEntries.Add(creditsEntry);

            if (TrialManager.Instance.IsTrial)
            {
                dlcMenuEntries.Add(purchaseEntry);
            }

            // Save and Quit appears only when a saved game exists and saving is enabled; otherwise
            // Quit Campaign takes the last slot.
            if (DLCSaveManager.Instance.HasSavedGame && DLCSaveManager.Instance.IsSavingEnabled())
            {
                dlcMenuEntries.Add(saveAndQuitEntry);
            }
            else
            {
                dlcMenuEntries.Add(quitWithoutSavingEntry);
            }

            // Both containers are emptied and refilled on every call, so all alignment constraints
            // are rebuilt with the current TransitionPosition.
            container.ClearElements();
            entryContainer.ClearElements();

            AddElement(versionText, new AlignmentConstraints()
            {
                AlignmentType = Alignment.BottomLeft
            });
            AddElement(entryContainer, new AlignmentConstraints()
            {
                AlignmentType = Alignment.BottomRight
            });

            // The logo's VerticalPad is recomputed on each rebuild, which slides it with the
            // transition.
            AddElement(titleLogo, new AlignmentConstraints()
            {
                AlignmentType = Alignment.TopLeft,
                VerticalPad = GetVerticalPad(),
                HorizontalMargin = 0.075f,
                VerticalMargin = 0.075f,
                AllowOutsideSafeArea = true
            });

            // entryIndex counts up in display order. In GetHorizontalPad a higher index gets a
            // smaller offset, so lower entries stay pushed out longer and arrive last.
            int entryIndex = 0;
            if (DLCSaveManager.Instance.HasSavedGame)
            {
                AddEntry(continueGameEntry, entryIndex++);
            }
            else
            {
                AddEntry(startNewGameEntry, entryIndex++);
            }

            AddEntry(awardmentEntry, entryIndex++);
            AddEntry(leaderboardEntry, entryIndex++);
            AddEntry(optionsEntry, entryIndex++);
            AddEntry(creditsEntry, entryIndex++);

            if (TrialManager.Instance.IsTrial)
            {
                AddEntry(purchaseEntry, entryIndex++);
            }

            if (DLCSaveManager.Instance.HasSavedGame && DLCSaveManager.Instance.IsSavingEnabled())
            {
                AddEntry(saveAndQuitEntry, entryIndex++);
            }
            else
            {
                AddEntry(quitWithoutSavingEntry, entryIndex++);
            }

            container.Layout();
        }

        /// <summary>
        /// Example: TransitionPosition 1 gives -800; 0.5 gives PowerCurve 0.25, so -200; 0 or below
        /// clamps to 0.
        /// </summary>
        private float GetVerticalPad()
        {
            return MathHelper.Clamp(PowerCurve(TransitionPosition),
                                                   0, 1) * -800;
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            entryContainer.AddElement(entry, new AlignmentConstraints()
            {
                AlignmentType = Alignment.CenterRight,
                HorizontalPad = GetHorizontalPad(index),
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true
            });
        }

        /// <summary>
        /// Example with 6 entries: index 0 gives offset 0.5 and index 3 gives 0.25. At
        /// TransitionPosition 1, index 0 gets PowerCurve(0.5) = 0.25, so -400, while index 3 gets
        /// 0.5625, so -900. An entry reaches 0 once TransitionPosition drops to its offset or
        /// below.
        /// </summary>
        protected float GetHorizontalPad(int index)
        {
            float offset = 0.5f - (index / (float)dlcMenuEntries.Count) * 0.5f;
            return MathHelper.Clamp(PowerCurve(TransitionPosition - offset),
                                                   0, 1) * -1600;
        }

        /// <summary>
        /// Squares the magnitude and keeps the sign, e.g. 0.5 gives 0.25 and -0.5 gives -0.25.
        /// Callers clamp negative results to 0.
        /// </summary>
        private float PowerCurve(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 2) * Math.Sign(value);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Rebuilds the entries at once; the purchase entry is listed only while TrialManager
        /// reports a trial.
        /// </summary>
        public void HandleTrialModeDisabled()
        {
            SetupEntries();
        }
        #endregion

        #region Handle Input
        void optionsEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsScreen(), ControllingPlayer);
        }

        void creditsEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen(false), ControllingPlayer);
        }

        void PurchaseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Uses the index of the player who selected the entry, not ControllingPlayer.
            TrialManager.Instance.ShowMarketPlace(e.PlayerIndex);
        }

        void saveAndQuitEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Saves before QuitToCampaignScreen exits the screens.
            DLCSaveManager.Instance.SaveGameData();
            QuitToCampaignScreen();

        }

        void quitWithoutSavingEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            QuitToCampaignScreen();
        }

        /// <summary>
        /// Exits every screen in the manager, this one included, without sound. It then zeroes and
        /// hides the stopwatch and pushes campaign selection as the new screen.
        /// </summary>
        protected void QuitToCampaignScreen()
        {
            foreach (var screen in ScreenManager.GetScreens())
            {
                screen.ExitScreen(false);
            }

            StopwatchComponent.Instance.Reset(TimeSpan.Zero);
            StopwatchComponent.Instance.Visible = false;

            ScreenManager.AddScreen(new CampaignSelectScreen(), ControllingPlayer);
        }

        void awardmentEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new AwardmentScreen(), ControllingPlayer);
        }

        void leaderboardEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new LeaderboardScreen(), ControllingPlayer);
        }

        void startNewGameEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Order: fresh save data first, then the campaign's new-game hook, then Exit restores
            // the camera and closes the menu.
            DLCSaveManager.Instance.StartNewGame();
            CampaignManager.Instance.Campaign.OnNewGame();
            Exit();
        }

        void continueGameEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // The stopwatch resumes in every case. When AllowBack is false, the music follows the
            // "audio" check. If it passes, the saved music type plays only while the scene has no
            // current zone. If it fails, normal music is stopped.
            StopwatchComponent.Instance.Start();
            if (!AllowBack)
            { // Play normal music- this would have no effect if already playing, so we don't need to check if it's the first game start
                if (DLC.DLCManager.Instance.IsPurchased("audio", true))
                {
                    if (SceneManager.Instance.CurrentScene.CurrentZone == null)
                    {
                        MusicPlayer.Instance.PlayNormalMusic(DLCSaveManager.Instance.SaveData.MusicType);
                    }
                }
                else
                {
                    MusicPlayer.Instance.StopNormalMusic();
                }
            }
            Exit();
        }

        /// <summary>
        /// Without AllowBack the Back input does nothing, so the menu can only be left through an
        /// entry.
        /// </summary>
        private void BackSelected(PlayerIndex playerIndex)
        {
            if (AllowBack)
                Exit();
        }

        /// <summary>
        /// The camera is reset before ExitScreen, undoing the pause camera set in LoadContent.
        /// </summary>
        private void Exit()
        {
            SceneManager.Instance.CurrentScene.ResetCamera();

            ExitScreen();
        }

        #endregion
        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Runs before base.Update, so the base handles input against this frame's entry list.
            // Save or trial changes appear without any other call.
            SetupEntries();

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            titleLogo.Update(deltaTime);
        }

        #endregion
    }
}
