/*
 * Factory helpers that build HUD widgets and menu entries with a shared look taken from ColorUtil:
 * centered text, bordered backgrounds and drop shadows. Each method constructs one element, styles
 * it through an object initializer and returns it without adding it to any container, so callers
 * handle placement and layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HUD;
using SpriteSheetRuntime;
using GameStateManagement;
using DLCLib.Screens;
using DLCLib.Input;


namespace DLCLib.HUD
{
    public class HUDUtil
    {

        public static HUDTextField CreateField(string labelStr, Vector2 labelSize, Vector2 fieldSize)
        {
            // Uses the screen manager's normal font, which is assigned only in
            // ScreenManager.LoadContent, so this overload needs that content loaded first.
            return CreateField(labelStr, labelSize, fieldSize, ScreenManager.Instance.FontNormal);
        }

        public static HUDTextField CreateField(string labelStr, Vector2 labelSize, Vector2 fieldSize, SpriteFont font)
        {
            // LabelText and FieldText use nested initializers without new, so they set properties
            // on the text objects the HUDTextField constructor already created rather than
            // replacing them. Only the label gets a tint and a text shadow color; the field keeps
            // its default tint.
            HUDTextField field = new HUDTextField(font, labelSize, labelStr, fieldSize, string.Empty, false)
            {
                LabelText =
                {
                    TextAlignment = HUDText.TextAlignmentEnum.Center,
                    Tint = ColorUtil.LabelTextColor,
                    BackgroundColor = ColorUtil.LabelBackgroundColor,

                    HasBorder = true,
                    BorderThickness = 2,
                    BorderColor = ColorUtil.LabelBorderColor,

                    HasDropShadow = true,
                    DropShadowColor = ColorUtil.LabelDropShadowColor,
                    DropShadowOffset = new Vector2(4),
                    TextDropShadowColor = ColorUtil.LabelTextDropShadowColor
                },
                FieldText =
                {
                    TextAlignment = HUDText.TextAlignmentEnum.Center,
                    BackgroundColor = ColorUtil.FieldBackgroundColor,

                    HasBorder = true,
                    BorderThickness = 2,
                    BorderColor = ColorUtil.FieldBorderColor,

                    HasDropShadow = true,
                    DropShadowColor = ColorUtil.FieldDropShadowColor,
                    DropShadowOffset = new Vector2(4),
                }
            };
            return field;
        }

        public static HUDText CreateText(SpriteFont font, int maxChars)
        {
            // maxChars goes to the HUDText constructor; ObjectiveListDisplay passes the exact
            // length of the string it then appends.
            HUDText text = new HUDText(font, maxChars)
            {
                TextAlignment = HUDText.TextAlignmentEnum.Center,
                Tint = ColorUtil.TextColor,
                HasTextDropShadow = true,
                TextDropShadowColor = ColorUtil.TextDropShadowColor
            };

            return text;
        }

        public static HUDButton CreateButton(Vector2 buttonSize, string textureName, string text, SpriteFont font, SpriteSheet spriteSheet)
        {
            // The image is looked up by name in the given sprite sheet and drawn from that sheet's
            // texture. The button's last color argument is Color.Transparent.
            HUDButton button = new HUDButton(buttonSize, font, text, spriteSheet.Texture, spriteSheet.SourceRectangle(textureName), Color.Transparent);

            return button;
        }

        public static DLCMenuEntry CreateDLCMenuEntry(SpriteFont font, string text, int menuOrderIndex, DLCMenuScreen parentScreen)
        {
            // Menu entries use a thicker border (3) and a larger shadow offset (10 on both axes)
            // than text fields (2 and 4), and no border color is set here.
            DLCMenuEntry entry = new DLCMenuEntry(font, text, menuOrderIndex)
            { 
                ParentScreen = parentScreen,
                BackgroundColor = ColorUtil.MenuEntryBackgroundColor,
                Tint = ColorUtil.MenuEntryUnselectedTextColor,

                HasBorder = true,
                BorderThickness = 3,

                HasDropShadow = true,
                DropShadowColor = ColorUtil.MenuEntryDropShadowColor,
                DropShadowOffset = new Vector2(10),
            };

            return entry;
        }

        public static KeybindMenuEntry CreateKeybindEntry(SpriteFont font, int menuOrderIndex, InputAction action, DLCMenuScreen parentScreen)
        {
            // Styled exactly like CreateDLCMenuEntry, so a change to the menu look must be made in
            // both places. The constructor takes the action instead of a text argument.
            KeybindMenuEntry entry = new KeybindMenuEntry(font, menuOrderIndex, action)
            {
                ParentScreen = parentScreen,
                BackgroundColor = ColorUtil.MenuEntryBackgroundColor,
                Tint = ColorUtil.MenuEntryUnselectedTextColor,

                HasBorder = true,
                BorderThickness = 3,

                HasDropShadow = true,
                DropShadowColor = ColorUtil.MenuEntryDropShadowColor,
                DropShadowOffset = new Vector2(10),
            };

            return entry;
        }
    }
}
