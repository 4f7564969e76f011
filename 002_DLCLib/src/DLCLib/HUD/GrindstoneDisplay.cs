/*
 * Shows a grindstone icon beside a horizontal progress bar in a 500 by 64 HUD panel whose children
 * are stacked. LoadContent builds the icon, a white bordered track and a blue fill bar inside the
 * track. It must run before HandleProgressChanged, which reads both the track and the fill.
 * HandleProgressChanged matches ProgressChangedHandler; it resizes the fill to the given fraction
 * of the track and lays the panel out again.
 */
using System;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using HUD;
using DLCLib.World;

namespace DLCLib.HUD
{
	public class GrindstoneDisplay : HUDComponent
	{
		protected static Vector2 DEFAULT_SIZE = new Vector2(500, 64);

		protected SpriteFont font;
		protected HUDIcon grindstoneIcon;
		protected HUDStackContainer progressContainer;
		protected HUDContainer progressBar;

		public GrindstoneDisplay(HUDManager hudManager)
			: base(hudManager, DEFAULT_SIZE, false)
		{
			layoutManager = new StackLayoutManager(layoutManager.ClientArea);
		}

		public override void LoadContent()
		{
			font = DLCContentManager.Instance.Load<SpriteFont>(Path.Combine("font", "coinDisplayFont"));

			grindstoneIcon = new HUDIcon(new Vector2(64));
			grindstoneIcon.Texture = hudManager.SpriteSheet.Texture;
			grindstoneIcon.SourceRectangle = hudManager.SpriteSheet.SourceRectangle("grindstone_0");

			// The track's width leaves room for the 64-pixel icon and the 16-pixel pad: 500 - 64 -
			// 16 = 420.
			progressContainer = new HUDStackContainer(new Vector2(size.X - 64 - 16, 48), false);
			progressContainer.BackgroundColor = Color.White;
			progressContainer.HasBorder = true;
			progressContainer.BorderColor = ColorUtil.CurrentScheme.DarkBorder;
			progressContainer.BorderThickness = 3;

			// Starts one pixel wide; HandleProgressChanged sets the real width.
			progressBar = new HUDContainer(new Vector2(1, 40));
			progressBar.BackgroundColor = Color.Blue;

			progressContainer.AddElement(progressBar, new AlignmentConstraints()
			{
				AlignmentType = Alignment.Center,
				HorizontalPad = 4
			});

			AddElement(grindstoneIcon, new AlignmentConstraints()
			{
				AlignmentType = Alignment.Center,
			});

			AddElement(progressContainer, new AlignmentConstraints()
			{
				AlignmentType = Alignment.Center,
				HorizontalPad = 16
			});
		}

		public void HandleProgressChanged(float progress)
		{
			// The 0.01 floor keeps a sliver of the bar visible at zero or negative progress;
			// values above 1 are not capped.
			progress = Math.Max(0.01f, progress);

			// The usable width is the track width minus 8, twice the 4-pixel pad; with a 420-pixel
			// track at 0.5 progress, (420 - 8) * 0.5 = 206.
			progressBar.SetSize(new Vector2((progressContainer.Size.X - 8) * progress, progressBar.Size.Y));
			Layout();
		}
	}
}
