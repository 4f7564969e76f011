/*
 * Factory helpers that build HUD widgets pre-styled with the shared ColorUtil palette, so screens
 * get matching colors, borders and drop shadows without repeating the setup. Each method
 * constructs one control, configures it in an object initializer and returns it.
 */
using HUD;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GameStateManagement;
using DLCLib.Screens;

namespace DLCLib.HUD
{
    public class HUDUtil
    {
        /// <summary>
        /// Uses the screen manager's normal font, which is assigned in ScreenManager.LoadContent,
        /// so a call made before that load passes a null font.
        /// </summary>
        public static HUDTextField CreateField( string labelStr, Vector2 labelSize, Vector2 fieldSize )
        {
            return CreateField( labelStr, labelSize, fieldSize, ScreenManager.Instance.FontNormal );
        }

        public static HUDTextField CreateField( string labelStr, Vector2 labelSize, Vector2 fieldSize,
                                                SpriteFont font )
        {
            // LabelText = { ... } and FieldText = { ... } are nested member initializers that set
            // properties on objects the constructor already created. The field starts with empty
            // text, and only the label gets a tint and text shadow color. new Vector2(4) offsets
            // shadows by (4, 4).
            return new HUDTextField( font, labelSize, labelStr, fieldSize, string.Empty, false )
                {
                    LabelText =
                        {
                            BackgroundColor = ColorUtil.LabelBackgroundColor,
                            HasBorder = true,
                            BorderThickness = 2,
                            BorderColor = ColorUtil.LabelBorderColor,
                            HasDropShadow = true,
                            DropShadowColor = ColorUtil.LabelDropShadowColor,
                            DropShadowOffset = new Vector2( 4 ),
                            TextAlignment = HUDText.TextAlignmentEnum.Center,
                            Tint = ColorUtil.LabelTextColor,
                            TextDropShadowColor = ColorUtil.LabelTextDropShadowColor
                        },
                    FieldText =
                        {
                            BackgroundColor = ColorUtil.FieldBackgroundColor,
                            HasBorder = true,
                            BorderThickness = 2,
                            BorderColor = ColorUtil.FieldBorderColor,
                            HasDropShadow = true,
                            DropShadowColor = ColorUtil.FieldDropShadowColor,
                            DropShadowOffset = new Vector2( 4 ),
                            TextAlignment = HUDText.TextAlignmentEnum.Center
                        },
                };
        }

        public static HUDText CreateText( SpriteFont font, int maxChars )
        {
            // Centers the text and enables its text drop shadow; maxChars goes straight to the
            // HUDText constructor.
            return new HUDText( font, maxChars )
                {
                    TextAlignment = HUDText.TextAlignmentEnum.Center,
                    Tint = ColorUtil.TextColor,
                    HasTextDropShadow = true,
                    TextDropShadowColor = ColorUtil.TextDropShadowColor,
                };
        }

        public static HUDButton CreateButton( Vector2 buttonSize, string textureName, string text,
                                              SpriteFont font, SpriteSheetRuntime.SpriteSheet spriteSheet )
        {
            // Draws from the sheet's shared texture, cropped to the source rectangle looked up by
            // textureName.
            return new HUDButton( buttonSize, font, text, spriteSheet.Texture,
                                  spriteSheet.SourceRectangle( textureName ), Color.Transparent);
               
        }

        public static DLCMenuEntry CreateDLCMenuEntry( SpriteFont font, string text, int menuOrderIndex, 
            DLCMenuScreen parentScreen )
        {
            // Uses a heavier style than the fields, with border 3 and shadow offset (10, 10), and
            // starts with the unselected text color.
            return new DLCMenuEntry( font, text, menuOrderIndex )
                {
                    ParentScreen = parentScreen,
                    BackgroundColor = ColorUtil.MenuEntryBackgroundColor,
                    Tint = ColorUtil.MenuEntryUnselectedTextColor,
                    HasBorder = true,
                    BorderThickness = 3,
                    HasDropShadow = true,
                    DropShadowColor = ColorUtil.MenuEntryDropShadowColor,
                    DropShadowOffset = new Vector2( 10 )
                };
        }
    }
}
