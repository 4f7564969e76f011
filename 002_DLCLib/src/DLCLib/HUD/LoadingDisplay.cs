/*
 * Builds a vertical stack of a text line above a bordered container holding a bar, and
 * HandleProgressChanged widens the inner bar and lays the stack out again. LoadContent must run
 * before HandleProgressChanged, since it creates the bar and its container.
 */
using System;
using HUD;
using Microsoft.Xna.Framework;

namespace DLCLib.HUD
{
    /// <summary>
    /// "Loading..." over a progress bar, shown while a zone pretends to load.
    /// </summary>
    public class LoadingDisplay : HUDComponent
    {
        protected static Vector2 DEFAULT_SIZE = new Vector2(500, 100);

        protected HUDText loadingText;
        protected HUDStackContainer progressContainer;
        protected HUDContainer progressBar;

        public LoadingDisplay(DLCHUDManager hudManager)
            : base(hudManager, DEFAULT_SIZE, false)
        {
            // Replaces the base layout manager with a vertical stack over the same client area, so
            // the text sits above the bar.
            layoutManager = new StackLayoutManager(layoutManager.ClientArea) { StackVertically = true };
        }

        public override void LoadContent()
        {
            string loadingString = "Loading...";
            loadingText = HUDUtil.CreateText(hudManager.LargeFont, loadingString.Length);
            loadingText.Append(loadingString);

            progressContainer = new HUDStackContainer(new Vector2(size.X, 40), false);
            progressContainer.BackgroundColor = Color.White;
            progressContainer.HasBorder = true;
            progressContainer.BorderColor = ColorUtil.CurrentScheme.DarkBorder;
            progressContainer.BorderThickness = 3;

            // The bar starts 1 pixel wide; its height of 32 fits inside the 40-high container
            // after its 3-pixel border on each side.
            progressBar = new HUDContainer(new Vector2(1, 32));
            progressBar.BackgroundColor = Color.Blue;
            progressContainer.AddElement(progressBar, new AlignmentConstraints() { AlignmentType = Alignment.Center, HorizontalPad = 4 });

            AddElement(loadingText, new AlignmentConstraints() { AlignmentType = Alignment.Center });
            AddElement(progressContainer, new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalPad = 10 });
        }

        /// <summary>
        /// Progress runs from 0 to 1; the bar keeps a sliver even at 0.
        /// </summary>
        public void HandleProgressChanged(float progress)
        {
            // The usable width is the container's width less the 4-pixel pad on each side: with
            // 500 it is 492, so 0.5 gives 246 and 0 gives 4.92 from the 0.01 floor.
            progressBar.SetSize(new Vector2((progressContainer.Size.X - 8) * Math.Max(0.01f, progress), progressBar.Size.Y));
            // Relays out after the resize so the centred bar is placed again for its new width.
            Layout();
        }
    }
}
