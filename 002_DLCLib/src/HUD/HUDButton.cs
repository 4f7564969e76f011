/*
 * A stack container that shows an icon and a text label, both centred. The box is as wide as the
 * icon plus the text and as tall as the taller of the two. The icon is drawn only when it has a
 * texture, and the text is drawn after it so it sits on top.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.HUD;

namespace HUD
{
    public class HUDButton : HUDStackContainer
    {
        public HUDIcon hudIcon;
        public HUDText hudText;

        public HUDIcon HUDIcon
        {
            get { return hudIcon; }
        }

        public HUDText HUDText
        {
            get { return hudText; }
        }

        public Rectangle SourceRectangle
        {
            get { return hudIcon.SourceRectangle; }
            set { hudIcon.SourceRectangle = value; }
        }

        /// <summary>
        /// The base size is computed by CalculateSize before any child exists. For example, a 64×64
        /// icon with text measuring 100×30 gives a 164×64 button.
        /// </summary>
        public HUDButton(Vector2 buttonSize, SpriteFont font, string text, Texture2D backgroundTexture, Rectangle sourceRect, Color backgroundColor) : base(CalculateSize(buttonSize, font, text), false)
        {
            this.BackgroundColor = backgroundColor;

            hudText = HUDUtil.CreateText(font, text.Length);
            hudText.TextAlignment = HUDText.TextAlignmentEnum.Left;
            hudText.Append(text);
            // Sizing the text element to its measured string makes Center alignment place the
            // visible text in the middle of the container.
            hudText.SetSize(hudText.MeasureString());
            hudText.Tint = Color.White;

            hudIcon = new HUDIcon(buttonSize);
            hudIcon.Texture = backgroundTexture;
            hudIcon.SourceRectangle = sourceRect;

            this.AddElement(hudIcon, new AlignmentConstraints { AlignmentType = HUD.Alignment.Center });
            this.AddElement(hudText, new AlignmentConstraints { AlignmentType = HUD.Alignment.Center });
        }

        protected static Vector2 CalculateSize(Vector2 buttonSize, SpriteFont font, string text)
        {
            Vector2 textSize = font.MeasureString(text);
            return new Vector2(buttonSize.X + textSize.X, Math.Max(buttonSize.Y, textSize.Y));
        }

        /// <summary>
        /// Nothing is drawn while hidden. The container's own drawing comes first, so the icon and
        /// text appear over it.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (Visible)
            {
                base.Draw(gameTime, spriteBatch);
                if (hudIcon.Texture != null)
                {
                    hudIcon.Draw(gameTime, spriteBatch);
                }
                hudText.Draw(gameTime, spriteBatch);
            }
        }
    }
}
