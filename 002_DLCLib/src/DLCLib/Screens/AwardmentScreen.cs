/*
 * Builds and drives a framed awardments screen: a header banner, a detail pane for the selected
 * awardment and a grid of entries, NUM_AWARDMENTS_PER_ROW to a row. LoadContent assembles the
 * container tree, then SetupEntries creates one AwardmentMenuEntry per awardment held by
 * AwardmentManager and pins each to its grid slot. HandleInput first runs the back-input handlers,
 * then moves currentSelectionIndex through the grid with wrap-around or follows mouse hover. Each
 * change ends in OnSelectionChanged, which rewrites the shared detail icon, name and description
 * from the selected entry's awardment state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Core;
using Core.Input;
using Core.Render;
using DLCLib.HUD;
using DLCLib.Input;
using HUD;
using Awardments;
using SpriteSheetRuntime;
using Math = System.Math;

namespace DLCLib.Screens
{
    public class AwardmentScreen : DLCMenuScreen
    {
        protected SpriteFont titleFont;
        protected SpriteFont headerFont;
        protected SpriteFont normalFont;

        protected SpriteSheet spriteSheet;

        protected HUDStackContainer mainContainer;

        protected HUDContainer headerContainer;
        protected HUDText headerText;

        protected HUDContainer detailContainer;
        protected HUDIcon detailIcon;
        protected HUDContainer detailTextContainer;
        protected HUDText detailName;
        protected HUDText detailDescription;

        protected HUDContainer bodyContainer;
        protected HUDContainer listContainer;

        /// <summary>
        /// Grid column count read by both AddEntry's placement and HandleInput's up/down steps, so
        /// changing it keeps layout and navigation in agreement; being static, it applies to every
        /// instance.
        /// </summary>
        protected static int NUM_AWARDMENTS_PER_ROW = 5;

        public AwardmentScreen()
        {
            
        }

        public override void LoadContent()
        {
            base.LoadContent();

            titleFont = DLCContentManager.Instance.Load<SpriteFont>(Path.Combine("font", "storeTitleFont"));
			headerFont = DLCContentManager.Instance.Load<SpriteFont>(Path.Combine("font", "screenFontHeader"));
			normalFont = DLCContentManager.Instance.Load<SpriteFont>(Path.Combine("font", "screenFontNormal"));

            // The detail icon and every entry draw their frames from this one sheet owned by
            // AwardmentManager.
            spriteSheet = AwardmentManager.Instance.SpriteSheet;

            // Header, detail and body are stacked in this 520-pixel-high frame; the body gets
            // whatever height the other two leave, so together they fill it.
            mainContainer = new HUDStackContainer(new Vector2(800f, 520f), true);
            mainContainer.BackgroundColor = ColorUtil.AwardmentBackground;
            mainContainer.HasBorder = true;
            mainContainer.BorderThickness = 5f;
            mainContainer.BorderColor = ColorUtil.AwardmentBorder;

            // HEADER
            headerText = new HUDText(titleFont, 11);
            headerText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            headerText.Tint = ColorUtil.DLCPackDescriptionText;
            headerText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            headerText.HasTextDropShadow = true;
            headerText.BackgroundColor = ColorUtil.StoreTabUnselected;
            // Try to match text outline with title screen outline
            headerText.BorderColor = Color.Black;
            headerText.BorderThickness = 3f;
            headerText.HasBorder = true;
            headerText.Append("Awardments");
            
            // The header strip is half the title's height plus 5, and the title is pulled up by
            // half its own height with AllowOutsideSafeArea, so its upper half overhangs the
            // strip; for a 40-pixel title the strip is 25 high and the text starts 20 above it.
            headerContainer = new HUDContainer(new Vector2(mainContainer.Size.X, headerText.Size.Y / 2 + 5));
            headerContainer.BackgroundColor = ColorUtil.AwardmentDetailBackground;
            headerContainer.AddElement(headerText, new AlignmentConstraints()
            {
                AlignmentType = global::HUD.Alignment.TopCenter,
                VerticalPad = -(headerText.Size.Y / 2),
                AllowOutsideSafeArea = true,
            });

            // DETAIL
            detailContainer = new HUDStackContainer(new Vector2(mainContainer.Size.X, 140f), false);
            detailContainer.BackgroundColor = ColorUtil.AwardmentDetailBackground;

            detailIcon = new HUDIcon(new Vector2(96f));
            detailIcon.Texture = spriteSheet.Texture;

            // Name and description boxes are one line high, measured from a single character in
            // headerFont.
            detailName = new HUDText(headerFont, new Vector2(200f, headerFont.MeasureString("W").Y));
            detailName.TextAlignment = HUDText.TextAlignmentEnum.Left;
            detailName.Tint = ColorUtil.AwardmentText;
            detailName.TextDropShadowColor = ColorUtil.AwardmentTextShadow;
            detailName.HasTextDropShadow = true;
            detailDescription = new HUDText(normalFont, new Vector2(600f, headerFont.MeasureString("W").Y));
            detailDescription.TextAlignment = HUDText.TextAlignmentEnum.Left;
            detailDescription.Tint = ColorUtil.AwardmentText;
            detailDescription.TextDropShadowColor = ColorUtil.AwardmentTextShadow;
            detailDescription.HasTextDropShadow = true;

            detailTextContainer = new HUDStackContainer(new Vector2(600f, 140f), true);
            detailTextContainer.AddElement(detailName, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.CenterLeft });
            detailTextContainer.AddElement(detailDescription, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.CenterLeft });

            detailContainer.AddElement(detailIcon, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.Center, HorizontalPad = 50f });
            detailContainer.AddElement(detailTextContainer, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.Center, HorizontalPad = 20f });

            // BODY
            bodyContainer = new HUDContainer(new Vector2(mainContainer.Size.X, mainContainer.Size.Y - headerContainer.Size.Y - detailContainer.Size.Y));

            listContainer = new HUDContainer(new Vector2(800f, mainContainer.Size.Y - headerContainer.Size.Y - detailContainer.Size.Y));

            bodyContainer.AddElement(listContainer, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.Center });
            
            // PARENT
            
            mainContainer.AddElement(headerContainer, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.Center });
            mainContainer.AddElement(detailContainer, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.Center });
            mainContainer.AddElement(bodyContainer, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.Center });

            container.AddElement(mainContainer, new AlignmentConstraints() { AlignmentType = global::HUD.Alignment.Center });

            // Entries must exist before index 0 is selected, because OnSelectionChanged indexes
            // dlcMenuEntries directly, so at least one awardment is needed. The initial fill
            // passes false for both flags: not a mouse change, and no sound.
            SetupEntries();
            currentSelectionIndex = 0;
            OnSelectionChanged(false, false);
            
            List<Buttons> lb = new List<Buttons>()
                                        {
                                            Buttons.B,
                                            Buttons.Back,
                                        };
            List<Keys> lk = new List<Keys>()
                                        {
                                            Keys.Escape,
                                        };
            // One MenuInput ties B, Back, Escape and the Action and Jump actions to BackSelected,
            // which exits the screen; HandleInput polls it every frame.
            EnableInput(null, null, new MenuInput(lb, lk, new List<InputAction>() { InputAction.Action, InputAction.Jump }, "Back", BackSelected));
        }

        /// <summary>
        /// Rebuilds dlcMenuEntries in the enumeration order of the dictionary's values; the counter
        /// is both the list index and the grid slot, so currentSelectionIndex maps straight to a
        /// cell. Layout runs once at the end so the pads given to AddEntry become positions.
        /// </summary>
        protected void SetupEntries()
        {
            dlcMenuEntries.Clear();

            Dictionary<string, Awardment> aDict = AwardmentManager.Instance.Awardments;

            int i = 0;
            AwardmentMenuEntry entry;
            foreach (Awardment a in aDict.Values)
            {
                entry = new AwardmentMenuEntry(a, spriteSheet, i);
                entry.ParentScreen = this;
                dlcMenuEntries.Add(entry);

                AddEntry(entry, i);

                i++;
            }

            container.Layout();
        }

        private void AddEntry(AwardmentMenuEntry entry, int index)
        {
            // Cells are 146 pixels apart with a 50-pixel margin; row is index / 5 and column index
            // % 5, so index 7 lands in row 1, column 2, at VerticalPad 196 and HorizontalPad 342.
            listContainer.AddElement(entry, new AlignmentConstraints { AlignmentType = global::HUD.Alignment.TopLeft, VerticalPad = 50 + 146 * (index / NUM_AWARDMENTS_PER_ROW), HorizontalPad = 50 + 146 * (index % NUM_AWARDMENTS_PER_ROW) });
        }

        public override void HandleInput(InputState input)
        {
            if (isInputEnabled)
            {
                PlayerIndex playerIndex;
                // A MenuInput fires its callback on any of its buttons, any of its keys, or the
                // key currently bound to any of its actions, for the controlling player.
                foreach (MenuInput menuInput in menuInputs)
                {
                    if (menuInput != null)
                    {
                        foreach (Buttons button in menuInput.Buttons)
                        {
                            if (input.IsButtonPress(button, ControllingPlayer, true, out playerIndex))
                            {
                                menuInput.OnButtonPress(playerIndex);
                            }
                        }
                        foreach (Keys key in menuInput.Keys)
                        {
                            if (input.IsKeyPress(key, ControllingPlayer, true, out playerIndex))
                            {
                                menuInput.OnButtonPress(playerIndex);
                            }
                        }
                        Keys k;
                        foreach (InputAction action in menuInput.Actions)
                        {
                            k = DLCInputManager.Instance.GetBinding(action).Key;
                            // An action's bound key is skipped if it is already in the explicit
                            // key list, so one press cannot fire the callback twice in a frame.
                            if (!menuInput.Keys.Contains(k) && input.IsKeyPress(k, ControllingPlayer, true, out playerIndex))
                            {
                                menuInput.OnButtonPress(playerIndex);
                            }
                        }
                    }
                }
                // Only one direction is handled per frame, tested in the order down, up, left,
                // right; the old index is kept to detect a change.
                int oldSelection = currentSelectionIndex;
                PlayerIndex pi;
                
				if(input.IsMenuDown(ControllingPlayer)||DLCInputManager.Instance.CheckAction(InputAction.MenuDown,input,true)) {
					// Down moves one row when a slot exists below, otherwise wraps to the same
					// column in the first row; with 12 entries, index 6 goes to 11, while index 7
					// (nothing at 12) wraps to 2.
					if (currentSelectionIndex < dlcMenuEntries.Count - NUM_AWARDMENTS_PER_ROW)
					{
						currentSelectionIndex+= NUM_AWARDMENTS_PER_ROW;
					}
					else
					{
						currentSelectionIndex %= NUM_AWARDMENTS_PER_ROW;
					}
				} else if(input.IsMenuUp(ControllingPlayer)||DLCInputManager.Instance.CheckAction(InputAction.MenuUp,input,true)) {
					if (currentSelectionIndex>=NUM_AWARDMENTS_PER_ROW)
					{
						currentSelectionIndex -= NUM_AWARDMENTS_PER_ROW;
					}
					else
					{
						// Up from the first row jumps to the same column in the last row, clamped
						// to the last entry; columns here holds the total slot count. With 12
						// entries rows is 3 and columns 15, so index 3 gives 13, clamped to 11,
						// and index 0 gives 10.
						int rows = (dlcMenuEntries.Count - 1) / NUM_AWARDMENTS_PER_ROW + 1;
						int columns = rows * NUM_AWARDMENTS_PER_ROW;
						currentSelectionIndex = columns - (NUM_AWARDMENTS_PER_ROW - currentSelectionIndex);
						currentSelectionIndex = Math.Min(currentSelectionIndex, dlcMenuEntries.Count - 1);
					}
				} else if(input.IsMenuLeft(ControllingPlayer,true,out pi)||DLCInputManager.Instance.CheckAction(InputAction.MoveLeft,input,true)) {
                    // Left and right walk the flat list rather than a row, so right from index 4
                    // goes to 5 on the next row, and each end wraps to the other.
                    if (currentSelectionIndex > 0)
                    {
                        currentSelectionIndex--;
                    } else
                    {
                        currentSelectionIndex = dlcMenuEntries.Count - 1;
                    }
                } else if( input.IsMenuRight(ControllingPlayer, true, out pi)||DLCInputManager.Instance.CheckAction(InputAction.MoveRight,input,true)) {
                    if (currentSelectionIndex >= dlcMenuEntries.Count - 1)
                    {
                        currentSelectionIndex = 0;
                    }
                    else
                    {
                        currentSelectionIndex++;
                    }
                }
                bool changedByMouse = false;
                if ( ALLOW_MOUSE_INPUT )
				{
					// Hover is checked after the keyboard, so a moving mouse over an entry
					// overrides a keyboard step in the same frame.
					for (int i = 0; i < dlcMenuEntries.Count; i++)
					{
						Rectangle clientArea = dlcMenuEntries[i].layoutManager.ClientArea;
						Rectangle safeArea = RenderManager.Instance.BackBufferRTRectangle;
						// The window-space mouse position is shifted by the back buffer
						// rectangle's origin and divided by the render scale to reach the space of
						// the entries' client areas.
						Vector2 relativeMousePos = new Vector2(input.CurrentMouseState.X - safeArea.X, input.CurrentMouseState.Y - safeArea.Y)/RenderManager.Instance.ScaleVector;
						if (clientArea.Contains((int)relativeMousePos.X, (int)relativeMousePos.Y))
						{
							// A resting cursor does not take the selection; it only does in frames
							// where the mouse moved, and the search stops at the first entry hit
							// either way.
							if (!DLCInputManager.Instance.DidMouseMoveThisFrame())
								break;
							currentSelectionIndex = i;
							changedByMouse = true;
							break;
						}
					}
				}
				// The detail pane is refreshed, with sound, only when the index actually changed.
				if (oldSelection != currentSelectionIndex)
				{
					OnSelectionChanged(changedByMouse, true);
				}
			}
        }

        protected override void OnSelectionChanged(bool changedByMouse, bool playSound)
        {
            base.OnSelectionChanged(changedByMouse, playSound);
            // The selected entry's awardment drives the pane: the icon is reformatted from the
            // sprite sheet and both texts are cleared before anything is appended.
            Awardment a = ((AwardmentMenuEntry)dlcMenuEntries[currentSelectionIndex]).Awardment;
            AwardmentMenuEntry.FormatAwardmentIcon(a, spriteSheet, ref detailIcon);

            detailName.ClearString();
            detailDescription.ClearString();

            string desc = string.Empty;
            switch (a.State)
            {
                // Hidden awardments show a fixed placeholder name and hint instead of their data;
                // Locked and Awarded show the display name with the matching description.
                // Descriptions are wrapped to the description box's width, and a state not listed
                // leaves both texts empty.
                case AwardmentDataTypes.AwardmentState.Hidden:
                    detailName.Append("Secret Awardment");
                    desc = TextUtil.FitStringToWidth(detailDescription.Font, "Keep playing to discover this awardment.", detailDescription.Size.X);
                    break;
                case AwardmentDataTypes.AwardmentState.Locked:
                    detailName.Append(a.Data.DisplayName);
                    desc = TextUtil.FitStringToWidth(detailDescription.Font, a.Data.LockedDescription, detailDescription.Size.X);
                    break;
                case AwardmentDataTypes.AwardmentState.Awarded:
                    detailName.Append(a.Data.DisplayName);
                    desc = TextUtil.FitStringToWidth(detailDescription.Font, a.Data.UnlockedDescription, detailDescription.Size.X);
                    break;
            }
            detailDescription.Append(desc);
        }

        /// <summary>
        /// Back callback for the MenuInput built in LoadContent; the player index is not used.
        /// </summary>
        private void BackSelected(PlayerIndex playerIndex)
        {
            ExitScreen();
        }
    }
}
