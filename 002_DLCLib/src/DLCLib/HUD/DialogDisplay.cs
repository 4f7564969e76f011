/*
 * Runs a typed-out conversation box. AddDialog fits the line to the text width, picks the
 * portrait's side and rebuilds the box. Update then reveals the line a fraction of a character at
 * a time until IsCurrentDialogComplete holds. SkipCurrentDialog reveals the rest at once, and
 * Close hides the box and resets the side. The side is kept in isLeft across calls, so it
 * alternates between speakers.
 */
using System;
using HUD;
using DLCLib.Render;
using Microsoft.Xna.Framework;

namespace DLCLib.HUD
{
    /// <summary>
    /// Conversation box near the bottom of the screen: the speaker's portrait on one side, the name
    /// and the line typed out beside it. Each new speaker takes the other side.
    /// </summary>
    public class DialogDisplay : HUDComponent
    {
        protected static Vector2 DEFAULT_SIZE = new Vector2(1000, 180);
        protected static float TEXT_WIDTH = 780f;
        /// <summary>
        /// At 60 frames per second this reveals about two characters every three frames.
        /// </summary>
        protected static float CHARACTERS_PER_SECOND = 40f;

        protected HUDStackContainer box;
        protected HUDAnimation portrait;
        protected HUDStackContainer textContainer;
        protected HUDText nameText;
        protected HUDText dialogText;

        protected string fullText = string.Empty;
        /// <summary>
        /// Counts revealed characters with the fraction kept, so short and long frames add up to
        /// the same typing speed; UpdateText truncates it when cutting the text.
        /// </summary>
        protected float shownCharacters;
        protected bool isLeft;
        /// <summary>
        /// Null until the first Update after a line is added, and that Update advances by zero.
        /// </summary>
        protected TimeSpan? lastUpdateTime;

        public DialogDisplay(DLCHUDManager hudManager)
            : base(hudManager, DEFAULT_SIZE, false)
        {
            Visible = false;
        }

        public override void LoadContent()
        {
            box = new HUDStackContainer(DEFAULT_SIZE, false);
            box.BackgroundColor = ColorUtil.CurrentScheme.LightBackground;
            box.HasBorder = true;
            box.BorderColor = ColorUtil.CurrentScheme.DarkBorder;
            box.BorderThickness = 3;
            box.HasDropShadow = true;
            box.DropShadowColor = ColorUtil.DropShadowColor;
            box.DropShadowOffset = new Vector2(6);

            portrait = new HUDAnimation(new Vector2(150), Vector2.One);

            // Height of one line of the font; the dialog text gets room for four.
            float lineHeight = hudManager.Font.MeasureString("W").Y;
            nameText = new HUDText(hudManager.Font, new Vector2(TEXT_WIDTH, lineHeight));
            nameText.Tint = ColorUtil.DLCPackNameUnselectedText;
            nameText.HasTextDropShadow = true;
            nameText.TextDropShadowColor = ColorUtil.DLCPackNameUnselectedTextShadow;
            dialogText = new HUDText(hudManager.Font, new Vector2(TEXT_WIDTH, lineHeight * 4));
            dialogText.Tint = ColorUtil.CurrentScheme.LightText;
            dialogText.HasTextDropShadow = true;
            dialogText.TextDropShadowColor = ColorUtil.CurrentScheme.LightTextShadow;

            textContainer = new HUDStackContainer(new Vector2(TEXT_WIDTH, DEFAULT_SIZE.Y - 20), true);
            textContainer.AddElement(nameText, new AlignmentConstraints() { AlignmentType = Alignment.Left });
            textContainer.AddElement(dialogText, new AlignmentConstraints() { AlignmentType = Alignment.Left, VerticalPad = 5 });

            AddElement(box, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            // On the 1280x720 screen this puts the box at (140, 500): centred across, with its
            // bottom 40 pixels above the screen's.
            SetPosition(new Vector2((1280 - DEFAULT_SIZE.X) / 2, 720 - DEFAULT_SIZE.Y - 40));
        }

        /// <summary>
        /// Shows a line. Appended text continues the current box; otherwise the box is cleared and
        /// goes to the other side, or to the left when forced.
        /// </summary>
        public void AddDialog(string speaker, string text, Animation icon, bool appendText, bool forceLeftDialog)
        {
            text = TextUtil.FitStringToWidth(dialogText.Font, text, TEXT_WIDTH);
            if (appendText)
            {
                // shownCharacters is kept, so typing carries on into the appended line; the
                // newline counts as one character.
                fullText += "\n" + text;
            }
            else
            {
                fullText = text;
                shownCharacters = 0;
                // After Close sets isLeft to false, this flip puts the first line of a
                // conversation on the left.
                isLeft = !isLeft;
            }
            // Forcing applies to appended lines too, and it can only set the left side, never the
            // right.
            isLeft |= forceLeftDialog;

            nameText.ClearString();
            nameText.Append(speaker);
            portrait.PlayAnimation(icon);
            // Without this, time spent between lines or while hidden would reveal many characters
            // at once on the next Update.
            lastUpdateTime = null;

            // Clearing and re-adding the elements is how the portrait changes side; Layout at the
            // end then places them.
            box.ClearElements();
            if (isLeft)
            {
                box.AddElement(portrait, new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 10 });
            }
            box.AddElement(textContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 20 });
            if (!isLeft)
            {
                box.AddElement(portrait, new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 10 });
            }

            Visible = true;
            UpdateText();
            Layout();
        }

        public bool IsCurrentDialogComplete()
        {
            // Empty text counts as complete at once.
            return shownCharacters >= fullText.Length;
        }

        public void SkipCurrentDialog()
        {
            shownCharacters = fullText.Length;
            UpdateText();
        }

        /// <summary>
        /// The next conversation starts again on the left.
        /// </summary>
        public void Close()
        {
            Visible = false;
            isLeft = false;
        }

        /// <summary>
        /// Both the HUD manager and the dialog popup call this each frame; the time step comes from
        /// the total game time, so a second call in the same frame advances nothing.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float dt = lastUpdateTime.HasValue ? (float)(gameTime.TotalGameTime - lastUpdateTime.Value).TotalSeconds : 0f;
            lastUpdateTime = gameTime.TotalGameTime;

            if (Visible)
            {
                portrait.Update(dt);
                if (!IsCurrentDialogComplete())
                {
                    // Clamped to the length so the Substring in UpdateText never runs past the end
                    // of the text.
                    shownCharacters = Math.Min(fullText.Length, shownCharacters + dt * CHARACTERS_PER_SECOND);
                    UpdateText();
                }
            }
        }

        protected void UpdateText()
        {
            dialogText.ClearString();
            dialogText.Append(fullText.Substring(0, (int)shownCharacters));
        }
    }
}
