/*
 * Holds one animation's texture, the source rectangles of its frames in list order, and how long
 * each frame is shown; it stores this data and draws nothing itself.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.Render
{
	/// <summary>
	/// Frames of one texture, each shown for FrameTime seconds.
	/// </summary>
	public class Animation
	{
		public Texture2D Texture { get; protected set; }
		public List<Rectangle> SourceRectangles { get; protected set; }
		public float FrameTime { get; set; }

		/// <summary>
		/// Reads the list's current count, so it is zero for an empty list and throws if the list
		/// given was null.
		/// </summary>
		public int FrameCount
		{
			get { return SourceRectangles.Count; }
		}

		public Animation(Texture2D texture, List<Rectangle> sourceRectangles, float frameTime)
		{
			Texture = texture;
			// Keeps the caller's list itself, so frames later added to or removed from it change
			// FrameCount.
			SourceRectangles = sourceRectangles;
			FrameTime = frameTime;
		}
	}
}
