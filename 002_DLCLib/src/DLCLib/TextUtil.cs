/*
 * Word-wraps a string for a font by inserting '\n' before any word that would push the running
 * line width to maxWidth or beyond. Words are split on single spaces. A running character index
 * tracks where each word begins in the growing string, and an existing newline inside a word
 * restarts the width count from that newline.
 */
using DLCLib.Audio;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace DLCLib
{
    public class TextUtil
    {
        public static string FitStringToWidth(SpriteFont font, string str, float maxWidth)
        {
            string[] words = str.Split(' ');

            float totalWidth = 0;
            // target is the index in str where the current word starts, shifted by one for each
            // '\n' already inserted.
            int target = 0;
            float space = font.MeasureString(" ").X;

            foreach (string word in words)
            {
                Vector2 vec = font.MeasureString(word);
                if (word.Contains('\n'))
                {
                    int index = word.IndexOf('\n');
                    string strsec = word.Substring(index);
                    // An embedded newline resets the line width to the width of the text from the
                    // newline onward.
                    totalWidth = font.MeasureString(strsec).X;
                }
                else
                {
                    totalWidth += vec.X + space;
                    // Example: maxWidth 100, space 5 and three words 40 wide. The running width
                    // goes 45, then 90, then 135, so a break goes in before the third word and the
                    // width restarts at 40.
                    if (totalWidth >= maxWidth)
                    {
                        str = str.Insert(target, "\n");
                        totalWidth = vec.X;
                        // This skips over the newline just inserted so target still points at the
                        // word.
                        target++;
                    }
                }
                // Advances past the word and the single space that followed it in the original
                // string.
                target += word.Length + 1;
            }

            return str;
        }

    }
}
