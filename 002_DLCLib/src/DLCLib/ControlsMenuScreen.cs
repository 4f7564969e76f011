/*
 * Shows a controls settings menu with three entries: an input-mode toggle, an entry that opens the
 * bindings or controls view, and Back. Pressing left or right on the toggle flips the saved
 * ControlsMode between keyboard and gamepad. It then refreshes the labels, rebuilds the entries
 * and marks the settings as changed. Every Update rebuilds the entry list and its container, so
 * each entry's horizontal offset follows the current TransitionPosition and the entries slide by
 * staggered amounts. Leaving through the Back entry or the back input saves the settings and
 * reapplies them to the input manager, but only if something changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Input;
using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.Save;
using DLCLib.Screens;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DLCLib
{
    public class ControlsMenuScreen : DLCMenuScreen
    {
        protected static float VERT_PADDING = 22;
        protected static float MOUSE_SENSITIVITY_MIN = 0.1f;
        protected static float MOUSE_SENSITIVITY_MAX = 5f;
        protected static float MOUSE_SENSITIVITY_DELTA = 0.1f;


        protected HUDStackContainer entryContainer;

        protected DLCMenuEntry controlsTypeEntry;
        protected DLCMenuEntry viewControlsEntry;
        protected DLCMenuEntry backEntry;

        /// <summary>
        /// Set when the input mode is toggled; BackSelected saves and reapplies settings only while
        /// this is true, then clears it.
        /// </summary>
        protected bool settingsChanged;
        protected Alignment alignmentType;

        public ControlsMenuScreen(Alignment alignmentType)
            : base()
        {
            StealsFocus = false;
            this.alignmentType = alignmentType;

            // The 1.3 second on-transition is the span over which GetHorizontalPad slides the
            // entries in, while leaving takes only 0.1 seconds.
            TransitionOnTime = TimeSpan.FromSeconds(1.3f);
            TransitionOffTime = TimeSpan.FromSeconds(0.1f);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Select fires on A, Start, Space, Enter or the Action and Jump input actions and
            // calls EntrySelected; back fires on B, Back or Escape and goes through BackSelected,
            // so it saves changes just as the Back entry does.
            this.EnableInput(new MenuInput(new List<Buttons>() { Buttons.A, Buttons.Start }, new List<Keys>() { Keys.Space, Keys.Enter }, new List<InputAction>() { InputAction.Action, InputAction.Jump }, "Select", EntrySelected),
                    null, new MenuInput(new List<Buttons>() { Buttons.B, Buttons.Back }, new List<Keys>() { Keys.Escape }, null, "Back", BackSelected));

            inputPanel.Visible = false;

            //Create the different menu option entries
            controlsTypeEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "< Input: Keyboard >", 0, this);
            controlsTypeEntry.OnRight += new EventHandler<PlayerIndexEventArgs>(controlsTypeEntry_OnRight);
            controlsTypeEntry.OnLeft += new EventHandler<PlayerIndexEventArgs>(controlsTypeEntry_OnLeft);

            viewControlsEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "View/Change Bindings", 1, this);
            viewControlsEntry.Selected += new EventHandler<PlayerIndexEventArgs>(ViewControlsMenuEntrySelected);

            backEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Back", 11, this);
            backEntry.Selected += new EventHandler<PlayerIndexEventArgs>(BackMenuEntrySelected);

            // Replaces the placeholder label text with the text for the saved ControlsMode before
            // the first layout.
            UpdateMenuText();

            entryContainer = new HUDStackContainer(new Vector2(800, 300), true);
            AddElement(entryContainer,
                new AlignmentConstraints()
                {
                    AlignmentType = alignmentType,
                    VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0 : 10.0f / 100.0f,
                });
            SetupEntries();

            container.Layout();
        }

        protected void SetupEntries()
        {
            // The list is filled before any AddEntry call because GetHorizontalPad divides each
            // index by its Count, which must already be 3.
            dlcMenuEntries.Clear();
            dlcMenuEntries.Add(controlsTypeEntry);
            dlcMenuEntries.Add(viewControlsEntry);
            dlcMenuEntries.Add(backEntry);

            // Clearing first keeps the repeated calls, made on every Update, from stacking
            // duplicate entries in the container.
            entryContainer.ClearElements();

            int index = 0;
            AddEntry(controlsTypeEntry, index++);
            AddEntry(viewControlsEntry, index++);
            AddEntry(backEntry, index++);

            SortEntries();
            container.Layout();
        }

        protected void UpdateMenuText()
        {
            controlsTypeEntry.Label.ClearString();
            viewControlsEntry.Label.ClearString();

            // Both labels are cleared above, so a mode other than keyboard or gamepad leaves them
            // empty.
            switch (DLCSaveManager.Instance.UserSettings.ControlsMode)
            {
                default:
                    break;
                case ControlsModeEnum.USEKEYBOARD:
                    controlsTypeEntry.Label.Append("< Input: Keyboard >");
                    viewControlsEntry.Label.Append("View/Change Bindings");
                    break;
                case ControlsModeEnum.USEGAMEPAD:
                    controlsTypeEntry.Label.Append("< Input: Gamepad >");
                    viewControlsEntry.Label.Append("View Controls");
                    break;
            }
        }

        protected void ViewControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Keyboard mode opens the rebinding screen, gamepad mode opens a view-only screen, and
            // any other mode does nothing.
            switch (DLCSaveManager.Instance.UserSettings.ControlsMode)
            {
                default:
                    break;
                case ControlsModeEnum.USEKEYBOARD:
                    ScreenManager.AddScreen(new KeybindMenuScreen(), e.PlayerIndex);
                    break;
                case ControlsModeEnum.USEGAMEPAD:
                    ScreenManager.AddScreen(new ViewXboxControlsMenuScreen(), e.PlayerIndex);
                    break;
            }
        }

        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        void controlsTypeEntry_OnLeft(object sender, PlayerIndexEventArgs e)
        {
            // With only two modes handled, left and right both flip between keyboard and gamepad;
            // any other mode stays as it is but is still marked as changed by UpdateChanges.
            switch (DLCSaveManager.Instance.UserSettings.ControlsMode)
            {
                case ControlsModeEnum.USEKEYBOARD:
                    DLCSaveManager.Instance.UserSettings.ControlsMode = ControlsModeEnum.USEGAMEPAD;
                    break;
                case ControlsModeEnum.USEGAMEPAD:
                    DLCSaveManager.Instance.UserSettings.ControlsMode = ControlsModeEnum.USEKEYBOARD;
                    break;
            }
            UpdateChanges();
        }

        void controlsTypeEntry_OnRight(object sender, PlayerIndexEventArgs e)
        {
            switch (DLCSaveManager.Instance.UserSettings.ControlsMode)
            {
                case ControlsModeEnum.USEKEYBOARD:
                    DLCSaveManager.Instance.UserSettings.ControlsMode = ControlsModeEnum.USEGAMEPAD;
                    break;
                case ControlsModeEnum.USEGAMEPAD:
                    DLCSaveManager.Instance.UserSettings.ControlsMode = ControlsModeEnum.USEKEYBOARD;
                    break;
            }
            UpdateChanges();
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            // Entries are right-aligned and may leave the safe area, since the horizontal pad
            // pushes them up to 1600 units sideways while the screen transitions.
            entryContainer.AddElement(entry,
                new AlignmentConstraints()
                {
                    AlignmentType = Alignment.CenterRight,
                    VerticalPad = VERT_PADDING,
                    AllowOutsideSafeArea = true,
                    HorizontalPad = GetHorizontalPad(index)
                });
        }

        protected float GetHorizontalPad(int index)
        {
            // With three entries the offsets are 0.5, about 0.333 and about 0.167 for indexes 0, 1
            // and 2. At TransitionPosition 1, index 0 gets (1-0.5)^2 = 0.25, so -400, while index
            // 2 gets about 0.833^2 = 0.694, so about -1111. Once TransitionPosition is at or below
            // an entry's offset, the clamp gives 0 and the entry sits at its aligned place.
            float offset = 0.5f - ((float)index / (float)dlcMenuEntries.Count) * 0.5f;
            return MathHelper.Clamp(PowerCurve(TransitionPosition - offset), 0f, 1f) * -1600f;
        }

        private float PowerCurve(float value)
        {
            // Squares the magnitude but keeps the sign, so 0.5 becomes 0.25 and -0.5 becomes
            // -0.25, which the caller then clamps to 0.
            return (float)Math.Pow(Math.Abs(value), 2) * Math.Sign(value);
        }

        protected void BackEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.BackSelected(e.PlayerIndex);
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            // Settings are written to the save first, then pushed into the input manager together
            // with the DLC settings, so the new mode takes effect on exit.
            if (settingsChanged)
            {
                settingsChanged = false;
                DLCSaveManager.Instance.SaveSettings();
                DLCInputManager.Instance.UpdateFromSettings(DLCSaveManager.Instance.UserSettings, DLCSaveManager.Instance.DLCUserSettings);
            }
            this.ExitScreen();
        }

        private void UpdateChanges()
        {
            // Labels are refreshed before the entries are rebuilt, and the changed flag makes the
            // next BackSelected save.
            UpdateMenuText();
            SetupEntries();
            settingsChanged = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Rebuilding before base.Update recomputes every entry's horizontal pad from the
            // current TransitionPosition, which is what animates the slide.
            SetupEntries();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

    }
}
