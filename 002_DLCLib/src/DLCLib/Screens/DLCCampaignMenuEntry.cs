/*
 * A menu card showing one campaign's icon, name and description. The constructor styles the card
 * and places the icon at the left, with a vertical stack of name and description to its right. It
 * then calls SetData, which fills both texts trimmed to TEXT_SIZE and lays the card out again.
 * Each Draw recolours the texts depending on whether the parent screen's selection index equals
 * this entry's MenuOrderIndex, then hands drawing to the base.
 */
using DLCDataTypes;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using System.Linq;

namespace DLCLib.Screens
{
    public class DLCCampaignMenuEntry : DLCMenuEntry
    {
        protected HUDIcon campaignIcon;
        protected HUDContainer textContainer;
        protected HUDText campaignName;
        protected HUDText campaignDescription;
        protected SpriteSheet spriteSheet;

        /// <summary>
        /// Card size; the 192x144 icon fits inside its 160 height.
        /// </summary>
        protected static Vector2 SIZE = new Vector2(800f, 160f);
        /// <summary>
        /// Width both text lines are trimmed to, and also the width of the stack container.
        /// </summary>
        protected static float TEXT_SIZE = 580f;

        public DLCCampaignMenuEntry(SpriteFont nameFont, SpriteFont descriptionFont, SpriteSheet spriteSheet, CampaignMetaData campaignMetaData, int menuOrder, DLCMenuScreen parentScreen)
            : base(nameFont, string.Empty, menuOrder)
        {
            this.spriteSheet = spriteSheet;
            ParentScreen = parentScreen;

            // Runs before any AddElement call below, so the icon and text container are added
            // after it.
            ClearElements();
            SetSize(SIZE);
            BackgroundColor = DLCLib.HUD.ColorUtil.DLCPackBackground;
            SelectedBackgroundColor = DLCLib.HUD.ColorUtil.StoreTabSelected;
            UnselectedBackgroundColor = DLCLib.HUD.ColorUtil.DLCPackBackground;
            HasBorder = true;
            BorderThickness = 3f;
            BorderColor = DLCLib.HUD.ColorUtil.DLCPackBorder;
            HasDropShadow = true;
            DropShadowColor = DLCLib.HUD.ColorUtil.DropShadowColor;
            DropShadowOffset = new Vector2(6f);

            campaignIcon = new HUDIcon(new Vector2(192f, 144f));
            campaignIcon.Texture = spriteSheet.Texture;

            // The height of a "W" serves as one line of this font, giving the text box its height.
            Vector2 nameSize = nameFont.MeasureString("W");
            campaignName = new HUDText(nameFont, new Vector2(TEXT_SIZE, nameSize.Y));
            // This is only a starting colour, since Draw sets it again on every frame.
            campaignName.Tint = DLCLib.HUD.ColorUtil.DLCPackNameSelectedText;
            campaignName.HasTextDropShadow = true;
            campaignName.TextDropShadowColor = DLCLib.HUD.ColorUtil.DLCPackNameSelectedTextShadow;
            Vector2 descriptionSize = descriptionFont.MeasureString("W");
            campaignDescription = new HUDText(descriptionFont, new Vector2(TEXT_SIZE, descriptionSize.Y));
            campaignDescription.Tint = DLCLib.HUD.ColorUtil.DLCPackNameSelectedText;
            campaignDescription.HasTextDropShadow = true;
            campaignDescription.TextDropShadowColor = DLCLib.HUD.ColorUtil.DLCPackNameSelectedTextShadow;
            textContainer = new HUDStackContainer(new Vector2(TEXT_SIZE, 140f), stackVertically: true);

            AddElement(campaignIcon, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft, HorizontalPad = 5f, AllowOutsideSafeArea = true });
            textContainer.AddElement(campaignName, new AlignmentConstraints() { AlignmentType = Alignment.Left });
            textContainer.AddElement(campaignDescription, new AlignmentConstraints() { AlignmentType = Alignment.Left, VerticalPad = 10f }); 
            // The horizontal pad is 5 + 192 + 10 = 207, which leaves a 10-unit gap after the icon;
            // 207 + 580 = 787 still fits inside the 800-wide card.
            AddElement(textContainer, new AlignmentConstraints() { AlignmentType = Alignment.CenterLeft, HorizontalPad = 5f + campaignIcon.Size.X + 10f, AllowOutsideSafeArea = true, VerticalPad = 10f });

            SetData(campaignMetaData);
        }

        /// <summary>
        /// Can be called again to show another campaign in the same entry; both strings are cleared
        /// first so old text is not appended to.
        /// </summary>
        public void SetData(CampaignMetaData campaignMetaData)
        {
            campaignIcon.SourceRectangle = spriteSheet.SourceRectangle(campaignMetaData.IconName);
            campaignName.ClearString();
            campaignDescription.ClearString();

            // Text is trimmed to 580 units. Each HUDText is then resized to its measured string so
            // the stack container spaces the lines by their real size. Layout runs last, after
            // both sizes are known.
            string trimmedTitle = TextUtil.FitStringToWidth(campaignName.Font, campaignMetaData.Name, TEXT_SIZE);
            campaignName.Append(trimmedTitle);
            campaignName.SetSize(campaignName.MeasureString());

            string trimmedMessage = TextUtil.FitStringToWidth(campaignDescription.Font, campaignMetaData.Description, TEXT_SIZE);
            campaignDescription.Append(trimmedMessage);
            campaignDescription.SetSize(campaignDescription.MeasureString());
            Layout();
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // The selection is compared on every frame, so the colours follow the cursor without
            // any extra notification.
            if (ParentScreen.CurrentSelectionIndex == MenuOrderIndex)
            {
                campaignName.Tint = DLCLib.HUD.ColorUtil.DLCPackNameSelectedText;
                campaignName.TextDropShadowColor = DLCLib.HUD.ColorUtil.DLCPackNameSelectedTextShadow;
                campaignDescription.Tint = DLCLib.HUD.ColorUtil.DLCPackNameSelectedText;
                campaignDescription.TextDropShadowColor = DLCLib.HUD.ColorUtil.DLCPackNameSelectedTextShadow;
            }
            else
            {
                campaignName.Tint = DLCLib.HUD.ColorUtil.DLCPackNameUnselectedText;
                campaignName.TextDropShadowColor = DLCLib.HUD.ColorUtil.DLCPackNameUnselectedTextShadow;
                campaignDescription.Tint = DLCLib.HUD.ColorUtil.DLCPackNameUnselectedText;
                campaignDescription.TextDropShadowColor = DLCLib.HUD.ColorUtil.DLCPackNameUnselectedTextShadow;
            }
            base.Draw(gameTime, spriteBatch);
        }
    }
}
