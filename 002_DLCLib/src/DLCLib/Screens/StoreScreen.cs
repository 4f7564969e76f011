/*
 * Runs the DLC store menu. LoadContent builds a HUD tree with a header (title, a close hint for
 * keyboard players, two tabs) and a body (a scrolling pack list beside a detail panel).
 * SetupEntries then fills the list from DLCManager's packs according to Mode, and ChangeMode flips
 * Mode and rebuilds the list. Choosing an entry buys the pack or, once owned, toggles it.
 * OnSelectionChanged updates the detail panel and sets targetHeight, which Update eases the list
 * toward while Draw renders the list inside a scissor clip. The methods share
 * currentSelectionIndex, previousSelectionIndex, targetHeight and dlcMenuEntries.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Render;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.HUD;
using DLCLib.Input;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

namespace DLCLib.Screens
{
    public class StoreScreen : DLCMenuScreen
    {
        public enum StoreModeEnum
        {
            AvailableDLC,
            PurchasedDLC
        }

        /// <summary>
        /// Serves twice: as the vertical gap between list entries in AddEntry, and as part of the
        /// per-row scroll step in RefreshTargetPosition. Changing it alters spacing and scroll
        /// distance together.
        /// </summary>
        protected static float VERT_PADDING = 10f;

        protected SpriteFont font;

        protected SpriteFont titleFont;

        protected HUDStackContainer storeContainer;

        protected HUDContainer headerContainer;

        protected HUDContainer titleContainer;

        protected HUDText titleText;

        protected HUDStackContainer closeContainer;

        protected HUDText closeText;

        protected HUDKeyText closeKeyText;

        protected HUDStackContainer tabContainer;

        protected HUDText availableTabText;

        protected HUDText purchasedTabText;

        protected HUDIcon leftTriggerIcon;

        protected HUDIcon rightTriggerIcon;

        protected HUDKeyText leftSwitchTabKeyText;

        protected HUDKeyText rightSwitchTabKeyText;

        protected HUDContainer bodyContainer;

        protected HUDStackContainer scrollContainer;

        protected DLCDetailPanel detailPanel;

        protected HUDText noDLCAvailableText;

        /// <summary>
        /// Starts as AvailableDLC, the enum's zero value, so the first build lists purchasable
        /// packs.
        /// </summary>
        protected StoreModeEnum Mode;

        /// <summary>
        /// In AvailableDLC mode only packs whose IsBossDLC equals this flag are listed.
        /// PurchasedDLC mode ignores it. It is also passed to the detail panel.
        /// </summary>
        protected bool showBossDLCOnly;

        /// <summary>
        /// Selection index seen by the last OnSelectionChanged call, compared with the new one to
        /// choose between snapping and animating the scroll.
        /// </summary>
        protected int previousSelectionIndex;

        /// <summary>
        /// Rasterizer state with scissor testing enabled, created once in LoadContent and used by
        /// every Draw.
        /// </summary>
        protected RasterizerState scissorState;

        /// <summary>
        /// Y position that Update moves scrollContainer toward and SnapToTargetPosition jumps to.
        /// </summary>
        protected float targetHeight;

        public StoreScreen(bool showBossDLCOnly)
        {
            TransitionOffTime = TimeSpan.FromSeconds(0.15f);
            this.showBossDLCOnly = showBossDLCOnly;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            scissorState = new RasterizerState();
            scissorState.ScissorTestEnable = true;
            bool isUsingGamepad = DLCInputManager.Instance.IsUsingGamepad;
            SpriteSheet spriteSheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.DLCSpriteSheet;
            SpriteSheet hudSpriteSheet = Singleton<SceneManager>.Instance.CurrentScene.HUDManager.SpriteSheet;
            font = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(System.IO.Path.Combine("font", "storeFont"));
            titleFont = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(System.IO.Path.Combine("font", "storeTitleFont"));
            // The height of "W" serves as the line height for the single-line text elements below.
            Vector2 fontSize = font.MeasureString("W");
            Vector2 titleFontSize = titleFont.MeasureString("W");
            // The 1100x625 panel holds everything. The 100-pixel header leaves the body 525 pixels
            // tall.
            storeContainer = new HUDStackContainer(new Vector2(1100f, 625f), true);
            storeContainer.BackgroundColor = ColorUtil.StoreBackground;
            storeContainer.HasBorder = true;
            storeContainer.BorderThickness = 5f;
            storeContainer.BorderColor = ColorUtil.StoreBorder;
            headerContainer = new HUDContainer(new Vector2(storeContainer.Size.X, 100f));
            titleContainer = new HUDContainer(new Vector2(headerContainer.Size.X, 50f));
            titleText = new HUDText(titleFont, 6);
            titleText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            titleText.Tint = ColorUtil.DLCPackDescriptionText;
            titleText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            titleText.HasTextDropShadow = true;
            titleText.HasBorder = true;
            titleText.BorderColor = ColorUtil.StoreBorder;
            titleText.BorderThickness = 3f;
            titleText.BackgroundColor = ColorUtil.StoreTitleBackground;
            titleText.Append("STORE");

            // The close button with its Escape hint is built only for keyboard players. With a
            // gamepad, closeKeyText, closeText and closeContainer stay null, so code that touches
            // them must check for that.
            if (!isUsingGamepad)
            {
                closeKeyText = new HUDKeyText(font, InputAction.Action);
                closeKeyText.SetKey(Keys.Escape);
                closeText = new HUDText(font, new Vector2(10f, fontSize.Y));
                closeText.Tint = ColorUtil.DLCPackDescriptionText;
                closeText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
                closeText.HasTextDropShadow = true;
                closeText.Append("Close");
                closeText.SetSize(closeText.MeasureString());
                // Width is both children plus their pads (20 before the key, 5 before the text)
                // and a trailing 20. For example, a 30-pixel key and a 50-pixel label give 125.
                closeContainer = new HUDStackContainer(new Vector2(closeKeyText.Size.X + closeText.Size.X + 20f + 5f + 20f, 40f), false);
                closeContainer.BackgroundColor = ColorUtil.StoreTabUnselected;
                closeContainer.BorderColor = ColorUtil.PurchaseButtonBorder;
                closeContainer.BorderThickness = 3f;
                closeContainer.HasBorder = true;
                closeContainer.AddElement(closeKeyText, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    HorizontalPad = 20f
                });
                closeContainer.AddElement(closeText, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    HorizontalPad = 5f
                });
                closeContainer.SetSize(new Vector2(closeKeyText.Size.X + closeText.Size.X + 20f + 5f + 20f, 40f));
                // The negative vertical pad and AllowOutsideSafeArea let the button sit past the
                // title's bottom-right edge.
                titleContainer.AddElement(closeContainer, new AlignmentConstraints
                {
                    AllowOutsideSafeArea = true,
                    AlignmentType = Alignment.BottomRight,
                    VerticalPad = -20f,
                    HorizontalMargin = 0.015f
                });
            }

            titleContainer.AddElement(titleText, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center
            });
            tabContainer = new HUDStackContainer(new Vector2(728f, 64f), false);
            float tabTextWidth = 250f;
            availableTabText = new HUDText(font, new Vector2(tabTextWidth, fontSize.Y));
            availableTabText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            availableTabText.Tint = ColorUtil.DLCPackDescriptionText;
            availableTabText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            availableTabText.HasTextDropShadow = true;
            availableTabText.BackgroundColor = ColorUtil.StoreTabUnselected;
            availableTabText.BorderColor = ColorUtil.StoreBorder;
            availableTabText.BorderThickness = 3f;
            availableTabText.HasBorder = true;
            availableTabText.Append("Available DLC");
            purchasedTabText = new HUDText(font, new Vector2(tabTextWidth, fontSize.Y));
            purchasedTabText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            purchasedTabText.Tint = ColorUtil.DLCPackDescriptionText;
            purchasedTabText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            purchasedTabText.HasTextDropShadow = true;
            purchasedTabText.BackgroundColor = ColorUtil.StoreTabUnselected;
            purchasedTabText.BorderColor = ColorUtil.StoreBorder;
            purchasedTabText.BorderThickness = 3f;
            purchasedTabText.HasBorder = true;
            purchasedTabText.Append("Purchased DLC");
            // Both trigger icons are cut from the HUD sprite sheet, not the DLC sheet.
            leftTriggerIcon = new HUDIcon(new Vector2(64f));
            leftTriggerIcon.Texture = hudSpriteSheet.Texture;
            leftTriggerIcon.SourceRectangle = hudSpriteSheet.SourceRectangle("button_lt");
            rightTriggerIcon = new HUDIcon(new Vector2(64f));
            rightTriggerIcon.Texture = hudSpriteSheet.Texture;
            rightTriggerIcon.SourceRectangle = hudSpriteSheet.SourceRectangle("button_rt");
            leftSwitchTabKeyText = new HUDKeyText(font, InputAction.MoveLeft);
            leftSwitchTabKeyText.SetKey(Keys.Tab);
            rightSwitchTabKeyText = new HUDKeyText(font, InputAction.MoveLeft);
            rightSwitchTabKeyText.SetKey(Keys.Tab);

            // A gamepad shows the LT icon before the tabs and the RT icon after them. A keyboard
            // shows one Tab hint before the tabs.
            if (isUsingGamepad)
            {
                tabContainer.AddElement(leftTriggerIcon, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center
                });
            } else {
                tabContainer.AddElement(leftSwitchTabKeyText, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    VerticalPad = 10f,
                });
            }

            tabContainer.AddElement(availableTabText, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                HorizontalPad = 20f, 
                VerticalPad = 10f
            });
            tabContainer.AddElement(purchasedTabText, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                HorizontalPad = 60f, 
                VerticalPad = 10f
            });

            if (isUsingGamepad)
            {
                tabContainer.AddElement(rightTriggerIcon, new AlignmentConstraints
                {
                    AlignmentType = Alignment.Center,
                    HorizontalPad = 20f
                });
            }

            headerContainer.AddElement(titleContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.TopCenter
            });
            headerContainer.AddElement(tabContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.BottomCenter
            });
            // The body takes the store's height minus the header (1100x525). The list gets 46% of
            // the width (506) and the detail panel 53% (583), 10 pixels shorter, leaving about 11
            // pixels between them.
            bodyContainer = new HUDContainer(new Vector2(storeContainer.Size.X, storeContainer.Size.Y - headerContainer.Size.Y));
            scrollContainer = new HUDStackContainer(new Vector2(bodyContainer.Size.X * 0.46f, bodyContainer.Size.Y), true);
            detailPanel = new DLCDetailPanel(new Vector2(bodyContainer.Size.X * 0.53f, bodyContainer.Size.Y - 10f), font, spriteSheet, showBossDLCOnly);
            bodyContainer.AddElement(scrollContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.CenterLeft
            });
            bodyContainer.AddElement(detailPanel, new AlignmentConstraints
            {
                AlignmentType = Alignment.CenterRight, HorizontalPad = -5f
            });
            // This message is added to the root container, centred over the whole screen and
            // hidden until SetupEntries finds no entries.
            noDLCAvailableText = new HUDText(font, new Vector2(tabTextWidth, fontSize.Y));
            noDLCAvailableText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            noDLCAvailableText.Tint = ColorUtil.DLCPackDescriptionText;
            noDLCAvailableText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            noDLCAvailableText.HasTextDropShadow = true;
            noDLCAvailableText.BackgroundColor = ColorUtil.StoreTabUnselected;
            noDLCAvailableText.BorderColor = ColorUtil.StoreBorder;
            noDLCAvailableText.BorderThickness = 3f;
            noDLCAvailableText.HasBorder = true;
            noDLCAvailableText.Append("No DLC Available");
            noDLCAvailableText.Visible = false;
            storeContainer.AddElement(headerContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center
            });
            storeContainer.AddElement(bodyContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center
            });
            container.AddElement(storeContainer, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                AllowOutsideSafeArea = true
            });
            container.AddElement(noDLCAvailableText, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                AllowOutsideSafeArea = true
            });
            // Entries must exist before the selection resets to 0, because OnSelectionChanged
            // reads dlcMenuEntries to fill the detail panel and sets the first scroll target.
            SetupEntries();
            currentSelectionIndex = 0;
            OnSelectionChanged(false, false);
            // Three inputs are registered. Select uses A/Start, Space/Enter or Action/Jump. Change
            // Mode uses either trigger, Tab, or MoveLeft/MoveRight. Back uses B/Back or Escape.
            EnableInput(new MenuInput(new List<Buttons>
            {
                Buttons.A,
                Buttons.Start
            }, new List<Keys>
            {
                Keys.Space,
                Keys.Enter
            }, new List<InputAction>
            {
                InputAction.Action,
                InputAction.Jump
            }, "Select", EntrySelected), new MenuInput(new List<Buttons>
            {
                Buttons.LeftTrigger,
                Buttons.RightTrigger
            }, new List<Keys>
            {
                Keys.Tab
            }, new List<InputAction>
            {
                InputAction.MoveLeft,
                InputAction.MoveRight
            }, "Change Mode", ChangeMode), new MenuInput(new List<Buttons>
            {
                Buttons.B,
                Buttons.Back
            }, new List<Keys>
            {
                Keys.Escape
            }, null, "Back", BackSelected));
        }

        /// <summary>
        /// Any Change Mode input flips between the two tabs, so LT and RT do the same thing. The
        /// list is rebuilt and the selection returns to the top without the base selection sound,
        /// and the tab sound plays instead.
        /// </summary>
        protected void ChangeMode(PlayerIndex playerIndex)
        {
            switch (Mode)
            {
                case StoreModeEnum.AvailableDLC:
                    Mode = StoreModeEnum.PurchasedDLC;
                    break;
                case StoreModeEnum.PurchasedDLC:
                    Mode = StoreModeEnum.AvailableDLC;
                    break;
            }
            SetupEntries();
            currentSelectionIndex = 0;
            OnSelectionChanged(false, false);
            DLCAudioManager.Instance.PlaySound("menu_tab");
        }

        /// <summary>
        /// Rebuilds the list for the current Mode. In AvailableDLC mode a pack is kept only if its
        /// State is Visible and its IsBossDLC matches showBossDLCOnly, and the Purchased test
        /// passes by default. In PurchasedDLC mode the first two tests pass and only State ==
        /// Purchased counts. Entries are numbered 0, 1, 2… in the order the dictionary yields its
        /// values.
        /// </summary>
        protected void SetupEntries()
        {
            SpriteSheet spriteSheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.DLCSpriteSheet;
            // Both the visible list and dlcMenuEntries are cleared first, so repeated calls do not
            // stack duplicate entries or keep stale ones.
            scrollContainer.ClearElements();
            dlcMenuEntries.Clear();
            int num = 0;
            Dictionary<string, DLCPack> packs = Singleton<DLCManager>.Instance.Packs;
            foreach (DLCPack dLCPack in packs.Values)
            {
                if (Mode != StoreModeEnum.AvailableDLC || dLCPack.State == DLCPackStateEnum.Visible)
                {
                    if (Mode != StoreModeEnum.AvailableDLC || dLCPack.Data.IsBossDLC == showBossDLCOnly)
                    {
                        if (Mode != StoreModeEnum.PurchasedDLC || dLCPack.State == DLCPackStateEnum.Purchased)
                        {
                            DLCPackMenuEntry dLCPackMenuEntry = new DLCPackMenuEntry(font, spriteSheet, dLCPack, num);
                            dLCPackMenuEntry.ParentScreen = this;
                            // Unpurchased packs get the purchase handler and purchased ones the
                            // toggle handler. In AvailableDLC mode every listed pack is Visible,
                            // so all of them buy.
                            if (dLCPack.State != DLCPackStateEnum.Purchased)
                            {
                                dLCPackMenuEntry.Selected += PurchaseSelectedPack;
                            }
                            else
                            {
                                dLCPackMenuEntry.Selected += ToggleSelectedPack;
                            }
                            dlcMenuEntries.Add(dLCPackMenuEntry);
                            AddEntry(dLCPackMenuEntry);
                            num++;
                        }
                    }
                }
            }
            // Highlights the tab for the current Mode and dims the other.
            switch (Mode)
            {
                case StoreModeEnum.AvailableDLC:
                    availableTabText.BackgroundColor = ColorUtil.StoreTabSelected;
                    availableTabText.Tint = ColorUtil.DLCPackNameSelectedText;
                    availableTabText.TextDropShadowColor = ColorUtil.DLCPackNameSelectedTextShadow;
                    purchasedTabText.BackgroundColor = ColorUtil.StoreTabUnselected;
                    purchasedTabText.Tint = ColorUtil.DLCPackNameUnselectedText;
                    purchasedTabText.TextDropShadowColor = ColorUtil.DLCPackNameUnselectedTextShadow;
                    break;
                case StoreModeEnum.PurchasedDLC:
                    availableTabText.BackgroundColor = ColorUtil.StoreTabUnselected;
                    availableTabText.Tint = ColorUtil.DLCPackNameUnselectedText;
                    availableTabText.TextDropShadowColor = ColorUtil.DLCPackNameUnselectedTextShadow;
                    purchasedTabText.BackgroundColor = ColorUtil.StoreTabSelected;
                    purchasedTabText.Tint = ColorUtil.DLCPackNameSelectedText;
                    purchasedTabText.TextDropShadowColor = ColorUtil.DLCPackNameSelectedTextShadow;
                    break;
            }
            // An empty list shows a mode-specific message instead. Its width is the measured text
            // plus 10 pixels, for example 190 for a 180-pixel string.
            if (dlcMenuEntries.Count == 0)
            {
                noDLCAvailableText.Visible = true;
                noDLCAvailableText.ClearString();
                switch (Mode)
                {
                    case StoreModeEnum.AvailableDLC:
                        noDLCAvailableText.Append("No DLC Available");
                        break;
                    case StoreModeEnum.PurchasedDLC:
                        noDLCAvailableText.Append("No DLC Purchased");
                        break;
                }
                noDLCAvailableText.SetSize(noDLCAvailableText.MeasureString() + new Vector2(10f, 0f));
            }
            else
            {
                noDLCAvailableText.Visible = false;
            }
            // Layout runs after the rebuild so the new entries and the message get positions.
            container.Layout();
        }

        /// <summary>
        /// The base call runs first and updates the shared selection. An index outside
        /// dlcMenuEntries, as with index 0 on an empty list, hides the detail panel rather than
        /// indexing past the end.
        /// </summary>
        protected override void OnSelectionChanged(bool changedByMouse, bool playSound)
        {
            base.OnSelectionChanged(changedByMouse, playSound);
            if (currentSelectionIndex >= 0 && currentSelectionIndex < dlcMenuEntries.Count)
            {
                detailPanel.Visible = true;
                DLCPackMenuEntry packEntry = dlcMenuEntries[currentSelectionIndex] as DLCPackMenuEntry;
                if (packEntry != null)
                {
                    detailPanel.SetData(packEntry.Pack);
                }
            }
            else
            {
                detailPanel.Visible = false;
            }
            // Mouse-driven changes keep the old scroll target, so hovering does not scroll the
            // list.
            if (!changedByMouse)
            {
                RefreshTargetPosition();
            }
            // Landing on the first entry from anywhere but the second, or on the last from
            // anywhere but the second-to-last, jumps straight to the target instead of animating.
            // With 10 entries, a wrap from 9 to 0 snaps while a step from 1 to 0 scrolls smoothly.
            // An empty list, with index 0 and previous not 1, also snaps.
            if (currentSelectionIndex == 0 && previousSelectionIndex != 1)
            {
                SnapToTargetPosition();
            }
            else
            {
                if (currentSelectionIndex == dlcMenuEntries.Count - 1 && previousSelectionIndex != dlcMenuEntries.Count - 2)
                {
                    SnapToTargetPosition();
                }
            }
            previousSelectionIndex = currentSelectionIndex;
        }

        /// <summary>
        /// Each entry is centred in the list column with VERT_PADDING above it and may extend
        /// outside the safe area.
        /// </summary>
        protected void AddEntry(DLCMenuEntry entry)
        {
            scrollContainer.AddElement(entry, new AlignmentConstraints
            {
                AlignmentType = Alignment.Center,
                VerticalPad = VERT_PADDING,
                AllowOutsideSafeArea = true
            });
        }

        /// <summary>
        /// Forces a garbage collection, then closes the screen.
        /// </summary>
        private void BackSelected(PlayerIndex playerIndex)
        {
            GC.Collect();
            ExitScreen();
        }

        /// <summary>
        /// The purchase runs by pack name and the list is rebuilt whether or not it succeeded. On
        /// success the selection moves back one, clamped at 0, so buying entry 2 selects entry 1
        /// and buying entry 0 stays at 0. OnSelectionChanged then refreshes the panel and scroll
        /// for the rebuilt list.
        /// </summary>
        public void PurchaseSelectedPack(object sender, PlayerIndexEventArgs e)
        {
            DLCPackMenuEntry dLCPackMenuEntry = (DLCPackMenuEntry)sender;
            bool flag = Singleton<DLCManager>.Instance.PurchasePack(dLCPackMenuEntry.Pack.Data.Name);
            SetupEntries();
            if (flag)
            {
                currentSelectionIndex--;
                if (currentSelectionIndex < 0)
                {
                    currentSelectionIndex = 0;
                }
            }
            OnSelectionChanged(false, false);
        }

        /// <summary>
        /// Only the pack matching the one case label does anything: it flips the current player's
        /// ArePostFXDesired flag. Any other purchased pack has no effect when chosen.
        /// </summary>
        public void ToggleSelectedPack(object sender, PlayerIndexEventArgs e)
        {
            DLCPackMenuEntry packEntry = (DLCPackMenuEntry)sender;
            switch (packEntry.Pack.Data.Name)
            {
                case "hdbrown":
                    Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.ArePostFXDesired = !Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.ArePostFXDesired;
                    break;
            }
        }

        /// <summary>
        /// Rows 0 to 3 keep the list at the body's top. Each row past 3 moves it up 90 pixels
        /// (VERT_PADDING 10 plus 80). For example, index 6 gives 3 rows and a target of body Y
        /// minus 270.
        /// </summary>
        protected void RefreshTargetPosition()
        {
            float y = bodyContainer.Position.Y;
            int rowsScrolled = ((currentSelectionIndex <= 3) ? 0 : (currentSelectionIndex - 3));
            targetHeight = y - (float)rowsScrolled * (VERT_PADDING + 80f);
        }

        /// <summary>
        /// Only Y changes. X stays where layout put the list.
        /// </summary>
        protected void SnapToTargetPosition()
        {
            scrollContainer.SetPosition(new Vector2(scrollContainer.Position.X, targetHeight));
        }

        /// <summary>
        /// Moves the list toward targetHeight by at most 8 pixels per frame in either direction,
        /// never overshooting. A 270-pixel move takes 34 frames (33 steps of 8, then 6). Layout
        /// then runs every frame so the entries follow the container's new position.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float maxScrollStep = 8f;
            if (scrollContainer.Position.Y < targetHeight)
            {
                scrollContainer.SetPosition(new Vector2(scrollContainer.Position.X, scrollContainer.Position.Y + Math.Min(targetHeight - scrollContainer.Position.Y, maxScrollStep)));
            }
            else if (scrollContainer.Position.Y > targetHeight)
            {
                scrollContainer.SetPosition(new Vector2(scrollContainer.Position.X, scrollContainer.Position.Y - Math.Min(scrollContainer.Position.Y - targetHeight, maxScrollStep)));
            }
            scrollContainer.Layout();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // The clip starts at 95% of the list's X and spans 110% of its width, vertically
            // covering exactly the body. A list at X 90 that is 506 wide gives a clip from X 85,
            // 556 wide. Entries scrolled above or below the body are cut off.
            Rectangle scissorRectangle = new Rectangle((int)(scrollContainer.Position.X * 0.95f), (int)bodyContainer.Position.Y, (int)(scrollContainer.Size.X * 1.1f), (int)bodyContainer.Size.Y);
            Singleton<RenderManager>.Instance.GraphicsDevice.ScissorRectangle = scissorRectangle;
            // The scissor state is passed to SpriteBatch.Begin as well, because Begin applies its
            // own rasterizer state.
            Singleton<RenderManager>.Instance.GraphicsDevice.RasterizerState = scissorState;
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, scissorState);
            // The list is visible only while drawn here and hidden again afterwards, so it appears
            // only inside the clip.
            scrollContainer.Visible = true;
            scrollContainer.Draw(gameTime, ScreenManager.SpriteBatch);
            scrollContainer.Visible = false;
            ScreenManager.SpriteBatch.End();
            // Resets a fixed 1280x720 scissor rectangle and XNA's default CullCounterClockwise
            // rasterizer, so later drawing is not clipped to the list.
            Singleton<RenderManager>.Instance.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, 1280, 720);
            Singleton<RenderManager>.Instance.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
