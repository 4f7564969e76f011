#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DLCLib.Screens;
using Core.Input;
using Core.Render;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Fields

        // Entries in this menu.
        private List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Derived screens fill the menu through this list; it is the same list the screen reads
        /// from, not a copy.
        /// </summary>
        protected IList<MenuEntry> MenuEntries { get { return menuEntries; } }

        protected int selectedEntry;
        protected string menuTitle;

        protected int menuEntryPadding;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input
        /// <summary>
        /// We are only going to call the buttoninput here
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            HandleButtonInput(input);
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        protected virtual void HandleButtonInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                bool validEntry = false;
                int tries = 0;
                // This loop stops on a selectable entry, or after trying each entry once.
                while (!validEntry && tries++ < menuEntries.Count)
                {
                    selectedEntry--;

                    // Wraps to the last entry, so moving up from the top lands on the bottom.
                    if (selectedEntry < 0)
                    {
                        selectedEntry = menuEntries.Count - 1;
                    }
                    validEntry = menuEntries[selectedEntry].Selectable;
                }
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                bool validEntry = false;
                int tries = 0;
                while (!validEntry && tries++ < menuEntries.Count)
                {
                    selectedEntry++;

                    // Wraps to the first entry, so moving down from the bottom lands on the top.
                    if (selectedEntry >= menuEntries.Count)
                    {
                        selectedEntry = 0;
                    }
                    validEntry = menuEntries[selectedEntry].Selectable;
                }
            }

            PlayerIndex playerIndex;

            // Read after navigation, so it applies to the entry that is now selected. Left and
            // right use it to decide whether holding the button repeats the action.
            bool acceptNewButtonPressOnly = menuEntries[selectedEntry].AcceptNewButtonPressesOnly;

            // Accept or cancel the menu?
            if (input.IsMenuSelectWithA(ControllingPlayer, out playerIndex))
            {
                OnSelectEntryWithA(selectedEntry, playerIndex);
            }
            else if (input.IsMenuSelectWithX(ControllingPlayer, out playerIndex))
            {
                OnSelectEntryWithX(selectedEntry, playerIndex);
            }
            else if (input.IsMenuSelectWithY(ControllingPlayer, out playerIndex))
            {
                OnSelectEntryWithY(selectedEntry, playerIndex);
            }
            else if (input.IsMenuRight(ControllingPlayer, acceptNewButtonPressOnly, out playerIndex))
            {
                OnEntryRight(selectedEntry, playerIndex);
            }
            else if (input.IsMenuLeft(ControllingPlayer, acceptNewButtonPressOnly, out playerIndex))
            {
                OnEntryLeft(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }

        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntryWithA(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntryWithA(playerIndex);
        }
        protected virtual void OnSelectEntryWithX(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntryWithX(playerIndex);
        }
        protected virtual void OnSelectEntryWithY(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntryWithY(playerIndex);
        }

        protected virtual void OnEntryRight(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnEntryRight(playerIndex);
        }

        protected virtual void OnEntryLeft(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnEntryLeft(playerIndex);
        }

        /// <summary>
        /// Handler for what to do when user cancels game
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Lays the positions out of the menu entries, so it doesn't have to be done during the Draw method
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            UpdateMenuEntryLocations(265f);
        }

        protected virtual void UpdateMenuEntryLocations(float startingHeight)
        {
            // make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float width = 1280f;

            // Squaring the transition position makes movement slow down near rest. For example,
            // 0.5 gives an offset of 0.25, which is 64 pixels while coming on and 128 pixels while
            // going off.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(0f, startingHeight);
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                // Each entry is centred on a 1280-pixel-wide virtual screen; the scale matrix in
                // Draw maps this to the real resolution.
                position.X = width / 2 - menuEntry.GetWidth(this) / 2;
                if (ScreenState == ScreenState.TransitionOn)
                {
                    position.X -= transitionOffset * 256;
                }
                else
                {
                    position.X += transitionOffset * 512;
                }
                menuEntry.Position = position;

                // Adds the padding above and below each entry, so entries sit twice the padding
                // apart.
                position.Y += (menuEntry.GetHeight(this) + menuEntryPadding * 2);
            }
        }



        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If the current entry has become unselectable, the selection jumps to the first
            // selectable entry. If none is selectable, the index stays as it is.
            if (selectedEntry >= 0 && selectedEntry < menuEntries.Count)
            {
                if (!(menuEntries[selectedEntry].Selectable))
                {
                    for (int i = 0; i < menuEntries.Count; i++)
                    {
                        if (menuEntries[i].Selectable)
                        {
                            selectedEntry = i;
                            break;
                        }
                    }
                }
            }

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Entries only appear selected while this screen has focus.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }




        public override void Draw(GameTime gameTime)
        {
            float width = 1280f;
            // Positions are recalculated just before drawing so they follow the current transition
            // position.
            UpdateMenuEntryLocations();

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.FontNormal;
            float transitionPower = (float)Math.Pow(TransitionPosition, 2);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Core.Singleton<RenderManager>.Instance.ScaleMatrix);

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
            }

            // Draw the menu title off top of screen:
            Vector2 titleSize = font.MeasureString(menuTitle);
            Vector2 titlePosition = new Vector2(width / 2, 130);
            Vector2 titleOrigin = titleSize / 2;
            Color titleColor = Color.White * TransitionAlpha;
            Color titleShadowColor = Color.Black * TransitionAlpha;
            float titleScale = 1.25f;
            // The title slides up by as much as 100 pixels as the transition runs.
            titlePosition.Y -= transitionPower * 100;

            // The shadow is drawn first, 3 pixels down and to the right, so the title text covers
            // it.
            spriteBatch.DrawString(font, menuTitle, titlePosition + new Vector2(3), titleShadowColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);
            spriteBatch.End();

            DrawSelectionHighlight(spriteBatch);
        }

        protected void DrawSelectionHighlight(SpriteBatch spriteBatch)
        {
        }

        #endregion
    }
}
