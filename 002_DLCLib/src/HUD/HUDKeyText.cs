using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System;

using DLCLib.HUD;
using DLCLib.Input;

namespace HUD
{
    /// <summary>
    /// Key-cap style label showing the binding for one action, at least 28 px wide and always 28 px
    /// tall.
    /// </summary>
    public class HUDKeyText : HUDText
    {
        /// <summary>
        /// Constructor that takes a sprite font and an input action.
        /// </summary>
        /// <param name="font">Sprite font to likely use.</param>
        /// <param name="action">Input action.</param>
        public HUDKeyText(SpriteFont font, InputAction action) :
            base(font, 1)
        {
            TextAlignment = TextAlignmentEnum.Center;
            Tint = ColorUtil.CurrentScheme.LightText;
            TextDropShadowColor = ColorUtil.CurrentScheme.LightTextShadow;
            HasTextDropShadow = true;
            this.BackgroundColor = ColorUtil.KeyCalloutBackground;
            HasBorder = true;
            BorderThickness = 2f;
            Scale = new Vector2(0.8f, 0.8f);

            SetAction(action);
        }

        /// <summary>
        /// Sets the input action.
        /// </summary>
        /// <param name="action">The input action.</param>
        public void SetAction(InputAction action)
        {
            ClearString();
            this.Append(DLCInputManager.Instance.GetBinding(action).ToString());
            // The width follows the unscaled text measurement, while the text itself is drawn at
            // 0.8 scale.
            this.SetSize(new Vector2(Math.Max(MeasureString().X, 28), 28));
        }

        /// <summary>
        /// Sets the key to be displayed.
        /// </summary>
        /// <param name="key">The key.</param>
        public void SetKey(Keys key)
        {
            ClearString();
            this.Append(key.ToString());
            this.SetSize(new Vector2(Math.Max(MeasureString().X, 28), 28));
        }
    }
}
