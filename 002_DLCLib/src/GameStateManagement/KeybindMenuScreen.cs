/*
 * Builds a menu for rebinding input: one keybind entry per InputAction value, split into a left
 * column of six and a right column for the rest, followed by Reset to Defaults and Back entries.
 * Choosing a binding opens a BindKeyPromptScreen. When that prompt is accepted, the entry texts
 * refresh, settingsChanged is set and the next input pass is skipped. Back writes the bindings
 * into the user settings and saves them only when something changed, then exits. The layout is
 * torn down and rebuilt on every Update so the horizontal pads can follow TransitionPosition and
 * slide the entries in and out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Core.Input;
using DLCLib;
using DLCLib.Save;
using DLCLib.HUD;
using DLCLib.Screens;
using DLCLib.Input;
using HUD;

namespace GameStateManagement 
{
    /// <summary>
    /// Brings up a collection of keys to bind an action to.
    /// </summary>
    public class KeybindMenuScreen : DLCMenuScreen
    {
        protected HUD.HUDStackContainer entryContainer;
        protected HUD.HUDStackContainer bindingsContainer;
        protected HUD.HUDStackContainer bindingsContainerLeft;
        protected HUD.HUDStackContainer bindingsContainerRight;

        protected List<DLCMenuEntry> bindingEntries;
        protected DLCMenuEntry resetDefaultsEntry;
        protected DLCMenuEntry backEntry;
        /// <summary>
        /// Set by a reset or an accepted binding and cleared by BackSelected, which uses it to
        /// decide whether to save.
        /// </summary>
        protected bool settingsChanged;

        protected static float VERT_PADDING = 22;
        protected static float VERT_PADDING_SMALL = 10;

        protected Core.Input.AbstractWindowsHook windowHook;
        /// <summary>
        /// Set when a binding prompt is accepted; HandleInput consumes it to ignore one pass of
        /// input.
        /// </summary>
        protected bool justReceivedBinding;

        public KeybindMenuScreen() {
            StealsFocus = false;
            // The long on-transition gives GetHorizontalPad time to slide the entries in.
            TransitionOnTime = TimeSpan.FromSeconds(1.3f);
            TransitionOffTime = TimeSpan.FromSeconds(0.1f);
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent() {
            base.LoadContent();

            List<Buttons> moveConfirmButtons = new List<Buttons>() {
                Buttons.A,
                Buttons.Start
            };

            List<Keys> moveConfirmKeys = new List<Keys>() {
                Keys.Space,
                Keys.Enter
            };

            MenuInput standardInput = new MenuInput(moveConfirmButtons, moveConfirmKeys,
                new List<InputAction>() { InputAction.Action, InputAction.Jump }, "Select", EntrySelected);

            List<Buttons> moveBackButtons = new List<Buttons>() {
                Buttons.B,
                Buttons.Back
            };

            List<Keys> moveBackKeys = new List<Keys>() {
                Keys.Escape
            };

            EnableInput(standardInput, null, new MenuInput(moveBackButtons, moveBackKeys, null, "Back", BackSelected));

            inputPanel.Visible = false;

            resetDefaultsEntry = DLCLib.HUD.HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Reset to Defaults", 998, this);
            resetDefaultsEntry.Selected += new EventHandler<PlayerIndexEventArgs>(ResetDefaultsMenuEntrySelected);

            backEntry = DLCLib.HUD.HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Back", 999, this);
            backEntry.Selected += new EventHandler<PlayerIndexEventArgs>(BackMenuEntrySelected);

            // Reset and Back are added to dlcMenuEntries before the bindings, and all of them
            // count toward the divisor in GetHorizontalPad.
            dlcMenuEntries.Add(resetDefaultsEntry);
            dlcMenuEntries.Add(backEntry);

            // Keybindings
            CreateBindingsEntries();

            bindingsContainer = new HUDStackContainer(new Vector2(800, 400), false);
            // The left column takes bindingEntries[0] to [5], so InputAction needs at least six
            // values or the first loop indexes past the list; any further entries go to the right
            // column.
            int rows = 6;
            bindingsContainerLeft = new HUDStackContainer(new Vector2(400, 400), true);
            for (int i = 0; i < rows; i++)
            {
                bindingsContainerLeft.AddElement(bindingEntries[i], new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = VERT_PADDING_SMALL });
            }
            bindingsContainerRight = new HUDStackContainer(new Vector2(400, 400), true);
            for (int i = rows; i < bindingEntries.Count; i++)
            {
                bindingsContainerRight.AddElement(bindingEntries[i], new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = VERT_PADDING_SMALL });
            }
            bindingsContainer.AddElement(bindingsContainerLeft, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            bindingsContainer.AddElement(bindingsContainerRight, new AlignmentConstraints() { AlignmentType = Alignment.Center });

            entryContainer = new HUDStackContainer(new Vector2(800, 100), true);

            SetupEntries();
        }

        protected void CreateBindingsEntries()
        {

            bindingEntries = new List<DLCMenuEntry>();

            int i = 0;
            // Iterates the enum in value order, so entry order and column placement follow the
            // order of InputAction's values; the running counter i is handed to each entry.
            foreach (var action in Enum.GetValues(typeof(InputAction)))
            {
                KeybindMenuEntry entry = DLCLib.HUD.HUDUtil.CreateKeybindEntry(ScreenManager.FontNormal, i++, (InputAction)action, this);
                entry.Selected += new EventHandler<PlayerIndexEventArgs>(KeybindEntrySelected);

                bindingEntries.Add(entry);
                dlcMenuEntries.Add(entry);
            }
        }

        protected void UpdateMenuText()
        {
            foreach (KeybindMenuEntry entry in bindingEntries)
            {
                entry.UpdateText();
            }
        }

        /// <summary>
        /// Every binding change goes through here so the text refresh and the save flag stay
        /// together.
        /// </summary>
        private void UpdateChanges()
        {
            UpdateMenuText();
            settingsChanged = true;
        }

        protected void SetupEntries()
        {
            // Both containers are cleared first because this runs on every Update and re-adds the
            // same elements each time.
            container.ClearElements();
            entryContainer.ClearElements();

            // Index 0 gives the bindings block the largest step, 0.5, so it is the last to start
            // moving as TransitionPosition grows.
            AddElement(bindingsContainer, new AlignmentConstraints()
            {
                AlignmentType = Alignment.BottomCenter,
                AllowOutsideSafeArea = true,
                HorizontalPad = GetHorizontalPad(0)
            });
            AddElement(entryContainer, new AlignmentConstraints() { AlignmentType = Alignment.BottomCenter, VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0f : 0.1f  });

            // should always sort last after the other elements are added
            int i = 1;
            AddEntry(resetDefaultsEntry, i++);
            AddEntry(backEntry, i++);
            
            SortEntries();

            container.Layout();

            UpdateMenuText();
        }

        /// <summary>
        /// Event handler for when the Reset to Defaults menu entry is selected.
        /// </summary>
        protected void ResetDefaultsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Resets the bindings held by DLCInputManager; nothing is saved until Back is chosen.
            DLCInputManager.Instance.ResetBindings();
            UpdateChanges();
        }

        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        

        protected void KeybindEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The cast holds for every handler attached in CreateBindingsEntries, since each
            // sender there is a KeybindMenuEntry.
            KeybindMenuEntry ent = (KeybindMenuEntry)sender;
            InputAction action = ent.Action;

            BindKeyPromptScreen msg = new BindKeyPromptScreen(action);
            // Only acceptance is handled; if the prompt closes without Accepted firing,
            // settingsChanged stays as it was.
            msg.Accepted += new EventHandler<PlayerIndexEventArgs>(prompt_Accepted);
            ScreenManager.AddScreen(msg);
        }

        void prompt_Accepted(object sender, PlayerIndexEventArgs e)
        {
            justReceivedBinding = true;
            UpdateChanges();
        }

        public override void HandleInput(Core.Input.InputState input)
        {
            // Drops exactly one HandleInput call after a prompt was accepted, so the input pass
            // right after acceptance does nothing on this menu.
            if (justReceivedBinding)
            {
                justReceivedBinding = false;
                return;
            }

            base.HandleInput(input);
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            entryContainer.AddElement(entry, new AlignmentConstraints()
            {
                AlignmentType = Alignment.CenterRight,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true,
                HorizontalPad = GetHorizontalPad(index)
            });
        }

        protected float GetHorizontalPad(int index)
        {
            // Example: with 10 entries, index 2 gives step 0.5 - 0.2 * 0.5 = 0.4; at
            // TransitionPosition 0.6 the curve gives 0.2 squared = 0.04, so the pad is -64. At or
            // below the step the clamp returns 0 and the entry sits in place.
            float step = 0.5f - ((float)index / (float)dlcMenuEntries.Count) * 0.5f;
            return MathHelper.Clamp(PowerCurve(this.TransitionPosition - step), 0, 1) * -1600;
        }

        private float PowerCurve(float value)
        {
            // Signed square that keeps the input's sign, so values below zero still clamp to 0 in
            // GetHorizontalPad, e.g. -0.3 gives -0.09 and 0.3 gives 0.09.
            return (float)Math.Pow(Math.Abs(value), 2) * Math.Sign(value);
        }

        protected void BackSelected(PlayerIndex playerIndex)
        {
            // The flag is cleared before saving, so a later Back without new changes skips the
            // save.
            if (settingsChanged)
            {
                settingsChanged = false; 
                // Copies the live bindings into the DLC settings before SaveSettings, then
                // reapplies both settings objects to the input manager.
                DLCSaveManager.Instance.DLCUserSettings.Bindings = DLCInputManager.Instance.Bindings;
                DLCSaveManager.Instance.SaveSettings();

                // Need to redo the options
                DLCInputManager.Instance.UpdateFromSettings(DLCSaveManager.Instance.UserSettings, DLCSaveManager.Instance.DLCUserSettings);
            }
            
            ExitScreen();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            double elapsed = gameTime.ElapsedGameTime.TotalSeconds;

            // Rebuilds and lays out again every frame because the pads from GetHorizontalPad
            // change with TransitionPosition.
            SetupEntries();

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
