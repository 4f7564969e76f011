using System;
using DLCLib.HUD;
using DLCLib.Input;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace DLCLib.Screens
{
    /// <summary>
    /// Row of input hints for a menu, in left, center, right order: the first gamepad button's
    /// picture, or the first key on a keyboard, followed by the input's label. The row takes the size
    /// of its hints; screens show and hide it themselves.
    /// </summary>
    public class MenuInputPanel : HUDStackContainer
    {
        public MenuInputPanel(Vector2 size)
            : base(size, false)
        {
        }

        public void SetInputs(MenuInput left, MenuInput center, MenuInput right)
        {
            ClearElements();
            foreach (MenuInput input in new MenuInput[] { left, center, right })
            {
                if (input != null)
                {
                    AddElement(CreateHint(input), new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 20 });
                }
            }
            StretchToFitContents();
            Layout();
        }

        public void DisableInputs()
        {
            ClearElements();
        }

        protected HUDStackContainer CreateHint(MenuInput input)
        {
            SpriteFont font = DLCScreenManager.Instance.FontNormal;

            HUDText label = HUDUtil.CreateText(font, input.Label.Length);
            label.Append(input.Label);
            label.SetSize(label.MeasureString());

            HUDContainer key;
            if (DLCInputManager.Instance.IsUsingGamepad && input.Buttons.Count > 0)
            {
                // Pictures are named after the button, e.g. "button_start".
                SpriteSheet spriteSheet = DLCScreenManager.Instance.SpriteSheet;
                HUDIcon icon = new HUDIcon(new Vector2(32));
                icon.Texture = spriteSheet.Texture;
                icon.SourceRectangle = spriteSheet.SourceRectangle("button_" + input.Buttons[0].ToString().ToLower());
                key = icon;
            }
            else
            {
                HUDKeyText keyText = new HUDKeyText(font, input.Actions.Count > 0 ? input.Actions[0] : InputAction.Action);
                if (input.Keys.Count > 0)
                {
                    keyText.SetKey(input.Keys[0]);
                }
                key = keyText;
            }

            HUDStackContainer hint = new HUDStackContainer(new Vector2(key.Size.X + 10 + label.Size.X, Math.Max(key.Size.Y, label.Size.Y)), false);
            hint.AddElement(key, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            hint.AddElement(label, new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 10 });
            return hint;
        }
    }
}
