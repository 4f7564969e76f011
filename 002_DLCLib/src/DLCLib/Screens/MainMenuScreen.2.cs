/*
 * The main menu, drawn as a popup over the live scene. LoadContent builds the logo, the version
 * text and every possible entry once. SetupEntries then chooses which entries appear from save and
 * trial state and lays them out. Update calls SetupEntries every frame, so the entry list follows
 * state changes and the slide-in offsets are recomputed from TransitionPosition. Entry handlers
 * push other screens, exit the game, or leave the menu through Exit, which resets the camera that
 * MoveSceneCamera switched to the pause camera.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Core;
using Core.Input;
using Core.Text;

using DLCLib.Campaigns;
using DLCLib.DLC;
using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.Render;
using DLCLib.Save;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using HUD;
using Awardments;
using DLCLib.Audio;
using SpriteSheetRuntime;

namespace DLCLib.Screens
{
    public class MainMenuScreen : DLCMenuScreen
    {
        #region Constants

        /// <summary>
        /// Vertical padding applied to each entry inside the stacked entry container.
        /// </summary>
        protected static float VERT_PADDING = 10f;

        #endregion

        #region Protected

        protected HUDStackContainer entryContainer;
        protected HUDAnimation titleLogo;
        protected HUDText versionText;
        protected DLCMenuEntry debugStartNewGameEntry;
        protected DLCMenuEntry startNewGameEntry;
        protected DLCMenuEntry continueGameEntry;
        protected DLCMenuEntry optionsEntry;
        protected DLCMenuEntry awardmentEntry;
        protected DLCMenuEntry creditsEntry;
        protected DLCMenuEntry purchaseEntry;
        protected DLCMenuEntry saveAndQuitEntry;
        protected DLCMenuEntry quitWithoutSavingEntry;

        protected string SaveAndQuitString = "Save and Quit";
        protected string QuitWithoutSavingString = "Quit";

        #endregion

        #region Public

        /// <summary>
        /// Static, so the value from the most recently constructed menu applies everywhere. It
        /// controls whether Back closes the menu and whether Continue touches the music.
        /// </summary>
        public static bool AllowBack { get; set; }

        #endregion

        public MainMenuScreen(bool allowBack)
        {
            IsPopup = true;
            StealsFocus = false;

            TransitionOnTime = TimeSpan.FromSeconds(1.3F);
            TransitionOffTime = TimeSpan.FromSeconds(0.1F);
            AllowBack = allowBack;
        }


        public override void LoadContent()
        {
            base.LoadContent();

            titleLogo = new HUDAnimation(new Vector2(850f, 450f), Vector2.One);
            SpriteSheet sheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            Animation anim = new Animation(sheet.Texture, new List<Rectangle> { sheet.SourceRectangle("title_logo") }, 0.5f);
            titleLogo.PlayAnimation(anim);
   
            versionText = HUDUtil.CreateText(ScreenManager.FontNormal, 16);
            versionText.Tint = ColorUtil.VersionTextColor;
            versionText.TextDropShadowColor = ColorUtil.VersionTextDropShadowColor;
            // Assembly.GetCallingAssembly returns the assembly that called LoadContent, so the
            // version shown depends on that caller.
            versionText.Append(Assembly.GetCallingAssembly().GetName().Version.ToString());

            continueGameEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Continue Game", 1, this);
            continueGameEntry.Selected += continueGameEntry_Selected;

            startNewGameEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Start New Game", 2, this);
            startNewGameEntry.Selected += startNewGameEntry_Selected;

            awardmentEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Awardments", 5, this);
            awardmentEntry.Selected += awardmentEntry_Selected;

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

            entryContainer = new HUDStackContainer(new Vector2(800f, 300f), true);

            SetupEntries();

            // Select fires on A or Start, Space or Enter, or the Action or Jump input actions.
            // Cancel fires on B, Back or Escape and goes to BackSelected.
            MenuInput selected = new MenuInput(new List<Buttons>() { Buttons.A, Buttons.Start }, new List<Keys>() { Keys.Space, Keys.Enter }, 
                new List<InputAction>() { InputAction.Action, InputAction.Jump }, "Select", EntrySelected);
            MenuInput cancelled = new MenuInput(new List<Buttons>() { Buttons.B, Buttons.Back }, new List<Keys>() { Keys.Escape } ,null, "Back", BackSelected);
            EnableInput(selected, /*detailed*/null, cancelled);

            // Switches the scene to its pause camera while the menu is open; Exit resets it.
            MoveSceneCamera();

            ScreenManager.SetMouseVisibility(false);
        }

        private void MoveSceneCamera()
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
            scene.SetCamera(scene.PauseCamera);
        }

        /// <summary>
        /// Rebuilds both the selectable list and the layout from scratch on every call. It always
        /// includes exactly one of Continue or Start and exactly one of Save and Quit or Quit. With
        /// a save, saving enabled and trial mode on, there are 6 entries: Continue, Awardments,
        /// Options, Credits, Unlock Full Game, Save and Quit.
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
            dlcMenuEntries.Add(optionsEntry);
            dlcMenuEntries.Add(creditsEntry);

            if (TrialManager.Instance.IsTrial)
            {
                dlcMenuEntries.Add(purchaseEntry);
            }

            if (DLCSaveManager.Instance.HasSavedGame && DLCSaveManager.Instance.IsSavingEnabled())
            {
                dlcMenuEntries.Add(saveAndQuitEntry);
            }
            else
            {
                dlcMenuEntries.Add(quitWithoutSavingEntry);
            }

            // Clearing first is needed because this runs every frame; otherwise elements would
            // pile up.
            container.ClearElements();
            entryContainer.ClearElements();

            AddElement(versionText, new AlignmentConstraints { AlignmentType = Alignment.BottomLeft });
            AddElement(entryContainer, new AlignmentConstraints { AlignmentType = Alignment.BottomRight });
            AddElement(titleLogo, new AlignmentConstraints { AlignmentType = Alignment.TopLeft, VerticalPad = GetVerticalPad(), HorizontalMargin = 0.075f, VerticalMargin = 0.075f, AllowOutsideSafeArea = true });
        

            // This second pass must add the same entries in the same order as the first. Each
            // index feeds GetHorizontalPad, which divides by dlcMenuEntries.Count.
            int index = 0;
            if (DLCSaveManager.Instance.HasSavedGame)
            {
                AddEntry(continueGameEntry, index++);
            }
            else 
            { 
                AddEntry( startNewGameEntry, index++ );
            }

            AddEntry(awardmentEntry, index++);
            AddEntry(optionsEntry, index++);
            AddEntry(creditsEntry, index++);

            if (TrialManager.Instance.IsTrial)
            {
                AddEntry(purchaseEntry, index++);
            }

            if (DLCSaveManager.Instance.HasSavedGame && DLCSaveManager.Instance.IsSavingEnabled())
            {
                AddEntry(saveAndQuitEntry, index++);
            }
            else
            {
                AddEntry(quitWithoutSavingEntry, index++);
            }

            container.Layout();
        }

        /// <summary>
        /// Slides the logo vertically with the screen transition. TransitionPosition 0 gives no
        /// offset, and 0.5 gives 0.25 × -800 = -200.
        /// </summary>
        private float GetVerticalPad()
        {
            return MathHelper.Clamp(PowerCurve(TransitionPosition), 0f, 1f) * -800f;
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            entryContainer.AddElement(entry,
                new AlignmentConstraints { AlignmentType = Alignment.CenterRight, VerticalPad = VERT_PADDING, AllowOutsideSafeArea = true, HorizontalPad = GetHorizontalPad(index) });
        }

        /// <summary>
        /// Earlier entries get a larger delay, so they reach their resting place first. With 6
        /// entries and TransitionPosition 0.5, index 0 has delay 0.5, which gives 0 and clamps to
        /// no offset. Index 3 has delay 0.25, so 0.25² × -1600 = -100.
        /// </summary>
        protected float GetHorizontalPad(int index)
        {
            float delay = 0.5f - ((float)index / (float)dlcMenuEntries.Count) * 0.5f;
            return MathHelper.Clamp(PowerCurve(TransitionPosition - delay), 0f, 1f) * -1600f; 
        }

        /// <summary>
        /// Squares the magnitude and keeps the sign: 0.5 gives 0.25 and -0.5 gives -0.25, so the
        /// clamp in callers turns negative inputs into 0.
        /// </summary>
        private float PowerCurve(float value)
        {
            return((float) System.Math.Pow(System.Math.Abs(value), 2) * System.Math.Sign(value));
        }

        /// <summary>
        /// Rebuilds the entries so the purchase entry disappears once IsTrial is false.
        /// </summary>
        public void HandleTrialModeDisabled()
        {
            SetupEntries();
        }

        #region MenuEvents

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
            TrialManager.Instance.ShowMarketPlace(e.PlayerIndex);
        }

        /// <summary>
        /// Saves before exiting, so progress is written before the game closes.
        /// </summary>
        private void saveAndQuitEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.SaveGameData();
            ScreenManager.Game.Exit();
        }

        private void quitWithoutSavingEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Exits every screen, this one included, before pushing the campaign selection screen.
        /// </summary>
        protected void QuitToCampaignScreen()
        {
            foreach (GameScreen gameScreen in ScreenManager.GetScreens())
            {
                gameScreen.ExitScreen(false);
            }
            // stop our stopwatch and reset to zero, then hide it for the next game
            StopwatchComponent.Instance.Reset(TimeSpan.Zero);
            StopwatchComponent.Instance.Visible = false;
            ScreenManager.AddScreen(new CampaignSelectScreen(), ControllingPlayer);
        }

        void awardmentEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new AwardmentScreen(), ControllingPlayer);
        }

        /// <summary>
        /// Creates fresh save data, lets the active campaign run its new-game setup, then leaves
        /// the menu.
        /// </summary>
        void startNewGameEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.StartNewGame();
            CampaignManager.Instance.Campaign.OnNewGame();
            Exit();
        }

        void continueGameEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Continue starting our stopwatch
            StopwatchComponent.Instance.Start();
            // Music is adjusted only when Back is not allowed. If the audio pack is purchased, the
            // saved music type plays when the scene is not in a zone; if it is not purchased,
            // normal music is stopped.
            if (!AllowBack)
            {
                if (DLCManager.Instance.IsPurchased("audio", true)) {
                    if (Singleton<SceneManager>.Instance.CurrentScene.CurrentZone == null) {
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
        #endregion

        #region Overrides

        /// <summary>
        /// Back is ignored unless AllowBack is true, so the menu can only be left through an entry.
        /// </summary>
        void BackSelected(PlayerIndex playerIndex)
        {
            if (AllowBack)
            {
                Exit();
            }
        }

        /// <summary>
        /// The camera is reset before exiting so the scene leaves the pause camera that
        /// MoveSceneCamera set.
        /// </summary>
        private void Exit()
        {
            Singleton<SceneManager>.Instance.CurrentScene.ResetCamera();
            ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            float elapsedTime = (float) gameTime.ElapsedGameTime.TotalSeconds;
            // Rebuilding every frame keeps the entries current and re-evaluates the transition
            // pads as TransitionPosition changes.
            SetupEntries();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            titleLogo.Update(elapsedTime);
        }

        #endregion

    }
}
