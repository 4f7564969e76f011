// Small working replacement for the SpriteSheetRuntime library (sprite sheets packed by a
// content processor), which no registry serves: one texture and the named rectangles in it.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
	public class SpriteSheet
	{
		private readonly Dictionary<string, Rectangle> rectangles;

		public Texture2D Texture { get; private set; }

		public SpriteSheet(Texture2D texture, Dictionary<string, Rectangle> rectangles)
		{
			this.Texture = texture;
			this.rectangles = rectangles;
		}

		/// <summary>
		/// The rectangle of the named sprite; an unknown name throws KeyNotFoundException.
		/// </summary>
		public Rectangle SourceRectangle(string name)
		{
			Rectangle rectangle;
			if (!rectangles.TryGetValue(name, out rectangle))
			{
				throw new KeyNotFoundException("Sprite sheet has no sprite named " + name);
			}
			return rectangle;
		}
	}
}
