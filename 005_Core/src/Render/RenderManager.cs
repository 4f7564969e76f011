using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Core.Render
{
	/// <summary>
	/// Holds the graphics device and the 1280x720 scene target that the game draws into; the
	/// target is stretched, keeping its aspect, onto the real back buffer.
	/// </summary>
	public class RenderManager : Singleton<RenderManager>
	{
		public const int VIRTUAL_WIDTH = 1280;
		public const int VIRTUAL_HEIGHT = 720;

		private GraphicsDevice graphicsDevice;

		/// <summary>
		/// Setting the device makes the scene target and works out where it is drawn.
		/// </summary>
		public GraphicsDevice GraphicsDevice
		{
			get { return graphicsDevice; }
			set
			{
				graphicsDevice = value;
				if (BackBufferRT == null || BackBufferRT.GraphicsDevice != value)
				{
					BackBufferRT = new RenderTarget2D(value, VIRTUAL_WIDTH, VIRTUAL_HEIGHT, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
				}
				UpdateBackBufferRectangle();
			}
		}

		public GraphicsDeviceManager GraphicsDeviceManager { get; set; }

		public RenderTarget2D BackBufferRT { get; private set; }

		/// <summary>
		/// Where the scene target lands on the real back buffer.
		/// </summary>
		public Rectangle BackBufferRTRectangle { get; private set; }

		/// <summary>
		/// The size of BackBufferRTRectangle over the scene target's size.
		/// </summary>
		public Vector2 ScaleVector { get; private set; }

		/// <summary>
		/// Screens draw into the scene target, which already is the 1280x720 space, so their sprite
		/// batches need no scaling.
		/// </summary>
		public Matrix ScaleMatrix
		{
			get { return Matrix.Identity; }
		}

		public int BackBufferHeight
		{
			get { return graphicsDevice.PresentationParameters.BackBufferHeight; }
		}

		public bool IsHiDef
		{
			get { return graphicsDevice.GraphicsProfile == GraphicsProfile.HiDef; }
		}

		/// <summary>
		/// The display modes of the current adapter, smallest first, without repeats.
		/// </summary>
		public List<Point> GetSupportedResolutionsList()
		{
			List<Point> resolutions = new List<Point>();
			foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
			{
				Point resolution = new Point(mode.Width, mode.Height);
				if (!resolutions.Contains(resolution))
				{
					resolutions.Add(resolution);
				}
			}
			resolutions.Sort((a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));

			Point current = GetCurrentResolution();
			if (resolutions.Count == 0)
			{
				resolutions.Add(current);
			}
			return resolutions;
		}

		public Point GetCurrentResolution()
		{
			return new Point(graphicsDevice.PresentationParameters.BackBufferWidth, graphicsDevice.PresentationParameters.BackBufferHeight);
		}

		public void ApplyNewSettings(UserSettings settings)
		{
			GraphicsDeviceManager.PreferredBackBufferWidth = settings.Resolution.X;
			GraphicsDeviceManager.PreferredBackBufferHeight = settings.Resolution.Y;
			GraphicsDeviceManager.IsFullScreen = settings.FullScreen;
			GraphicsDeviceManager.ApplyChanges();
			GraphicsDevice = GraphicsDeviceManager.GraphicsDevice;
		}

		protected void UpdateBackBufferRectangle()
		{
			int width = graphicsDevice.PresentationParameters.BackBufferWidth;
			int height = graphicsDevice.PresentationParameters.BackBufferHeight;

			// The largest 16:9 rectangle that fits, centred, with bars on the other sides.
			float scale = System.Math.Min(width / (float)VIRTUAL_WIDTH, height / (float)VIRTUAL_HEIGHT);
			int w = (int)(VIRTUAL_WIDTH * scale);
			int h = (int)(VIRTUAL_HEIGHT * scale);
			BackBufferRTRectangle = new Rectangle((width - w) / 2, (height - h) / 2, w, h);
			ScaleVector = new Vector2(scale);
		}
	}
}
