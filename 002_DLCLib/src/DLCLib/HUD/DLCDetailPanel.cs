/*
 * A vertical store panel for one DLC pack, showing its image, name and description, a price row
 * that compares the cost with the player's coins, and a purchase button. The constructor builds
 * every element once and stacks them. SetData then refills text, colors and visibility for the
 * given pack, rebuilds the button through SetupPurchaseContainer, and calls Layout. The button
 * shows either a gamepad icon or a keyboard key label, whichever input is active when it is
 * rebuilt. It shows text alone for purchased packs other than "hdbrown".
 */
using Core;
using DLCLib.DLC;
using SpriteSheetRuntime;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.HUD
{
    public class DLCDetailPanel : HUDStackContainer
    {
        protected HUDStackContainer detailsContainer;
        protected HUDIcon image;
        protected HUDText nameText;
        protected HUDText descriptionText;
        protected HUDContainer priceContainer;
        protected HUDText priceText;
        protected HUDIcon priceCoinIcon;
        protected HUDText priceCoinAmountText;
        protected HUDText playerCoinText;
        protected HUDIcon playerCoinIcon;
        protected HUDText playerCoinAmountText;
        protected HUDStackContainer purchaseContainer;
        protected HUDIcon buttonIcon;
        protected HUDKeyText keyText;
        protected HUDText purchaseText;
        protected SpriteSheet spriteSheet;
        /// <summary>
        /// Chooses which inventory counter SetData reads: BossCoins when true, Coins otherwise.
        /// </summary>
        protected bool useBossCoins;

        public DLCDetailPanel(Vector2 size, SpriteFont descriptionFont, SpriteSheet spriteSheet, bool useBossCoins)
            : base(size, true)
        {
            this.useBossCoins = useBossCoins;

            BackgroundColor = ColorUtil.StoreDetailPanelBackground;
            this.spriteSheet = spriteSheet;
            // The measured height of "W" serves as the row height for the name, the description
            // (six rows) and the purchase text.
            var characterHeight = descriptionFont.MeasureString("W");

            // The sprite sheet texture is set here, but the source rectangle is set per pack in
            // SetData.
            image = new HUDIcon(new Vector2(300, 200));
            image.Texture = spriteSheet.Texture;

            nameText = new HUDText(descriptionFont, new Vector2(size.X * 0.9f, characterHeight.Y));
            nameText.TextAlignment = HUDText.TextAlignmentEnum.Center;
            nameText.Tint = ColorUtil.DLCPackDetailNameText;
            nameText.TextDropShadowColor = ColorUtil.DLCPackDetailNameTextShadow;
            nameText.HasTextDropShadow = true;
            nameText.BackgroundColor = ColorUtil.DLCPackDetailNameBackground;
            nameText.BorderColor = ColorUtil.StoreBorder;
            nameText.BorderThickness = 3;
            nameText.HasBorder = true;

            int numRows = 6;
            descriptionText = new HUDText(descriptionFont, new Vector2(size.X * 0.9f, characterHeight.Y * numRows));
            descriptionText.Tint = ColorUtil.DLCPackDescriptionText;
            descriptionText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            descriptionText.HasTextDropShadow = true;

            // StretchToFitContents runs after all three children are added, so it sees the final
            // contents of the details column.
            detailsContainer = new HUDStackContainer(new Vector2(size.X, size.Y * 0.85f), true);
            detailsContainer.AddElement(image, new AlignmentConstraints { AlignmentType = Alignment.Center });
            detailsContainer.AddElement(nameText, new AlignmentConstraints { AlignmentType = Alignment.Center });
            detailsContainer.AddElement(descriptionText, new AlignmentConstraints { AlignmentType = Alignment.Center, VerticalPad = 5});
            detailsContainer.StretchToFitContents();

            // The row width matches the description text so the columns line up. It is 32 tall to
            // fit the 32x32 coin icons.
            priceContainer = new HUDStackContainer(new Vector2(descriptionText.Size.X, 32), false);

            priceCoinIcon = new HUDIcon(new Vector2(32, 32));
            priceCoinIcon.Texture = spriteSheet.Texture;
            priceCoinIcon.SourceRectangle = spriteSheet.SourceRectangle("hud_coin");

            playerCoinIcon = new HUDIcon(new Vector2(32, 32));
            playerCoinIcon.Texture = spriteSheet.Texture;
            playerCoinIcon.SourceRectangle = spriteSheet.SourceRectangle("hud_coin");

            // After "Price:" is appended, the element is sized to its measured string, so the
            // label takes exactly its text width in the row.
            priceText = new HUDText(descriptionFont, 7);
            priceText.Tint = ColorUtil.DLCPackDescriptionText;
            priceText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            priceText.HasTextDropShadow = true;
            priceText.Append("Price:");
            priceText.SetSize(priceText.MeasureString());

            // This is the max price amount that we'll ever print so it is the size we set it up
            // We don't resize it when the price changes.
            priceCoinAmountText = new HUDText(descriptionFont, 4);
            priceCoinAmountText.Tint = ColorUtil.DLCPackDescriptionText;
            priceCoinAmountText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            priceCoinAmountText.HasTextDropShadow = true;

            playerCoinText = new HUDText(descriptionFont, 7);
            playerCoinText.Tint = ColorUtil.DLCPackDescriptionText;
            playerCoinText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            playerCoinText.HasTextDropShadow = true;
            playerCoinText.Append("Your Coins:");
            playerCoinText.SetSize(playerCoinText.MeasureString());

            // The 999 appended below is cleared and replaced by the real count each time SetData
            // runs.
            playerCoinAmountText = new HUDText(descriptionFont, 3);
            playerCoinAmountText.Tint = ColorUtil.DLCPackDescriptionText;
            playerCoinAmountText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            playerCoinAmountText.HasTextDropShadow = true;
            
            // Max possible number of our own coins is 999
            playerCoinAmountText.AppendLong(999);

            // Elements go left to right in the order they are added: price label, coin icon,
            // amount, then a 15px gap before the same triple for the player's coins.
            priceContainer.AddElement(priceText, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft });
            priceContainer.AddElement(priceCoinIcon, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft, HorizontalPad = 5});
            priceContainer.AddElement(priceCoinAmountText, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft, HorizontalPad = 3});
            priceContainer.AddElement(playerCoinText, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft, HorizontalPad = 15});
            priceContainer.AddElement(playerCoinIcon, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft, HorizontalPad = 5});
            priceContainer.AddElement(playerCoinAmountText, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft, HorizontalPad = 3});

            buttonIcon = new HUDIcon(new Vector2(32, 32));
            // The icon comes from the current scene's HUD sprite sheet rather than the spriteSheet
            // argument, so a current scene must exist when the panel is constructed.
            buttonIcon.Texture = Singleton<SceneManager>.Instance.CurrentScene.HUDManager.SpriteSheet.Texture;
            buttonIcon.SourceRectangle = Singleton<SceneManager>.Instance.CurrentScene.HUDManager.SpriteSheet.SourceRectangle("button_a");

            // Keyboard counterpart of buttonIcon. SetupPurchaseContainer shows one or the other.
            keyText = new HUDKeyText(descriptionFont, Input.InputAction.Action);

            purchaseText = new HUDText(descriptionFont, new Vector2(size.X * 0.8f, characterHeight.Y));
            purchaseText.Tint = ColorUtil.DLCPackDescriptionText;
            purchaseText.TextDropShadowColor = ColorUtil.DLCPackDescriptionTextShadow;
            purchaseText.HasTextDropShadow = true;
            purchaseText.Append("Purchase");
            purchaseText.SetSize(purchaseText.MeasureString());

            // Width is icon plus text plus the 20 and 5 pads and a trailing 20. For example, a
            // 32px icon and 100px text give 32+100+45 = 177. SetupPurchaseContainer recomputes
            // this size anyway.
            purchaseContainer = new HUDStackContainer(new Vector2(buttonIcon.Size.X + purchaseText.Size.X + 20 + 5 + 20, 40), false);
            purchaseContainer.BackgroundColor = ColorUtil.PurchaseButtonBackground;
            purchaseContainer.BorderColor = ColorUtil.PurchaseButtonBorder;
            purchaseContainer.BorderThickness = 3;
            purchaseContainer.HasBorder = true;
            // Starts in the not-purchased layout, so the button shows its input prompt even before
            // SetData is called.
            SetupPurchaseContainer(false);

            // Stacking order is details, then price row, then button.
            AddElement(detailsContainer, new AlignmentConstraints { AlignmentType = Alignment.Center, VerticalPad = 5 });
            AddElement(priceContainer, new AlignmentConstraints { AlignmentType = Alignment.Center, VerticalPad = 14 });
            AddElement(purchaseContainer, new AlignmentConstraints { AlignmentType = Alignment.Center, VerticalPad = 7 });
        }

        /// <summary>
        /// Empties the button and refills it. It reads IsUsingGamepad at call time, so a change of
        /// input device shows up only when the constructor or SetData calls this again. The sizes
        /// depend on purchaseText.Size, so that text must already be set and resized.
        /// </summary>
        private void SetupPurchaseContainer(bool alreadyPurchased)
        {
            purchaseContainer.ClearElements();

            bool usingGamepad = Input.DLCInputManager.Instance.IsUsingGamepad;

            if (alreadyPurchased)
            {
                purchaseContainer.AddElement(purchaseText, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = 5 });
                // Purchased: text only, with 5px on each side. A 150px text gives a 160px button.
                purchaseContainer.SetSize(new Vector2(purchaseText.Size.X + 5 + 5, 40));
            }
            else
            {
                // Not purchased: prompt first, then text, with the same 20 + 5 + 20 padding as in
                // the constructor.
                if (usingGamepad)
                {
                    purchaseContainer.AddElement(buttonIcon, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = 20 });
                }
                else
                {
                    purchaseContainer.AddElement(keyText, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = 20 });
                }

                purchaseContainer.AddElement(purchaseText, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = 5 });

                if (usingGamepad)
                {
                    purchaseContainer.SetSize(new Vector2(buttonIcon.Size.X + purchaseText.Size.X + 20 + 5 + 20, 40));
                }
                else
                {
                    // The key label's own width replaces the 32px icon width. This matters if the
                    // key name is wider than the icon.
                    purchaseContainer.SetSize(new Vector2(keyText.Size.X + purchaseText.Size.X + 20 + 5 + 20, 40));
                }
            }
        }

        /// <summary>
        /// Overwrites every pack-specific field, because the same panel is reused for different
        /// packs. It ends with Layout so that new sizes and visibility take effect.
        /// </summary>
        public void SetData(DLCLib.DLC.DLCPack dlc)
        {
            image.SourceRectangle = spriteSheet.SourceRectangle(dlc.Data.ImageName);

            nameText.ClearString();
            nameText.Append(dlc.Data.DisplayName);

            descriptionText.ClearString();
            string descriptionString = dlc.Data.Description;
            // Whether the "canadian" pack is purchased decides which refund sentence is appended.
            // With it, the sentence ends in ", sorry."
            if (Singleton<DLCManager>.Instance.IsPurchased("canadian", false))
            {
                descriptionString += " There are no refunds for this item, sorry.";
            }
            else
            {
                descriptionString += " There are no refunds for this item.";
            }
            // Wrapping runs after the suffix is appended, so the refund sentence is fitted to the
            // box width along with the description.
            descriptionString = TextUtil.FitStringToWidth(descriptionText.Font, descriptionString, descriptionText.Size.X);
            descriptionText.Append(descriptionString);

            // The coin count is read once per call. The displayed numbers do not follow later
            // inventory changes until SetData runs again.
            int playerCoins = useBossCoins ? Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.BossCoins : Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.Coins;
            
            // We need to check if the player can afford it to adjust the coin numbers color
            priceCoinAmountText.ClearString();
            priceCoinAmountText.AppendLong(dlc.Data.Cost);
            // Equal counts as affordable. With a cost of 50 and 50 coins, the price uses the
            // can-afford color.
            if (playerCoins >= dlc.Data.Cost)
            {
                priceCoinAmountText.Tint = ColorUtil.PriceCanAffordText;
            }
            else
            {
                priceCoinAmountText.Tint = ColorUtil.PriceCannotAffordText;
            }

            // Set player coins
            playerCoinAmountText.ClearString();
            playerCoinAmountText.AppendLong(playerCoins);
            
            purchaseText.ClearString();
            // Three outcomes: a purchased "hdbrown" pack stays an active "Toggle" button with its
            // prompt; any other purchased pack hides the price row and shows an inactive "Already
            // Purchased" label; an unpurchased pack shows the price row and an active "Purchase"
            // button.
            if (dlc.State == DLCPackStateEnum.Purchased)
            {
                if (dlc.Data.Name.Equals("hdbrown"))
                {
                    purchaseContainer.BackgroundColor = ColorUtil.StoreTabSelected;
                    purchaseText.Tint = ColorUtil.DLCPackNameSelectedText;
                    purchaseText.TextDropShadowColor = ColorUtil.DLCPackNameSelectedTextShadow;
                    purchaseText.Append("Toggle");
                    // The text is resized before SetupPurchaseContainer, because the button width
                    // is computed from purchaseText.Size.
                    purchaseText.SetSize(purchaseText.MeasureString());

                    SetupPurchaseContainer(false);
                }
                else
                {
                    // Hidden here and shown again in the unpurchased branch.
                    priceContainer.Visible = false;
                    purchaseContainer.BackgroundColor = ColorUtil.StoreTabUnselected;
                    purchaseText.Tint = ColorUtil.DLCPackNameUnselectedText;
                    purchaseText.TextDropShadowColor = ColorUtil.DLCPackNameUnselectedTextShadow;
                    purchaseText.Append("Already Purchased");
                    purchaseText.SetSize(purchaseText.MeasureString());

                    SetupPurchaseContainer(true);
                }
            }
            else
            {
                // Restores the price row in case a purchased pack hid it on an earlier call.
                priceContainer.Visible = true;

                purchaseContainer.BackgroundColor = ColorUtil.StoreTabSelected;
                purchaseText.Tint = ColorUtil.DLCPackNameSelectedText;
                purchaseText.TextDropShadowColor = ColorUtil.DLCPackNameSelectedTextShadow;
                purchaseText.Append("Purchase");
                purchaseText.SetSize(purchaseText.MeasureString());

                SetupPurchaseContainer(false);
            }

            // Runs last so positions reflect the resized text, rebuilt button and changed
            // visibility.
            Layout();
        }
    }
}
