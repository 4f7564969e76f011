#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// class draws the entry's text string, but it can be subclassed to change
    /// the appearance and/or behavior of menu entries.
    /// </summary>
    public class MenuEntry
    {
        #region Fields

        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        protected string text;

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        protected float selectionFade;

        /// <summary>
        /// The position at which the entry is drawn. This is set by the MenuScreen
        /// each frame in Update.
        /// </summary>
        protected Vector2 position;

        /// <summary>
        /// The names give intended point sizes, but GetFont returns the same font for every value.
        /// </summary>
        public enum TextSizeEnum
        {
            Small24 = 0,
            Medium36 = 1,
            Large48 = 2,
            VeryLarge72 = 3,
            Huge96 = 4
        }

        public bool AcceptNewButtonPressesOnly { get; set; }
        public TextSizeEnum TextSize { get; set; }
        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }


        /// <summary>
        /// Can this menu entry be selected.
        /// </summary>
        protected bool selectable = true;
        /// <summary>
        /// A disabled entry is never selectable, whatever was assigned here.
        /// </summary>
        public bool Selectable
        {
            get { return selectable && !Disabled; }
            set { selectable = value; }
        }

        public bool Disabled { get; set; }
        /// <summary>
        /// Gets or sets the position at which to draw this menu entry.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        #endregion
        #region Events

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> SelectedWithA;
        public event EventHandler<PlayerIndexEventArgs> SelectedWithX;
        public event EventHandler<PlayerIndexEventArgs> SelectedWithY;
        public event EventHandler<PlayerIndexEventArgs> EntryRight;
        public event EventHandler<PlayerIndexEventArgs> EntryLeft;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
            TextSize = TextSizeEnum.Large48;
            // Defaults: the 48 size and reacting only to fresh button presses.
            AcceptNewButtonPressesOnly = true;
        }

        #endregion

        #region Update and Draw
        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // Clamped so selectionFade stays within 0 to 1.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            Color color = isSelected ? Color.OrangeRed : Color.White;
            // Disabled overrides the selected colour, so a disabled entry is grey even when
            // highlighted.
            color = Disabled ? Color.DarkGray : color;

            float scale = 1f;

            // Modify the alpha to fade text out during transitions.
            color *= screen.TransitionAlpha;
            // The shadow fades with the screen too, so it never outlasts the text.
            Color shadow = Color.Black * screen.TransitionAlpha;

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = GetFont(screenManager);
            // Vertically centred on the line, so position marks the middle of the text line, not
            // its top.
            Vector2 origin = new Vector2(0, (float)(font.LineSpacing / 2));

            // The shadow is drawn first, offset 3 pixels right and down, so the text covers it.
            spriteBatch.DrawString(font, text, position + new Vector2(3), shadow,
                                   0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color,
                                   0, origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            return (int)GetFont(screen.ScreenManager).MeasureString(Text).Y;
        }


        /// <summary>
        /// Queries how wide the entry is, used for centering on the screen.
        /// </summary>
        public virtual int GetWidth(MenuScreen screen)
        {
            return (int)GetFont(screen.ScreenManager).MeasureString(Text).X;
        }

        public SpriteFont GetFont(ScreenManager screenManager)
        {
            switch (TextSize)
            {
                case TextSizeEnum.Small24:
                    return screenManager.FontNormal;

                case TextSizeEnum.Medium36:
                    return screenManager.FontNormal;

                case TextSizeEnum.Large48:
                    return screenManager.FontNormal;

                case TextSizeEnum.VeryLarge72:
                    return screenManager.FontNormal;

                default:
	            return screenManager.FontNormal;
            }
        }
        #endregion
        #region Handle Input
        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntryWithA(PlayerIndex playerIndex)
        {
            // Raising does nothing when nobody has subscribed; the same holds for the other
            // handlers below.
            if (SelectedWithA != null)
                SelectedWithA(this, new PlayerIndexEventArgs(playerIndex));
        }
        protected internal virtual void OnSelectEntryWithX(PlayerIndex playerIndex)
        {
            if (SelectedWithX != null)
                SelectedWithX(this, new PlayerIndexEventArgs(playerIndex));
        }
        protected internal virtual void OnSelectEntryWithY(PlayerIndex playerIndex)
        {
            if (SelectedWithY != null)
                SelectedWithY(this, new PlayerIndexEventArgs(playerIndex));
        }
        protected internal virtual void OnEntryRight(PlayerIndex playerIndex)
        {
            if (EntryRight != null)
                EntryRight(this, new PlayerIndexEventArgs(playerIndex));
        }
        protected internal virtual void OnEntryLeft(PlayerIndex playerIndex)
        {
            if (EntryLeft != null)
                EntryLeft(this, new PlayerIndexEventArgs(playerIndex));
        }
        #endregion
    }
}
