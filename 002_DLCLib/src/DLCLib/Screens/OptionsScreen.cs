/*
 * Options menu with Graphics and Controls submenus, music and SFX volume, a show-timer toggle, an
 * optional clear-data entry and Back. Volume and timer changes apply at once through
 * UpdateChanges, which also sets settingsChanged, and the settings are saved only once, when
 * BackSelected runs. SetupEntries rebuilds both the selectable entry list and the visual stack. It
 * runs from LoadContent, after data is cleared and on every Update, so the clear-data entry
 * follows the current save state. GetHorizontalPad recomputes each entry's offset from
 * TransitionPosition, so the entries slide in one after another.
 */
using System;
using System.Collections.Generic;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.HUD;
using DLCLib.Save;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DLCLib.Input;

namespace DLCLib.Screens
{
    public class OptionsScreen : DLCMenuScreen
    {
        /// <summary>
        /// Vertical gap applied to every entry in the stack container.
        /// </summary>
        protected static float VERT_PADDING = 10;

        protected HUDStackContainer entryContainer;

        protected DLCMenuEntry graphicsEntry;
        protected DLCMenuEntry controlsEntry;
        protected DLCMenuEntry musicVolumeEntry;
        protected DLCMenuEntry sfxVolumeEntry;
        protected DLCMenuEntry clearDataEntry;

        protected DLCMenuEntry showTimerEntry;

        protected DLCMenuEntry backEntry;

        /// <summary>
        /// Set by UpdateChanges and cleared by BackSelected, so leaving the screen saves the
        /// settings only if something actually changed.
        /// </summary>
        protected bool settingsChanged = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsScreen()
        {
            StealsFocus = false;

            // The long transition-on time leaves room for the staggered horizontal slide computed
            // in GetHorizontalPad.
            TransitionOnTime = TimeSpan.FromSeconds(1.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.1);

        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The on-screen order comes from the sequence of Add and AddEntry calls in
            // SetupEntries, not from the menuOrder argument.
            graphicsEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Graphics", 1, this);
            graphicsEntry.Selected += graphicsEntry_Selected;

            controlsEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Controls", 2, this);
            controlsEntry.Selected += controlsEntry_Selected;
            
            // This label is only initial text; UpdateMenuText at the end of LoadContent overwrites
            // it with the stored volume.
            musicVolumeEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "<   Music Volume: 100%   >", 5, this);
            musicVolumeEntry.OnRight += MusicVolumeUp;
            musicVolumeEntry.OnLeft += MusicVolumeDown;
            
            sfxVolumeEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "<   SFX Volume: 100%   >", 6, this);
            sfxVolumeEntry.OnRight += SFXVolumeUp;
            sfxVolumeEntry.OnLeft += SFXVolumeDown;

            showTimerEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "<   Show Timer: No   >", 10, this);
            showTimerEntry.Selected += showTimerEntry_Selected;
            // Select, left and right all call the same handler, so any of them flips the timer
            // setting.
            showTimerEntry.OnRight += showTimerEntry_Selected;
            showTimerEntry.OnLeft += showTimerEntry_Selected;

            clearDataEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Clear Saved Data", 15, this);
            clearDataEntry.Selected += clearSavedDataEntry_Selected;
            
            backEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Back", 11, this);
            backEntry.Selected += BackMenuEntrySelected;

            entryContainer = new HUDStackContainer(new Vector2(800, 300), true);
            
            // This must run after the three labelled entries exist, because it writes into their
            // labels.
            UpdateMenuText();

            SetupEntries();
        }

        /// <summary>
        /// Everything is cleared and rebuilt from scratch, so calling this every frame does not
        /// pile up duplicate entries.
        /// </summary>
        protected void SetupEntries()
        {
            // dlcMenuEntries is filled before AddEntry runs because GetHorizontalPad divides by
            // its Count.
            dlcMenuEntries.Clear();
            dlcMenuEntries.Add(graphicsEntry);
            dlcMenuEntries.Add(controlsEntry);
            dlcMenuEntries.Add(musicVolumeEntry);
            dlcMenuEntries.Add(sfxVolumeEntry);
            dlcMenuEntries.Add(showTimerEntry);
            // The same condition appears again below, and the two must stay identical so the
            // selectable list and the visual stack hold the same entries.
            if (DLCSaveManager.Instance.HasSavedGame && DLCSaveManager.Instance.IsSavingEnabled())
            {
                dlcMenuEntries.Add(clearDataEntry);
            }
            dlcMenuEntries.Add(backEntry);

            container.ClearElements();
            entryContainer.ClearElements();
            AddElement(entryContainer, new AlignmentConstraints() { AlignmentType = Alignment.BottomRight });

            // i is the entry's position among the visible entries, so the stagger stays even
            // whether or not the clear-data entry is shown.
            int i = 0;
            AddEntry(graphicsEntry, i++);
            AddEntry(controlsEntry, i++);
            AddEntry(musicVolumeEntry, i++);
            AddEntry(sfxVolumeEntry, i++);
            AddEntry(showTimerEntry, i++);
            if (DLCSaveManager.Instance.HasSavedGame && DLCSaveManager.Instance.IsSavingEnabled())
            {
                AddEntry(clearDataEntry, i++);
            }
            AddEntry(backEntry, i++);

            container.Layout();

            // Selection accepts A or Start, Space or Enter, or the Action and Jump input actions.
            // Back accepts B, Back or Escape and has no input-action list.
            var select = new MenuInput(
                new List<Buttons>() { Buttons.A, Buttons.Start },
                new List<Keys>() { Keys.Space, Keys.Enter },
                new List<DLCLib.Input.InputAction>() { InputAction.Action, InputAction.Jump },
                "Select",
                EntrySelected);
            var back = new MenuInput(
                new List<Buttons>() { Buttons.B, Buttons.Back },
                new List<Keys>() { Keys.Escape },
                null,
                "Back",
                BackSelected);
            EnableInput(select, null, back);
        }

        protected void UpdateMenuText()
        {
            musicVolumeEntry.Label.ClearString();
            // The {0:0%} format multiplies by 100 and rounds, so a stored 0.7 shows as "70%".
            musicVolumeEntry.Label.Append(String.Format("<   Music Volume: {0:0%}   >", DLCSaveManager.Instance.UserSettings.MusicVolume));
            sfxVolumeEntry.Label.ClearString();
            sfxVolumeEntry.Label.Append(String.Format("<   SFX Volume: {0:0%}   >", DLCSaveManager.Instance.UserSettings.SfxVolume));
            showTimerEntry.Label.ClearString();
            showTimerEntry.Label.Append(String.Format("<   Show Timer: {0}   >", DLCSaveManager.Instance.DLCUserSettings.ShowTimer ? "Yes" : "No"));
        }

        /// <summary>
        /// Squares the transition position, clamps it to 0..1 and scales it by -800; at a position
        /// of 0.5 this gives 0.25 × -800 = -200.
        /// </summary>
        private float GetVerticalPad()
        {
            return MathHelper.Clamp(PowerCurve(TransitionPosition), 0, 1) * -800;
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            entryContainer.AddElement(entry,
                new AlignmentConstraints() {
                    AlignmentType = Alignment.CenterRight,
                    VerticalPad = OptionsScreen.VERT_PADDING,
                    AllowOutsideSafeArea = true,
                    HorizontalPad = GetHorizontalPad(index)
                });
        }

        /// <summary>
        /// offset = 0.5 - index/count × 0.5. With 7 entries, index 0 gets 0.5 and index 6 about
        /// 0.071. At TransitionPosition 1, index 0 gives (0.5)² × -1600 = -400 and index 6 about
        /// 0.862 × -1600 ≈ -1380. When TransitionPosition is at or below the offset the result
        /// clamps to 0, so each entry reaches its resting place at a different moment.
        /// </summary>
        protected float GetHorizontalPad(int index)
        {
            float offset = 0.5f - ((float)index / dlcMenuEntries.Count) * 0.5f;
            return MathHelper.Clamp(PowerCurve(TransitionPosition - offset), 0, 1) * -1600;
        }

        /// <summary>
        /// Squares the magnitude but keeps the sign: -0.5 gives -0.25, so negative inputs stay
        /// negative and the callers' clamp turns them into 0.
        /// </summary>
        private float PowerCurve(float value)
        {
            return (float)(Math.Pow(Math.Abs(value), 2) * Math.Sign(value));
        }

        /// <summary>
        /// Routes the Back entry through the same path as the back input, so both save changed
        /// settings.
        /// </summary>
        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        protected void graphicsEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new GraphicsMenuScreen(Alignment.BottomRight), ControllingPlayer);
        }

        protected void controlsEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControlsMenuScreen(Alignment.BottomRight), ControllingPlayer);
        }

        protected void MusicVolumeUp(object sender, PlayerIndexEventArgs e)
        {
            // Each press moves the volume by 0.1 and Math.Min caps it at 1.0; from 0.95, for
            // example, the result is 1.0, not 1.05.
            DLCSaveManager.Instance.UserSettings.MusicVolume = Math.Min(1.0f, DLCSaveManager.Instance.UserSettings.MusicVolume + 0.1f);
            UpdateChanges();
        }

        protected void MusicVolumeDown(object sender, PlayerIndexEventArgs e)
        {
            // Math.Max keeps the volume from dropping below 0.
            DLCSaveManager.Instance.UserSettings.MusicVolume = Math.Max(0.0f, DLCSaveManager.Instance.UserSettings.MusicVolume - 0.1f);
            UpdateChanges();
        }

        protected void SFXVolumeUp(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.UserSettings.SfxVolume = Math.Min(1.0f, DLCSaveManager.Instance.UserSettings.SfxVolume + 0.1f);
            UpdateChanges();
        }

        protected void SFXVolumeDown(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.UserSettings.SfxVolume = Math.Max(0.0f, DLCSaveManager.Instance.UserSettings.SfxVolume - 0.1f);
            UpdateChanges();
        }

        private void showTimerEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.DLCUserSettings.ShowTimer = !DLCSaveManager.Instance.DLCUserSettings.ShowTimer;
            UpdateChanges();
        }

        private void clearSavedDataEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Accepting the box runs ClearSaveData. The box gets its own inputs, which use A only
            // (not Start) to confirm and B only (not Back) to cancel.
            MessageBoxScreen messageBox = new MessageBoxScreen("Are you sure you want to clear all saved progress, including awardments and DLC?");
            messageBox.Accepted += ClearSaveData;
            GameStateManagement.ScreenManager.Instance.AddScreen(messageBox);
			var select = new MenuInput(
                new List<Buttons>() { Buttons.A },
                new List<Keys>() { Keys.Space, Keys.Enter },
                new List<DLCLib.Input.InputAction>() { InputAction.Action, InputAction.Jump },
                "Clear Data",
                messageBox.OnAccept);
            var back = new MenuInput(
                new List<Buttons>() { Buttons.B },
                new List<Keys>() { Keys.Escape },
                null,
                "Cancel",
                messageBox.OnCancel);
            messageBox.EnableInput(select, null, back);
        }

        /// <summary>
        /// Clears the save, resets packs and awardments, starts a new game, restarts the stopwatch
        /// at zero, switches to main-menu music, blocks Back on the main menu and moves the camera
        /// to the pause camera. SetupEntries runs last so the clear-data entry again reflects the
        /// save state.
        /// </summary>
        private void ClearSaveData(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.ClearSaveGameData();
            DLCManager.Instance.ResetAllPacks();
            Awardments.AwardmentManager.Instance.ResetAllAwardments();
            DLCScreenManager.Instance.StartNewGame();
            StopwatchComponent.Instance.IsValidTime = true;
            MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.MainMenu);
            MainMenuScreen.AllowBack = false;
            StopwatchComponent.Instance.Reset(TimeSpan.Zero);
            MoveSceneCamera();
            SetupEntries();
        }

        private void MoveSceneCamera()
        {
            SceneManager.Instance.CurrentScene.SetCamera(SceneManager.Instance.CurrentScene.PauseCamera);
        }

        /// <summary>
        /// Labels, audio volume and timer visibility update immediately, but nothing is written to
        /// storage here.
        /// </summary>
        private void UpdateChanges()
        {
            UpdateMenuText();
            DLCLib.Audio.DLCAudioManager.Instance.UpdateVolume(DLCSaveManager.Instance.UserSettings);
            StopwatchComponent.Instance.Visible = DLCSaveManager.Instance.DLCUserSettings.ShowTimer;
            settingsChanged = true;
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            // The flag is reset before SaveSettings, so the next change on a later visit sets it
            // again.
            if (settingsChanged)
            {
                settingsChanged = false;
                DLCSaveManager.Instance.SaveSettings();
            }
            
            this.ExitScreen();
        }

        private void Exit()
        {
            this.ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Rebuilding before base.Update keeps each entry's horizontal pad in step with the
            // current TransitionPosition and keeps the clear-data entry in step with the save
            // state.
            SetupEntries();

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
