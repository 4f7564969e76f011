/*
 * A graphics options menu that lets the player toggle fullscreen and step through the supported
 * resolutions, then save and apply the choice. LoadContent reads the resolution list and the saved
 * fullscreen flag, builds the four entries and hooks their left, right and select events. The left
 * and right handlers only change pending values and go through UpdateChanges, which refreshes the
 * labels, rebuilds the entries and marks the settings dirty. Apply writes to the saved settings
 * and the render manager only when that dirty flag is set. Update rebuilds the menu every frame,
 * so each entry's horizontal pad follows TransitionPosition.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Render;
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
    /// <summary>
    /// The pending choice lives in currentUseFullScreen and currentResolutionIndex, and none of it
    /// takes effect until Apply is selected.
    /// </summary>
    public class GraphicsMenuScreen : DLCMenuScreen
    {
        protected HUDStackContainer entryContainer;
        protected DLCMenuEntry fullscreenEntry;
        protected DLCMenuEntry resolutionsEntry;
        protected DLCMenuEntry applyEntry;
        protected DLCMenuEntry backEntry;

        /// <summary>
        /// Set by every change through UpdateChanges and cleared by Apply, so Apply does nothing
        /// until something has changed.
        /// </summary>
        protected bool settingsChanged = false;

        protected Alignment alignmentType;
        /// <summary>
        /// Vertical pad given to each entry when it is added to the stack container.
        /// </summary>
        protected static float VERT_PADDING = 22;

        protected List<Point> resolutions;
        protected Point currentResolution;
        /// <summary>
        /// Indexes into resolutions. When the current resolution is missing from the list it keeps
        /// its default of 0, so the first step moves from entry 0.
        /// </summary>
        protected int currentResolutionIndex;

        protected bool currentUseFullScreen;

        public GraphicsMenuScreen(Alignment alignmentType)
        {
            // With StealsFocus false, opening this menu does not take focus away from the screens
            // beneath it.
            StealsFocus = false;

            this.alignmentType = alignmentType;
            // TransitionPosition, which GetHorizontalPad reads, moves over these times: 1.3 s when
            // the menu opens and 0.1 s when it closes.
            TransitionOnTime = TimeSpan.FromSeconds(1.3f);
            TransitionOffTime = TimeSpan.FromSeconds(0.1f);
        }


        public override void LoadContent()
        {
            base.LoadContent();

            resolutions = Singleton<RenderManager>.Instance.GetSupportedResolutionsList();
            currentResolution = Singleton<RenderManager>.Instance.GetCurrentResolution();

            // The list is only searched for a match. If there is none, the displayed resolution
            // stays the real one until the first change snaps it to a list entry.
            if (resolutions.IndexOf(currentResolution) >= 0)
            {
                currentResolutionIndex = resolutions.IndexOf(currentResolution);
            }

            currentUseFullScreen = DLCSaveManager.Instance.UserSettings.FullScreen;

            // The three slots are select, an unused middle slot, and back. Gamepad, keyboard and
            // mapped actions all route to the same handlers.
            EnableInput(
                new MenuInput(new List<Buttons> { Buttons.A, Buttons.Start }, new List<Keys> { Keys.Space, Keys.Enter }, new List<DLCLib.Input.InputAction> { DLCLib.Input.InputAction.Action, DLCLib.Input.InputAction.Jump }, "Select", EntrySelected),
                null,
                new MenuInput(new List<Buttons> { Buttons.B, Buttons.Back }, new List<Keys> { Keys.Escape }, null, "Back", BackSelected)
            );

            inputPanel.Visible = false;

            // entries
            fullscreenEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "< Fullscreen: Yes >", (int)MenuEntryID.FullScreen, this);
            // Fullscreen has only two states, so left and right both flip it.
            fullscreenEntry.OnRight += FullscreenToggle;
            fullscreenEntry.OnLeft += FullscreenToggle;

            resolutionsEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "< Resolution: 1280 x 720 >", (int)MenuEntryID.Resolution, this);
            resolutionsEntry.OnRight += ResolutionNext;
            resolutionsEntry.OnLeft += ResolutionPrevious;

            applyEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Apply Changes", (int)MenuEntryID.ApplyChanges, this);
            applyEntry.Selected += ApplyMenuEntrySelected;

            backEntry = HUDUtil.CreateDLCMenuEntry(ScreenManager.FontNormal, "Back", (int)MenuEntryID.Back, this);
            backEntry.Selected += BackMenuEntrySelected;

            UpdateMenuText();

            entryContainer = new HUDStackContainer(new Vector2(800, 300), true);

            // add entry actions
            AddElement(entryContainer, new AlignmentConstraints { AlignmentType = alignmentType, VerticalMargin = GameStateManagement.ScreenManager.USE_XBOX_SAFE_AREA ? 0 : 0.1f });

            RebuildMenu();

            container.Layout();
        }

        protected void RebuildMenu()
        {
            Core.Input.ControlsModeEnum mode = DLCSaveManager.Instance.UserSettings.ControlsMode;
            bool isHD = Singleton<RenderManager>.Instance.IsHiDef;

            // dlcMenuEntries has to be refilled before AddEntry runs, because GetHorizontalPad
            // divides by its Count. The fixed order also sets each entry's index.
            dlcMenuEntries.Clear();
            dlcMenuEntries.Add(fullscreenEntry);
            dlcMenuEntries.Add(resolutionsEntry);
            dlcMenuEntries.Add(applyEntry);
            dlcMenuEntries.Add(backEntry);

            //remove any others
            entryContainer.ClearElements();
            int index = 0;
            AddEntry(fullscreenEntry, index++);
            AddEntry(resolutionsEntry, index++);
            AddEntry(applyEntry, index++);
            AddEntry(backEntry, index);

            SortEntries();
            container.Layout();
        }

        protected void UpdateMenuText()
        {
            fullscreenEntry.Label.ClearString();
            fullscreenEntry.Label.Append("< Fullscreen: " + (currentUseFullScreen ? "Yes" : "No") + " >");

            resolutionsEntry.Label.ClearString();
            resolutionsEntry.Label.Append("< Resolution: " + currentResolution.X + " x " + currentResolution.Y + " >");
        }

        /// <summary>
        /// Shared by the left and right events of the fullscreen entry.
        /// </summary>
        protected void FullscreenToggle(object sender, PlayerIndexEventArgs e)
        {
            currentUseFullScreen = !currentUseFullScreen;
            UpdateChanges();
        }

        protected void ResolutionNext(object sender, PlayerIndexEventArgs e)
        {
            currentResolutionIndex++;
            // Wraps forward. With 5 resolutions, index 4 becomes 5 and then 5 % 5 = 0.
            currentResolutionIndex %= resolutions.Count;
            UpdateChanges();
        }

        protected void ResolutionPrevious(object sender, PlayerIndexEventArgs e)
        {
            currentResolutionIndex--;
            // Wraps backward from the first entry to the last.
            if (currentResolutionIndex < 0)
            {
                currentResolutionIndex = resolutions.Count - 1;
            }
            UpdateChanges();
        }

        protected void ApplyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The flag is cleared before saving, so selecting Apply again without further changes
            // does nothing.
            if (settingsChanged)
            {
                settingsChanged = false;

                DLCSaveManager.Instance.UserSettings.Resolution = currentResolution;
                DLCSaveManager.Instance.UserSettings.FullScreen = currentUseFullScreen;
                DLCSaveManager.Instance.SaveSettings();

                // The render manager gets the same settings object that was just saved, so what is
                // stored on disk and what is applied match.
                Singleton<RenderManager>.Instance.ApplyNewSettings(DLCSaveManager.Instance.UserSettings);
            }
        }

        protected void BackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        protected void AddEntry(DLCMenuEntry entry, int index)
        {
            entryContainer.AddElement(entry, new AlignmentConstraints
            {
                AlignmentType = Alignment.CenterRight,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true,
                HorizontalPad = GetHorizontalPad(index)
            });
        }

        protected float GetHorizontalPad(int index)
        {
            // With four entries, offset is 0.5, 0.375, 0.25 and 0.125 for indices 0 to 3. At
            // TransitionPosition 1, index 0 gets 0.25 × -1600 = -400 and index 3 gets about 0.766
            // × -1600 ≈ -1225. At TransitionPosition 0 every pad clamps to 0.
            float offset = 0.5f - index / (float)dlcMenuEntries.Count * 0.5f;

            // PowerCurve eases the value and keeps its sign. Negative results clamp to 0, which is
            // why an entry stays unshifted until TransitionPosition passes its offset.
            return (MathHelper.Clamp(PowerCurve(TransitionPosition - offset), 0, 1) * -1600);
        }

        private float PowerCurve(float value)
        {
            // Squares the magnitude and keeps the sign: 0.5 gives 0.25 and -0.5 gives -0.25.
            return (float)Math.Pow(Math.Abs(value), 2) * Math.Sign(value);
        }
        protected void BackEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            BackSelected(e.PlayerIndex);
        }

        /// <summary>
        /// The player index is ignored. Back always just closes the screen.
        /// </summary>
        protected void BackSelected(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        private void UpdateChanges()
        {
            // The resolution is re-read from the list even when only fullscreen changed, so
            // toggling fullscreen also snaps an unlisted current resolution to resolutions[0].
            currentResolution = resolutions[currentResolutionIndex];

            UpdateMenuText();
            RebuildMenu();
            settingsChanged = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            double seconds = gameTime.ElapsedGameTime.TotalSeconds;

            // Rebuilding before base.Update recomputes every entry's pad from the current
            // TransitionPosition, which animates the entries during transitions.
            RebuildMenu();

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

    }
}
