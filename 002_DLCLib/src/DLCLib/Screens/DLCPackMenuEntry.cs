/*
 * Renders one downloadable pack as a fixed-size, bordered store row. The left side holds a
 * 64-pixel pack icon and the fitted display name, and the right side holds a coin icon and the
 * pack's cost. The constructor discards the centred label made by the base constructor, builds the
 * row from the shared sprite sheet, then calls SetData. SetData can be called again later to swap
 * in another pack's icon and name and redo the layout. Draw picks the name and cost colours by
 * comparing the parent screen's current selection index with this entry's order index, then leaves
 * the background colour to the base Draw.
 */
using DLCLib.DLC;
using DLCLib.HUD;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace DLCLib.Screens
{
    public class DLCPackMenuEntry : DLCMenuEntry
    {
        /// <summary>
        /// Replaces the text-measured size that the base constructor gave the container.
        /// </summary>
        protected static Vector2 SIZE = new Vector2(475, 80);
        /// <summary>
        /// Width in pixels that the pack name is fitted to, so it stays clear of the coin and cost
        /// on the right.
        /// </summary>
        protected static float PACK_NAME_SIZE = 275f;

        public DLCPack Pack { get; protected set; }

        protected HUDIcon packIcon;
        protected HUDText packName;
        protected HUDIcon coinIcon;
        protected HUDText coinAmountText;

        protected SpriteSheet spriteSheet;

        /// <summary>
        /// Initializes the DLCPackMenuEntry.
        /// </summary>
        /// <param name="font">The font to use for text</param>
        /// <param name="spriteSheet">The spritesheet used to render information</param>
        /// <param name="pack">The pack to get information from.</param>
        /// <param name="menuOrder">The menu order index for all entries</param>
        public DLCPackMenuEntry(SpriteFont font, SpriteSheet spriteSheet, DLCPack pack, int menuOrder)
            : base(font, string.Format("[{0}] {1} - ${2}", pack.State, pack.Data.Name, pack.Data.Cost), menuOrder)
        {
            Pack = pack;
            this.spriteSheet = spriteSheet;

            // Clears the base default select cue, so OnSelected passes null instead of
            // "menu_select" to the audio manager.
            SelectCue = null;

            ClearElements();	// Remove the text added by the parent container's constructor.
            SetSize(SIZE);
            BackgroundColor = ColorUtil.DLCPackBackground;
            // The base Draw switches between these two backgrounds each frame, so BackgroundColor
            // set just above only matters until the first draw.
            SelectedBackgroundColor = ColorUtil.StoreTabSelected;
            UnselectedBackgroundColor = ColorUtil.DLCPackBackground;
            HasBorder = true;
            BorderThickness = 3f;
            BorderColor = ColorUtil.DLCPackBorder;

            packIcon = new HUDIcon(new Vector2(64));
            // The coin icon below narrows its source rectangle right away, but the pack icon's is
            // narrowed only later, in SetData.
            packIcon.Texture = spriteSheet.Texture;	// This sets the source rectangle to the whole spritesheet.

            // The height of "W" is used as one line's height, so the name box is one line tall and
            // 275 pixels wide.
            Vector2 fontSize = font.MeasureString("W");
            packName = new HUDText(font, new Vector2(PACK_NAME_SIZE, fontSize.Y));
            packName.Tint = ColorUtil.DLCPackNameSelectedText;
            packName.HasTextDropShadow = true;
            packName.TextDropShadowColor = ColorUtil.DLCPackNameSelectedTextShadow;

            coinIcon = new HUDIcon(new Vector2(32));
            coinIcon.Texture = spriteSheet.Texture;
            coinIcon.SourceRectangle = spriteSheet.SourceRectangle("hud_coin");
            // The cost is appended once here and is not touched again by SetData.
            coinAmountText = new HUDText(font, 3);
            coinAmountText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            coinAmountText.Tint = ColorUtil.DLCPackDescriptionText;
            coinAmountText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            coinAmountText.HasTextDropShadow = true;
            coinAmountText.AppendLong(pack.Data.Cost);

            AddElement(packIcon, new AlignmentConstraints()
            {
                AlignmentType = Alignment.CenterLeft,
                HorizontalPad = 5.0f
            });

            // Pad of 5 + 64 + 10 = 79 pixels puts the name 10 pixels to the right of the icon.
            AddElement(packName, new AlignmentConstraints()
            {
                AlignmentType = Alignment.CenterLeft,
                HorizontalPad = 5.0f + packIcon.Size.X + 10.0f
            });

            // A negative pad of 5 + the cost text width + 5 places the coin icon just left of the
            // cost text, with a 5-pixel gap between them.
            AddElement(coinIcon, new AlignmentConstraints()
            {
                AlignmentType = Alignment.CenterRight,
                HorizontalPad = -(5.0f + coinAmountText.Size.X + 5.0f)
            });

            AddElement(coinAmountText, new AlignmentConstraints()
            {
                AlignmentType = Alignment.CenterRight,
                HorizontalPad = -5.0f
            });

            SetData(pack);
        }

        /// <summary>
        /// Sets the data used by the entry and refreshes the screen with the new data.
        /// </summary>
        /// <param name="pack">The pack of data to use</param>
        public void SetData(DLCPack pack)
        {
            // Note: Changing thumbnails will work naturally within the screen rendering.
            packIcon.SourceRectangle = spriteSheet.SourceRectangle(pack.Data.IconName);

            packName.ClearString();
            // Fits the display name into the same 275 pixels that the name box was built with.
            string fittedString = TextUtil.FitStringToWidth(packName.Font, pack.Data.DisplayName, PACK_NAME_SIZE);
            packName.Append(fittedString);
            // Shrinks the box to the fitted text, so the centre-left alignment uses its real size.
            packName.SetSize(packName.MeasureString());

            // Reapplies the constraints, because the name size may have changed.
            Layout();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // ParentScreen must be assigned before the first draw, or reading its selection index
            // throws.
            if (ParentScreen.CurrentSelectionIndex == MenuOrderIndex)
            {
                packName.Tint = ColorUtil.DLCPackNameSelectedText;
                packName.TextDropShadowColor = ColorUtil.DLCPackNameSelectedTextShadow;
                coinAmountText.Tint = ColorUtil.DLCPackNameSelectedText;
                coinAmountText.TextDropShadowColor = ColorUtil.DLCPackNameSelectedTextShadow;
            }
            else
            {
                packName.Tint = ColorUtil.DLCPackNameUnselectedText;
                packName.TextDropShadowColor = ColorUtil.DLCPackNameUnselectedTextShadow;
                coinAmountText.Tint = ColorUtil.DLCPackNameUnselectedText;
                coinAmountText.TextDropShadowColor = ColorUtil.DLCPackNameUnselectedTextShadow;
            }

            base.Draw(gameTime, spriteBatch);
        }
    }
}
