using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Extensions;
using System.Collections.Generic;
using DLCLib;

namespace HUD
{
    public class HUDText : HUDContainer
    {
        /// <summary>
        /// Enum dictating the possible text alignments in relation to the border.
        /// </summary>
        public enum TextAlignmentEnum
        {
            Left,
            Center,
            Right
        }
        /// <summary>
        /// StringBuilder containing the raw data in the text field (minus markup).
        /// </summary>
        protected StringBuilder dataStringBuilder;
        /// <summary>
        /// StringBuilder containing the data to be used for rendering.
        /// </summary>
        protected StringBuilder renderStringBuilder;
        /// <summary>
        /// StringBuilder containing alternate colored data.
        /// </summary>
        protected StringBuilder coloredStringBuilder;
        /// <summary>
        /// SpriteFont defining the font to be used for rendering.
        /// </summary>
        protected SpriteFont font;
        /// <summary>
        /// Vector2 storing the calculated alignment offset.  Used in combination with Position.
        /// </summary>
        protected Vector2 alignmentOffset;
        /// <summary>
        /// Backing field for TextAlignment.
        /// </summary>
        protected TextAlignmentEnum textAlignment;
        /// <summary>
        /// Origin.
        /// </summary>
        protected Vector2 origin;
        /// <summary>
        /// Maps each word to its replacement spelling.
        /// </summary>
        protected Dictionary<string, string> canadianDictionary;

        /// <summary>
        /// HUDText's scale.
        /// </summary>
        public Vector2 Scale { get; set; }
        /// <summary>
        /// Boolean turning automatic text alignment on or off.
        /// </summary>
        public bool AutoTextAlignment { get; set; }
        /// <summary>
        /// Controls how the text is aligned in the textfield when AutoTextAlignment is turned on.
        /// </summary>
        public TextAlignmentEnum TextAlignment
        {
            get { return textAlignment; }
            set
            {
                textAlignment = value;
                UpdateTextAlignment();
            }
        }
        /// <summary>
        /// Boolean dictating whether the text displayed has a drop shadow.
        /// </summary>
        public bool HasTextDropShadow { get; set; }
        public Color TextDropShadowColor { get; set; }

        public SpriteFont Font
        {
            get { return this.font; }
            set { this.font = value; }
        }

        /// <summary>
        /// When true and "canadian" is purchased, appended strings have dictionary words swapped,
        /// e.g. "color" becomes "colour".
        /// </summary>
        public bool AffectedByCanadian { get; set; }

        /// <summary>
        /// Constructor that takes a SpriteFont and a desired size in pixels.
        /// </summary>
        /// <param name="font">SpriteFont defining the font to be used for rendering.</param>
        /// <param name="size">Size in pixels.</param>
        public HUDText(SpriteFont font, Vector2 size) : base(size)
        {
            this.font = font;
            dataStringBuilder = new StringBuilder(500);
            renderStringBuilder = new StringBuilder(500);
            coloredStringBuilder = new StringBuilder(500);
            TextAlignment = TextAlignmentEnum.Left;
            alignmentOffset = Vector2.Zero;
            Scale = Vector2.One;
            AutoTextAlignment = true;
            AffectedByCanadian = true;

            canadianDictionary = new Dictionary<string, string>();
            canadianDictionary.Add("color", "colour");
            canadianDictionary.Add("gray", "grey");
            canadianDictionary.Add("favorite", "favourite");
            canadianDictionary.Add("about", "aboot");
            canadianDictionary.Add("honor", "honour");
            // Matching is case-sensitive, so only this exact capitalisation of "Soda" is replaced.
            canadianDictionary.Add("Soda", "Pop");
        }

        /// <summary>
        /// Constructor that takes a SpriteFont and the desired amount of characters of width in
        /// the widest font.
        /// </summary>
        /// <param name="font">SpriteFont defining the font to be used for rendering.</param>
        /// <param name="maxChars">The desired number of maximum chars.</param>
        public HUDText(SpriteFont font, int maxChars) :
            this(font, font.MeasureString("W") * new Vector2(maxChars, 1))
        { }

        /// <summary>
        /// Uses the font to measure the length of the string currently stored in the
        /// text field.
        /// </summary>
        /// <returns>A vector containing the length and height.</returns> 
        public Vector2 MeasureString()
        {
            return font.MeasureString(dataStringBuilder);
        }

        /// <summary>
        /// Clears the HUD Text field.
        /// </summary>
        public void ClearString()
        {
            // All three buffers are cleared together so the render and highlight text stay in step
            // with the raw data.
            dataStringBuilder.Remove(0, dataStringBuilder.Length);
            renderStringBuilder.Remove(0, renderStringBuilder.Length);
            coloredStringBuilder.Remove(0, coloredStringBuilder.Length);
        }

        /// <summary>
        /// Appends a string to the text field.
        /// </summary>
        public void Append(string str)
        {
            AppendWithCanadian(str, dataStringBuilder);
            UpdateColoredText();
            UpdateTextAlignment();
        }

        /// <summary>
        /// Appends a line to the text field.
        /// </summary>
        public void AppendLine(string str)
        {
            AppendWithCanadian(str, dataStringBuilder);
            dataStringBuilder.AppendLine();
            UpdateColoredText();
            UpdateTextAlignment();
        }

        /// <summary>
        /// Appends a long to the text field without needing to go through the GC
        /// </summary>
        public void AppendLong(long value)
        {
            // Bypasses the spelling swaps, so digits are written as they are.
            dataStringBuilder.AppendLong(value);
            UpdateColoredText();
            UpdateTextAlignment();
        }

        /// <summary>
        /// Repeatedly finds the earliest dictionary match from lastIdx, copies the text before it,
        /// then the replacement. For "a gray color" this writes "a ", "grey", " ", "colour". Any
        /// text left after the last match is copied unchanged.
        /// </summary>
        protected void AppendWithCanadian(string str, StringBuilder strBuilder)
        {
            int lastIdx = 0;
            if (this.AffectedByCanadian && DLCLib.DLC.DLCManager.Instance.IsPurchased("canadian", false))
            {
                int minIdx = int.MaxValue;
                string strToReplace = string.Empty;
                while (true)
                {
                    minIdx = int.MaxValue;

                    foreach (KeyValuePair<string, string> kvPair in canadianDictionary)
                    {
                        int idx = str.IndexOf(kvPair.Key, lastIdx);
                        // Keeps the match closest to the start; when two keys begin at the same
                        // index, the one enumerated first wins.
                        if (idx >= 0 && idx < minIdx)
                        {
                            minIdx = idx;
                            strToReplace = kvPair.Key;
                        }
                    }

                    // minIdx still at int.MaxValue means no key was found in the rest of the
                    // string.
                    if (minIdx < 0 || minIdx >= int.MaxValue)
                        break;

                    strBuilder.Append(str, lastIdx, minIdx - lastIdx);
                    strBuilder.Append(canadianDictionary[strToReplace]);
                    // This equals setting lastIdx to minIdx plus the key length, so the search
                    // resumes just past the replaced word.
                    lastIdx += minIdx - lastIdx + strToReplace.Length;
                }
            }

            if (lastIdx < str.Length)
            {
                strBuilder.Append(str, lastIdx, str.Length - lastIdx);
            }
        }

        /// <summary>
        /// Sizes the HUDText field.
        /// </summary>
        /// <param name="size">Desired size.</param>
        public override void SetSize(Vector2 size)
        {
            base.SetSize(size);
            UpdateTextAlignment();
        }

        /// <summary>
        /// Places the HUDText field at a position.
        /// </summary>
        public override void SetPosition(Vector2 pos)
        {
            base.SetPosition(pos);
        }

        /// <summary>
        /// Method that takes the current text alignment and recalculates the text alignment offset.
        /// </summary>
        protected void UpdateTextAlignment()
        {
            // Measures the render text, not the raw data, so the '#' markers do not count toward
            // width.
            if (AutoTextAlignment)
            {
                Vector2 textSize = font.MeasureString(renderStringBuilder);
                // Draw adds origin to the position and also passes it as the rotation origin, so
                // the two cancel and scaling happens around the text centre.
                origin = textSize / 2f;
                switch (TextAlignment)
                {
                    case TextAlignmentEnum.Left:
                        {
                            alignmentOffset = Vector2.Zero;
                            break;
                        }
                    case TextAlignmentEnum.Center:
                        {
                            alignmentOffset = new Vector2((Size.X / 2f) - (textSize.X / 2f), 0);
                            break;
                        }
                    case TextAlignmentEnum.Right:
                        {
                            alignmentOffset = new Vector2(Size.X - textSize.X, 0);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// A '#' toggles highlighting and is dropped from both outputs. Highlighted characters and
        /// newlines are copied to the colored buffer, and every other character becomes a space, so
        /// in a fixed-width font the overlay keeps the same layout as the main text.
        /// </summary>
        protected void UpdateColoredText()
        {
            bool hasColored = false;

            renderStringBuilder.Remove(0, renderStringBuilder.Length);
            coloredStringBuilder.Remove(0, coloredStringBuilder.Length);
            for (int i = 0; i < dataStringBuilder.Length; i++)
            {
                char currentChar = dataStringBuilder[i];
                if (currentChar.Equals('#'))
                {
                    hasColored = !hasColored;
                    continue;
                }

                if (hasColored || dataStringBuilder[i].Equals('\n'))
                {
                    coloredStringBuilder.Append(dataStringBuilder[i]);
                }
                else
                {
                    coloredStringBuilder.Append(' ');
                }

                renderStringBuilder.Append(dataStringBuilder[i]);
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (Visible)
            {
                base.Draw(gameTime, spriteBatch);
                // Shadow is drawn first with a 2 px offset so the main text lands on top of it.
                if (HasTextDropShadow)
                {
                    spriteBatch.DrawString(
                        font,
                        renderStringBuilder,
                        Position + alignmentOffset + new Vector2(2, 2) + origin,
                        TextDropShadowColor,
                        0f,
                        origin,
                        Scale,
                        SpriteEffects.None,
                        0);
                }
                spriteBatch.DrawString(
                    font,
                    renderStringBuilder,
                    Position + alignmentOffset + origin,
                    Tint,
                    0f,
                    origin,
                    Scale,
                    SpriteEffects.None,
                    0);
                // The purple highlight pass is drawn over the main text only when "coloredtext" is
                // purchased.
                if (DLCLib.DLC.DLCManager.Instance.IsPurchased("coloredtext", true))
                {
                    spriteBatch.DrawString(
                        font,
                        coloredStringBuilder,
                        Position + alignmentOffset + origin,
                        Color.MediumPurple,
                        0f,
                        origin,
                        Scale,
                        SpriteEffects.None,
                        0);
                }
            }
        }
    }
}
