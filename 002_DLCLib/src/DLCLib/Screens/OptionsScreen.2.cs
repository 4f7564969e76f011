/*
 * An options menu for music and sound volume, the on-screen timer, clearing saved progress, and
 * going back. Left and right on an entry change a value in the save manager's user settings.
 * UpdateChanges then refreshes the labels, pushes the volumes to the audio manager, applies timer
 * visibility and marks the settings dirty. BackSelected writes them to storage once on exit, and
 * only if they are dirty. SetupEntries rebuilds the entry list, the layout and the input bindings
 * on every Update, so entries slide with the screen transition and the clear-data entry follows
 * the current save state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Awardments;
using Core;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.Save;

namespace DLCLib.Screens
{
    public class OptionsScreen : DLCMenuScreen
    {
        protected static float VERT_PADDING = 10f;

        protected global::HUD.HUDStackContainer entryContainer;

        protected DLCMenuEntry musicVolumeEntry;
        protected DLCMenuEntry sfxVolumeEntry;
        protected DLCMenuEntry clearDataEntry;
        protected DLCMenuEntry showTimerEntry;
        protected DLCMenuEntry backEntry;

        /// <summary>
        /// Set by any setting change and cleared when saved, so leaving without changes skips the
        /// write.
        /// </summary>
        protected bool settingsChanged;

        public OptionsScreen()
        {
            StealsFocus = false;
            TransitionOnTime = TimeSpan.FromSeconds(1.3f);
            TransitionOffTime = TimeSpan.FromSeconds(0.1f);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The initial label is replaced by UpdateMenuText with the saved values before the
            // first layout.
            musicVolumeEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "<   Music Volume: 100%   >", 5, this);
            musicVolumeEntry.OnRight += MusicVolumeUp;
            musicVolumeEntry.OnLeft += MusicVolumeDown;

            sfxVolumeEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "<   SFX Volume: 100%   >", 6, this);
            sfxVolumeEntry.OnRight += SFXVolumeUp;
            sfxVolumeEntry.OnLeft += SFXVolumeDown;

            // Select, left and right all toggle the same flag, since a yes/no value has only one
            // other state.
            showTimerEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "<   Show Timer: No   >", 10, this);
            showTimerEntry.Selected += showTimerEntry_Selected;
            showTimerEntry.OnRight += showTimerEntry_Selected;
            showTimerEntry.OnLeft += showTimerEntry_Selected;

            clearDataEntry = HUDUtil.CreateDLCMenuEntry(DLCScreenManager.Instance.FontNormal, "Clear Saved Data", 15, this);
            clearDataEntry.Selected += clearSavedDataEntry_Selected;

            backEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Back", 11, this);
            backEntry.Selected += BackMenuEntrySelected;

            entryContainer = new global::HUD.HUDStackContainer(new Vector2(800, 300), true);

            UpdateMenuText();
            SetupEntries();
        }

        protected void SetupEntries()
        {
            // Clearing is offered only when a saved game exists and saving is enabled.
            bool canClearData = DLCSaveManager.Instance.HasSavedGame && DLCSaveManager.Instance.IsSavingEnabled();

            // The entry list is filled before any AddEntry call because GetHorizontalPad divides
            // by its count. It is filled in the same order as the entries are added below.
            dlcMenuEntries.Clear();
            dlcMenuEntries.Add(musicVolumeEntry);
            dlcMenuEntries.Add(sfxVolumeEntry);
            dlcMenuEntries.Add(showTimerEntry);
            if (canClearData)
            {
                dlcMenuEntries.Add(clearDataEntry);
            }
            dlcMenuEntries.Add(backEntry);

            // Clearing both containers first keeps the rebuild on every Update from stacking
            // duplicate elements.
            container.ClearElements();
            entryContainer.ClearElements();

            AddElement(entryContainer, new global::HUD.AlignmentConstraints { AlignmentType = global::HUD.Alignment.BottomRight });

            // The index advances only for entries actually added, so the stagger stays contiguous
            // when the clear-data entry is hidden.
            int index = 0;
            AddEntry(musicVolumeEntry, index++);
            AddEntry(sfxVolumeEntry, index++);
            AddEntry(showTimerEntry, index++);
            if (canClearData)
            {
                AddEntry(clearDataEntry, index++);
            }
            AddEntry(backEntry, index++);

            container.Layout();

            MenuInput selectInput = new MenuInput(
                new List<Buttons> { Buttons.A, Buttons.Start },
                new List<Keys> { Keys.Space, Keys.Enter },
                new List<InputAction> { InputAction.Action, InputAction.Jump },
                "Select",
                EntrySelected);

            MenuInput backInput = new MenuInput(
                new List<Buttons> { Buttons.B, Buttons.Back },
                new List<Keys> { Keys.Escape },
                null,
                "Back",
                BackSelected);

            EnableInput(selectInput, null, backInput);
        }

        protected void UpdateMenuText()
        {
            musicVolumeEntry.Label.ClearString();
            // The 0% format multiplies by 100 and rounds, so a volume of 0.7 shows as 70%.
            musicVolumeEntry.Label.Append(string.Format("<   Music Volume: {0:0%}   >", DLCSaveManager.Instance.UserSettings.MusicVolume));

            sfxVolumeEntry.Label.ClearString();
            sfxVolumeEntry.Label.Append(string.Format("<   SFX Volume: {0:0%}   >", DLCSaveManager.Instance.UserSettings.SfxVolume));

            showTimerEntry.Label.ClearString();
            showTimerEntry.Label.Append(string.Format("<   Show Timer: {0}   >", DLCSaveManager.Instance.DLCUserSettings.ShowTimer ? "Yes" : "No"));
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            entryContainer.AddElement(entry, new global::HUD.AlignmentConstraints
            {
                AlignmentType = global::HUD.Alignment.CenterRight,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true,
                HorizontalPad = GetHorizontalPad(index)
            });
        }

        /// <summary>
        /// Gives each entry a staggered offset so the entries move one after another as
        /// TransitionPosition changes. With 5 entries, index 0 gets offset 0.5 and index 4 gets
        /// 0.1. At TransitionPosition 0.6, entry 0 gives 0.1 squared = 0.01, times -1600 = -16,
        /// while entry 4 gives 0.5 squared = 0.25, which is -400. Results below 0 clamp to no
        /// shift, and 1 or more gives the full -1600.
        /// </summary>
        protected float GetHorizontalPad(int index)
        {
            float offset = 0.5f - (float)index / (float)dlcMenuEntries.Count * 0.5f;
            return MathHelper.Clamp(PowerCurve(TransitionPosition - offset), 0f, 1f) * -1600f;
        }

        /// <summary>
        /// Squares the magnitude but keeps the sign, so negative inputs stay negative and the
        /// caller clamps them to zero.
        /// </summary>
        private float PowerCurve(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 2) * Math.Sign(value);
        }

        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        protected void MusicVolumeUp(object sender, PlayerIndexEventArgs e)
        {
            // Each press moves the volume by 0.1. Min here and Max in the down handler hold it
            // within 0 to 1.
            DLCSaveManager.Instance.UserSettings.MusicVolume = Math.Min(1f, DLCSaveManager.Instance.UserSettings.MusicVolume + 0.1f);
            UpdateChanges();
        }

        protected void MusicVolumeDown(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.UserSettings.MusicVolume = Math.Max(0f, DLCSaveManager.Instance.UserSettings.MusicVolume - 0.1f);
            UpdateChanges();
        }

        protected void SFXVolumeUp(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.UserSettings.SfxVolume = Math.Min(1f, DLCSaveManager.Instance.UserSettings.SfxVolume + 0.1f);
            UpdateChanges();
        }

        protected void SFXVolumeDown(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.UserSettings.SfxVolume = Math.Max(0f, DLCSaveManager.Instance.UserSettings.SfxVolume - 0.1f);
            UpdateChanges();
        }

        private void showTimerEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.DLCUserSettings.ShowTimer = !DLCSaveManager.Instance.DLCUserSettings.ShowTimer;
            UpdateChanges();
        }

        private void clearSavedDataEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Data is cleared only through Accepted. The box's accept and cancel bindings are
            // attached after it is added to the screen manager.
            MessageBoxScreen messageBox = new MessageBoxScreen("Are you sure you want to clear all saved progress, including awardments and DLC?");
            messageBox.Accepted += ClearSaveData;
            GameStateManagement.ScreenManager.Instance.AddScreen(messageBox);

            MenuInput acceptInput = new MenuInput(
                new List<Buttons> { Buttons.A },
                new List<Keys> { Keys.Space, Keys.Enter },
                new List<InputAction> { InputAction.Action, InputAction.Jump },
                "Clear Data",
                messageBox.OnAccept);

            MenuInput cancelInput = new MenuInput(
                new List<Buttons> { Buttons.B },
                new List<Keys> { Keys.Escape },
                null,
                "Cancel",
                messageBox.OnCancel);

            messageBox.EnableInput(acceptInput, null, cancelInput);
        }

        /// <summary>
        /// Resets the save data, DLC packs, awardments and game state, then puts the music,
        /// stopwatch and scene camera back to a fresh main-menu state.
        /// </summary>
        private void ClearSaveData(object sender, PlayerIndexEventArgs e)
        {
            DLCSaveManager.Instance.ClearSaveGameData();
            Singleton<DLCManager>.Instance.ResetAllPacks();
            AwardmentManager.Instance.ResetAllAwardments();
            DLCScreenManager.Instance.StartNewGame();
            StopwatchComponent.Instance.IsValidTime = true;
            Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.MainMenu);
            MainMenuScreen.AllowBack = false;
            StopwatchComponent.Instance.Reset(TimeSpan.Zero);

            MoveSceneCamera();
            // The rebuild makes the clear-data entry reflect the save state after clearing.
            SetupEntries();
        }

        private void MoveSceneCamera()
        {
            Singleton<SceneManager>.Instance.CurrentScene.SetCamera(Singleton<SceneManager>.Instance.CurrentScene.PauseCamera);
        }

        private void UpdateChanges()
        {
            UpdateMenuText();
            // Volume changes reach the audio manager at once, while writing the settings to
            // storage waits for BackSelected.
            DLCAudioManager.Instance.UpdateVolume(DLCSaveManager.Instance.UserSettings);
            StopwatchComponent.Instance.Visible = DLCSaveManager.Instance.DLCUserSettings.ShowTimer;
            settingsChanged = true;
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            // The flag is reset before saving, so later exits save again only after a new change.
            if (settingsChanged)
            {
                settingsChanged = false;
                DLCSaveManager.Instance.SaveSettings();
            }

            ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Rebuilding every frame recomputes each entry's horizontal pad from the current
            // TransitionPosition, which drives the slide animation, and picks up changes to the
            // save state for the clear-data entry.
            SetupEntries();

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
