using DLCLib.Audio;
using DLCLib.HUD;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace DLCLib.Screens
{
    /// <summary>
    /// Selectable menu container whose colours follow whether it is the parent screen's current
    /// selection.
    /// </summary>
    public class DLCMenuEntry : HUDContainer
    {
        public static Vector2 DEFAULT_PADDING = new Vector2(20, 0);
        // Used by the DLCMenuScreen to sort the entries
        public int MenuOrderIndex;
        public string SelectCue { get; set; }
        public string LeftCue { get; set; }
        public string RightCue { get; set; }
        public Color SelectedBackgroundColor { get; set; }
        public Color SelectedTextColor { get; set; }
        public Color SelectedTextShadowColor { get; set; }

        public Color UnselectedBackgroundColor { get; set; }
        public Color UnselectedTextColor { get; set; }
        public Color UnselectedTextShadowColor { get; set; }

        // Text that appears in the entry
        public HUDText Label;
        // The menu screen that the entry belongs to
        public DLCMenuScreen ParentScreen;

        public event EventHandler<PlayerIndexEventArgs> Selected;
        public event EventHandler<PlayerIndexEventArgs> OnLeft;
        public event EventHandler<PlayerIndexEventArgs> OnRight;

        /// <summary>
        /// Constructor for an empty container
        /// </summary>
        /// <param name="size">The container size in pixels</param>
        public DLCMenuEntry(Vector2 size, int menuOrderIndex)
            : base(size)
        {
            MenuOrderIndex = menuOrderIndex;
            SelectCue = "menu_select";
            LeftCue = "menu_click";
            RightCue = "menu_click";
            SelectedBackgroundColor = ColorUtil.MenuEntrySelectedBackgroundColor;
            SelectedTextColor = ColorUtil.MenuEntrySelectedTextColor;
            SelectedTextShadowColor = ColorUtil.MenuEntrySelectedTextDropShadowColor;

            UnselectedBackgroundColor = ColorUtil.MenuEntryBackgroundColor;
            UnselectedTextColor = ColorUtil.MenuEntryUnselectedTextColor;
            UnselectedTextShadowColor = ColorUtil.MenuEntryUnselectedTextDropShadowColor;
        }

        /// <summary>
        /// Constructs a DLCMenuEntry using the size of the SpriteFont text and appropriate padding as the container size
        /// </summary>
        /// <param name="font">The font to create text with and to base the size on</param>
        /// <param name="text">The text the container will have inside it</param>
        public DLCMenuEntry(SpriteFont font, string text, int menuOrderIndex)
            : this(font.MeasureString(text) + DEFAULT_PADDING, menuOrderIndex)
        {
            Label = HUDUtil.CreateText(font, text.Length);
            Label.TextAlignment = HUDText.TextAlignmentEnum.Center;
            Label.Append(text);
            Label.Tint = ColorUtil.MenuEntryUnselectedTextColor;
            Label.HasTextDropShadow = true;
            Label.TextDropShadowColor = ColorUtil.MenuEntryUnselectedTextDropShadowColor;
            AddElement(Label, new AlignmentConstraints()
            {
                AlignmentType = Alignment.Center,
                AllowOutsideSafeArea = true
            });
        }

        /// <summary>
        /// Called when the menu entry is selected
        /// </summary>
        public void OnSelected(PlayerIndex playerIndex)
        {
            // Sounds play only when a handler is attached, so an entry with no Selected handler is
            // silent.
            if (Selected != null)
            {
                Selected(this, new PlayerIndexEventArgs(playerIndex));
                // The cue plays after the handler runs; a null cue is passed straight to the audio
                // manager.
                DLCAudioManager.Instance.PlaySound(SelectCue);
            }
        }

        /// <summary>
        /// Called when the menu entry is moved left
        /// </summary>
        public void OnEntryLeft(PlayerIndex playerIndex)
        {
            if (OnLeft != null)
            {
                OnLeft(this, new PlayerIndexEventArgs(playerIndex));
                DLCAudioManager.Instance.PlaySound(LeftCue);
            }
        }

        /// <summary>
        /// Called when the menu entry is moved right
        /// </summary>
        public void OnEntryRight(PlayerIndex playerIndex)
        {
            if (OnRight != null)
            {
                OnRight(this, new PlayerIndexEventArgs(playerIndex));
                DLCAudioManager.Instance.PlaySound(RightCue);
            }
        }

        public override void SetPosition(Vector2 pos)
        {
            base.SetPosition(pos);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Colours are reapplied every frame, so changing the selected or unselected properties
            // takes effect on the next draw. ParentScreen must be set before the first draw.
            if (ParentScreen.CurrentSelectionIndex == MenuOrderIndex)
            {
                BackgroundColor = SelectedBackgroundColor;
                // Label is null when the size-only constructor was used.
                if (Label != null)
                {
                    Label.Tint = SelectedTextColor;
                    Label.TextDropShadowColor = SelectedTextShadowColor;
                }
            }
            else
            {
                BackgroundColor = UnselectedBackgroundColor;
                if (Label != null)
                {
                    Label.Tint = UnselectedTextColor;
                    Label.TextDropShadowColor = UnselectedTextShadowColor;
                }
            }

            base.Draw(gameTime, spriteBatch);
        }
    }
}
