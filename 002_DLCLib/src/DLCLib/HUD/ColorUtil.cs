/*
 * Holds the game's palette as public, non-readonly static fields plus one swappable ColorScheme
 * instance; nothing here computes anything, and readers take the values when they use them.
 * Because the fields are mutable, assigning one changes what every later reader gets. A few RGB
 * triples recur throughout, such as (60, 40, 25), (250, 240, 205), (200, 185, 150) and (255, 200,
 * 40), so a family of elements shares a look by sharing these values.
 */
using Microsoft.Xna.Framework;

namespace DLCLib.HUD
{
    /// <summary>
    /// The colours every HUD element and screen takes its look from.
    /// </summary>
    public static class ColorUtil
    {
        /// <summary>
        /// The shared light and dark colours of panels and key captions.
        /// </summary>
        public class ColorScheme
        {
            /// <summary>
            /// These are instance fields, so a different ColorScheme object can be built and
            /// assigned to CurrentScheme to change them all at once.
            /// </summary>
            public Color LightBackground = new Color(250, 240, 205);
            public Color DarkBorder = new Color(60, 40, 25);
            /// <summary>
            /// The text colour equals DarkBorder, giving dark text on LightBackground.
            /// </summary>
            public Color LightText = new Color(60, 40, 25);
            public Color LightTextShadow = new Color(200, 185, 150);
        }

        /// <summary>
        /// LoadingDisplay reads CurrentScheme.DarkBorder when it builds its bar, so a scheme
        /// assigned after that point does not reach an already built display.
        /// </summary>
        public static ColorScheme CurrentScheme = new ColorScheme();

        public static Color TextColor = Color.White;
        public static Color TextDropShadowColor = Color.Black;
        /// <summary>
        /// An alpha of 128 out of 255 makes these shadows about half transparent, so the scene
        /// shows through beneath them.
        /// </summary>
        public static Color DropShadowColor = new Color(0, 0, 0, 128);
        public static Color BorderColor = new Color(60, 40, 25);
        public static Color VersionTextColor = Color.LightGray;
        public static Color VersionTextDropShadowColor = Color.Black;

        public static Color LabelTextColor = Color.White;
        public static Color LabelTextDropShadowColor = Color.Black;
        /// <summary>
        /// Labels use dark backgrounds with white text, while fields below invert this with the
        /// scheme's light values; these are separate static copies, so changing CurrentScheme does
        /// not change them.
        /// </summary>
        public static Color LabelBackgroundColor = new Color(60, 40, 25);
        public static Color LabelBorderColor = Color.Black;
        public static Color LabelDropShadowColor = new Color(0, 0, 0, 128);
        public static Color FieldTextColor = new Color(60, 40, 25);
        public static Color FieldTextDropShadowColor = new Color(200, 185, 150);
        public static Color FieldBackgroundColor = new Color(250, 240, 205);
        public static Color FieldBorderColor = Color.Black;
        public static Color FieldDropShadowColor = new Color(0, 0, 0, 128);

        public static Color MenuEntryBackgroundColor = new Color(60, 40, 25);
        /// <summary>
        /// A selected entry turns gold with dark text; an unselected one keeps the dark background
        /// with white text.
        /// </summary>
        public static Color MenuEntrySelectedBackgroundColor = new Color(255, 200, 40);
        public static Color MenuEntrySelectedTextColor = new Color(60, 40, 25);
        public static Color MenuEntrySelectedTextDropShadowColor = new Color(255, 240, 170);
        public static Color MenuEntryUnselectedTextColor = Color.White;
        public static Color MenuEntryUnselectedTextDropShadowColor = Color.Black;
        public static Color MenuEntryDropShadowColor = new Color(0, 0, 0, 128);

        public static Color CoinText = new Color(255, 220, 60);
        public static Color CoinTextShadow = Color.Black;
        public static Color KeyCalloutBackground = new Color(250, 240, 205);
        /// <summary>
        /// Alpha 220 here and 230 for notifications leave these panels slightly see-through over
        /// the scene.
        /// </summary>
        public static Color ButtonCalloutBackground = new Color(60, 40, 25, 220);
        public static Color ButtonCalloutBorder = Color.Black;
        public static Color ButtonCalloutDropShadow = new Color(0, 0, 0, 128);
        public static Color ButtonCalloutText = Color.White;
        public static Color ButtonCalloutTextShadow = Color.Black;
        public static Color SignCalloutBackground = new Color(190, 140, 80);
        public static Color SignCalloutBorder = new Color(90, 60, 30);
        public static Color SignCalloutDropShadow = new Color(0, 0, 0, 128);
        public static Color SignCalloutText = Color.White;
        public static Color SignCalloutTextShadow = Color.Black;
        public static Color NotificationBackground = new Color(60, 40, 25, 230);
        public static Color NotificationBorder = new Color(255, 200, 40);
        public static Color NotificationDropShadow = new Color(0, 0, 0, 128);
        public static Color NotificationText = Color.White;
        public static Color NotificationTextShadow = Color.Black;

        public static Color StoreBackground = new Color(250, 240, 205);
        public static Color StoreBorder = new Color(60, 40, 25);
        public static Color StoreTitleBackground = new Color(255, 200, 40);
        public static Color StoreTabSelected = new Color(255, 200, 40);
        public static Color StoreTabUnselected = new Color(200, 185, 150);
        public static Color StoreDetailPanelBackground = new Color(235, 220, 180);
        public static Color DLCPackBackground = new Color(200, 185, 150);
        public static Color DLCPackBorder = new Color(60, 40, 25);
        public static Color DLCPackNameSelectedText = Color.White;
        public static Color DLCPackNameSelectedTextShadow = Color.Black;
        public static Color DLCPackNameUnselectedText = new Color(60, 40, 25);
        public static Color DLCPackNameUnselectedTextShadow = new Color(235, 220, 180);
        public static Color DLCPackDescriptionText = new Color(60, 40, 25);
        public static Color DLCPackDescriptionTextShadow = new Color(235, 220, 180);
        public static Color DLCPackDetailNameBackground = new Color(255, 200, 40);
        public static Color DLCPackDetailNameText = Color.White;
        public static Color DLCPackDetailNameTextShadow = Color.Black;
        /// <summary>
        /// A green and red pair, one per affordability case, for the price text.
        /// </summary>
        public static Color PriceCanAffordText = new Color(30, 130, 30);
        public static Color PriceCannotAffordText = new Color(190, 30, 30);
        public static Color PurchaseButtonBackground = new Color(255, 200, 40);
        public static Color PurchaseButtonBorder = new Color(60, 40, 25);

        public static Color AwardmentBackground = new Color(250, 240, 205);
        public static Color AwardmentBorder = new Color(60, 40, 25);
        public static Color AwardmentDetailBackground = new Color(235, 220, 180);
        public static Color AwardmentText = new Color(60, 40, 25);
        public static Color AwardmentTextShadow = new Color(250, 240, 205);
        /// <summary>
        /// A white tint leaves a drawn texture's own colours unchanged, since SpriteBatch
        /// multiplies each pixel by the tint.
        /// </summary>
        public static Color AwardmentAwardedTint = Color.White;

        /// <summary>
        /// Two close browns, one lighter and one darker, for leaderboard backgrounds.
        /// </summary>
        public static Color LeaderboardLightBackground = new Color(110, 80, 50);
        public static Color LeaderboardDarkBackground = new Color(80, 55, 35);
    }
}
