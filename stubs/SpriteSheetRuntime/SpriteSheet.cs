// Small working replacement for the SpriteSheetRuntime library (sprite sheets packed by a
// content processor), which no registry serves: one texture and the named rectangles in it.
// Sheets are XNA XML built by XmlImporter and PassThroughProcessor, naming the texture asset;
// SpriteSheetReader loads the texture.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
	public class SpriteSheet
	{
		[ContentSerializer(ElementName = "Texture")]
		internal string textureName;

		[ContentSerializer(ElementName = "Sprites")]
		private Dictionary<string, Rectangle> rectangles;

		[ContentSerializerIgnore]
		public Texture2D Texture { get; internal set; }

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

	/// <summary>
	/// Reads a sheet as MonoGame's reflective reader does, then loads its texture through the
	/// sheet's ContentManager.
	/// </summary>
	public class SpriteSheetReader : ReflectiveReader<SpriteSheet>
	{
		/// <summary>
		/// Makes MonoGame read sheets with this reader. Runs as soon as any code names a type of
		/// this assembly, so before the first Load of a sheet.
		/// </summary>
#pragma warning disable CA2255
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Register()
		{
			ContentTypeReaderManager.AddTypeCreator("Microsoft.Xna.Framework.Content.ReflectiveReader`1[[" + typeof(SpriteSheet).FullName + ", " + typeof(SpriteSheet).Assembly.FullName + "]]", () => new SpriteSheetReader());
		}

		protected override object Read(ContentReader input, object existingInstance)
		{
			SpriteSheet sheet = (SpriteSheet)base.Read(input, existingInstance);
			sheet.Texture = input.ContentManager.Load<Texture2D>(sheet.textureName);
			return sheet;
		}
	}
}
