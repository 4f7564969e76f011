/*
 * An abstract base for menu screens that keeps a list of menu entries and a HUD container, and
 * turns controller, keyboard and optional mouse input into entry navigation and callbacks.
 * LoadContent builds the container and its layout and docks the three-slot input panel in it, so
 * it must run before AddElement or Draw. HandleInput does nothing beyond the base call until
 * EnableInput has supplied the left, center and right MenuInput slots. Each frame it fires bound
 * slot callbacks, moves the wrapping selection, applies mouse hover and clicks, and forwards left
 * and right presses to the selected entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Core;
using Core.Render;
using HUD;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using GameStateManagement;

using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.Audio;

namespace DLCLib.Screens
{
    public abstract class DLCMenuScreen : GameScreen
    {
        /// <summary>
        /// Orders entries by ascending MenuOrderIndex; List.Sort is not stable, so entries with
        /// equal indices may end up in any order.
        /// </summary>
        protected class MenuEntrySorter : IComparer<DLCMenuEntry>
        {
            public int Compare(DLCMenuEntry x, DLCMenuEntry y)
            {
                return x.MenuOrderIndex.CompareTo(y.MenuOrderIndex);
            }
        }

        /// <summary>
        /// Static, so every menu screen shares it; while false, HandleInput skips the hover and
        /// click handling entirely.
        /// </summary>
        public static bool ALLOW_MOUSE_INPUT = false;

        /// <summary>
        /// Returns the selected entry's MenuOrderIndex, not its list position: with sorted orders
        /// 10 and 20 and position 1 this gives 20. It gives -1 when the position is out of range,
        /// for example with an empty list.
        /// </summary>
        public int CurrentSelectionIndex
        {
            get
            {
                if (currentSelectionIndex >= 0 && currentSelectionIndex < dlcMenuEntries.Count)
                {
                    return dlcMenuEntries[currentSelectionIndex].MenuOrderIndex;
                }
                return -1;
            }
        }

        protected HUDContainer container;
        protected bool isInputEnabled;
        protected List<MenuInput> menuInputs;
        protected MenuInputPanel inputPanel;
        protected List<DLCMenuEntry> dlcMenuEntries;
        /// <summary>
        /// A position in dlcMenuEntries, starting at 0; up and down navigation steps through list
        /// positions.
        /// </summary>
        protected int currentSelectionIndex;

        protected MenuEntrySorter sorter;

        public DLCMenuScreen()
            : base()
        {
            isInputEnabled = false;
            menuInputs = new List<MenuInput>();
            dlcMenuEntries = new List<DLCMenuEntry>();

            sorter = new MenuEntrySorter();

            inputPanel = new MenuInputPanel(new Vector2(600.0f, 60.0f));
            inputPanel.Visible = false;
        }

        /// <summary>
        /// Call after adding entries so that list order, and therefore up/down navigation, follows
        /// MenuOrderIndex.
        /// </summary>
        protected void SortEntries()
        {
            dlcMenuEntries.Sort(sorter);
        }

        /// <summary>
        /// The container is only created in LoadContent, so elements can only be added after it has
        /// run.
        /// </summary>
        protected void AddElement(HUDElement element, AlignmentConstraints constraints)
        {
            container.AddElement(element, constraints);
        }

        public override void LoadContent()
        {
            AbstractLayoutManager alm = new AlignmentLayoutManager(Singleton<RenderManager>.Instance.GraphicsDevice.Viewport);
            // Both branches centre a title rectangle inside a 1280x720 reference screen: 1024x576
            // gives X=(1280-1024)/2=128 and Y=72, while 1152x648 gives X=64 and Y=36.
            if (ScreenManager.USE_XBOX_SAFE_AREA)
            {
                Rectangle screen = new Rectangle(0, 0, 1280, 720);
                Rectangle title = new Rectangle(0, 0, 1024, 576);
                title.X = (screen.Width - title.Width) / 2;
                title.Y = (screen.Height - title.Height) / 2;
                alm = new AlignmentLayoutManager(screen, title);
            }
            else
            {
                Rectangle screen = new Rectangle(0, 0, 1280, 720);
                Rectangle title = new Rectangle(0, 0, 1152, 648);
                title.X = (screen.Width - title.Width) / 2;
                title.Y = (screen.Height - title.Height) / 2;
                alm = new AlignmentLayoutManager(screen, title);
            }

            container = new HUDContainer(new Vector2(Singleton<RenderManager>.Instance.GraphicsDevice.Viewport.Bounds.X, Singleton<RenderManager>.Instance.GraphicsDevice.Viewport.Bounds.Y), alm);



            // Anchors the input panel at the bottom centre with a vertical margin of 0.1.
            AddElement(inputPanel, new AlignmentConstraints { AlignmentType = global::HUD.Alignment.BottomCenter, VerticalMargin = 0.1f });

            base.LoadContent();
        }

        /// <summary>
        /// Clears the list first, so each call replaces the previous slots rather than appending.
        /// Slot 0 (left) is also the one a mouse click fires.
        /// </summary>
        public void EnableInput(MenuInput left, MenuInput center, MenuInput right)
        {
            isInputEnabled = true;
            menuInputs.Clear();
            menuInputs.Add(left);
            menuInputs.Add(center);
            menuInputs.Add(right);
            inputPanel.SetInputs(menuInputs[0], menuInputs[1], menuInputs[2]);
        }

        /// <summary>
        /// Only clears the flag and the panel; the stored slots stay until the next EnableInput
        /// replaces them.
        /// </summary>
        protected void DisableInput()
        {
            isInputEnabled = false;
            inputPanel.DisableInputs();
        }

        public override void HandleInput(Core.Input.InputState input)
        {
            base.HandleInput(input);

            PlayerIndex playerIndex;

            if (isInputEnabled)
            {
                // Null slots are skipped. Every bound button and key is tested, so a slot can fire
                // more than once in a frame if several of its bindings are pressed together.
                foreach (MenuInput menuInput in menuInputs)
                {
                    if (menuInput != null)
                    {
                        foreach (Buttons button in menuInput.Buttons)
                        {
                            if (input.IsButtonPress(button, ControllingPlayer, true, out playerIndex))
                            {
                                menuInput.OnButtonPress(playerIndex);
                                // Records which device was used last; a key press later in the
                                // same frame flips this back to false.
                                DLCInputManager.Instance.IsUsingGamepad = true;
                            }
                        }

                        foreach (Keys key in menuInput.Keys)
                        {
                            if (input.IsKeyPress(key, ControllingPlayer, true, out playerIndex))
                            {
                                menuInput.OnButtonPress(playerIndex);
                                DLCInputManager.Instance.IsUsingGamepad = false;
                            }
                        }

                        // An action's bound key is only checked when it is not already in the
                        // slot's Keys, which stops one key press firing the slot twice.
                        foreach (InputAction action in menuInput.Actions)
                        {
                            Keys key = DLCInputManager.Instance.GetBinding(action).Key;

                            if (!menuInput.Keys.Contains(key))
                            {
                                if (input.IsKeyPress(key, ControllingPlayer, true, out playerIndex))
                                {
                                    menuInput.OnButtonPress(playerIndex);
                                    DLCInputManager.Instance.IsUsingGamepad = false;
                                }
                            }
                        }
                    }
                }

                // Snapshot taken so a change from keyboard, controller or mouse hover can be
                // detected below.
                int currentIndex = currentSelectionIndex;

                // Down is checked before up and wraps around: with 3 entries, position 2 goes to
                // 0. With an empty list, down sets 0 and up sets -1; the bounds checks in the
                // entry helpers then ignore these.
                if (input.IsMenuDown(ControllingPlayer) || DLCInputManager.Instance.CheckAction(InputAction.MenuDown, input, true))
                {
                    if (currentSelectionIndex >= dlcMenuEntries.Count - 1)
                    {
                        currentSelectionIndex = 0;
                    }
                    else
                    {
                        currentSelectionIndex++;
                    }
                }
                else if (input.IsMenuUp(ControllingPlayer) || DLCInputManager.Instance.CheckAction(InputAction.MenuUp, input, true))
                {
                    if (currentSelectionIndex > 0)
                    {
                        currentSelectionIndex--;
                    }
                    else
                    {
                        currentSelectionIndex = dlcMenuEntries.Count - 1;
                    }
                }

                bool selectedByMouse = false;
                bool isMouseOverEntry = false;
                bool isMouseOnLeftHalf = false;

                if (ALLOW_MOUSE_INPUT)
                {
                    // The mouse position is moved into back-buffer space by subtracting the render
                    // target offset and dividing by the scale. For example, offset X 160, scale
                    // 1.5 and mouse X 760 give (760-160)/1.5=400. The first entry that contains
                    // the point wins.
                    for (int i = 0; i < dlcMenuEntries.Count; i++)
                    {
                        Rectangle bounds = dlcMenuEntries[i].layoutManager.ClientArea;

                        Rectangle backBufferRectangle = Singleton<RenderManager>.Instance.BackBufferRTRectangle;
                        Vector2 mousePosition = new Vector2(input.CurrentMouseState.X - backBufferRectangle.X, input.CurrentMouseState.Y - backBufferRectangle.Y) / Singleton<RenderManager>.Instance.ScaleVector;

                        if (bounds.Contains((int)mousePosition.X, (int)mousePosition.Y))
                        {
                            isMouseOverEntry = true;
                            isMouseOnLeftHalf = (int)mousePosition.X < bounds.X + bounds.Width / 2;

                            // The selection only follows the cursor when the mouse actually moved,
                            // so a still cursor does not override keyboard navigation.
                            if (DLCInputManager.Instance.DidMouseMoveThisFrame())
                            {
                                currentSelectionIndex = i;
                                selectedByMouse = true;
                            }
                            break;
                        }
                    }
                }

                // Left takes priority over right; both act on the entry at the current position.
                if (input.IsMenuLeft(ControllingPlayer, true, out playerIndex) || DLCInputManager.Instance.CheckAction(InputAction.MoveLeft, input, true))
                {
                    EntryLeft(playerIndex);
                }
                else if (input.IsMenuRight(ControllingPlayer, true, out playerIndex) || DLCInputManager.Instance.CheckAction(InputAction.MoveRight, input, true))
                {
                    EntryRight(playerIndex);
                }

                // Hover changes and key navigation both trigger this, with the flag telling
                // overrides whether the mouse caused the change.
                if (currentIndex != currentSelectionIndex)
                {
                    OnSelectionChanged(selectedByMouse, true);
                }

                if (ALLOW_MOUSE_INPUT)
                {
                    bool leftClick = input.IsNewLeftMouseClick();
                    bool rightClick = input.IsNewRightMouseClick();

                    // A click counts only over an entry. It first fires slot 0 as PlayerIndex.One,
                    // then acts on the current selection: a left click on the left half goes left
                    // and on the right half goes right, and a right click always goes left. If the
                    // mouse did not move this frame, the selection may not be the entry under the
                    // cursor.
                    if ((leftClick || rightClick) && isMouseOverEntry && menuInputs.Count > 0)
                    {
                        menuInputs[0].OnButtonPress(PlayerIndex.One);

                        if (leftClick)
                        {
                            if (isMouseOnLeftHalf)
                            {
                                EntryLeft(PlayerIndex.One);
                            }
                            else
                            {
                                EntryRight(PlayerIndex.One);
                            }
                        }
                        else
                        {
                            EntryLeft(PlayerIndex.One);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base plays "menu_nav"; overrides must call base to keep the sound.
        /// </summary>
        protected virtual void OnSelectionChanged(bool changedByMouse, bool playSound)
        {
            if (playSound)
            {
                DLCAudioManager.Instance.PlaySound("menu_nav");
            }
        }

        /// <summary>
        /// Bounds-checked like EntryLeft and EntryRight, so a -1 or stale position does nothing.
        /// </summary>
        protected void EntrySelected(PlayerIndex playerIndex)
        {
            if (currentSelectionIndex >= 0 && currentSelectionIndex < dlcMenuEntries.Count)
            {
                dlcMenuEntries[currentSelectionIndex].OnSelected(playerIndex);
            }
        }

        protected void EntryLeft(PlayerIndex playerIndex)
        {
            if (currentSelectionIndex >= 0 && currentSelectionIndex < dlcMenuEntries.Count)
            {
                dlcMenuEntries[currentSelectionIndex].OnEntryLeft(playerIndex);
            }
        }

        protected void EntryRight(PlayerIndex playerIndex)
        {
            if (currentSelectionIndex >= 0 && currentSelectionIndex < dlcMenuEntries.Count)
            {
                dlcMenuEntries[currentSelectionIndex].OnEntryRight(playerIndex);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // The container must exist, which requires LoadContent first. It is drawn before
            // base.Draw, with point-clamp sampling, inside a single Begin/End pair.
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

            container.Draw(gameTime, ScreenManager.SpriteBatch);

            base.Draw(gameTime);

            ScreenManager.SpriteBatch.End();
        }
    }
}
