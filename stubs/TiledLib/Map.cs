// Small working replacement for the TiledLib library (maps made with the Tiled editor), which no
// registry serves: a map of tile layers and object layers, each with named properties. Maps are
// XNA XML built by XmlImporter and PassThroughProcessor; MapReader loads the tilesets they name
// and builds the tiles.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TiledLib
{
	public class Property
	{
		public string RawValue { get; set; }
	}

	/// <summary>
	/// Property values by name, written in XML as a dictionary of strings.
	/// </summary>
	public class PropertyCollection : Dictionary<string, string>
	{
		public bool TryGetValue(string name, out Property property)
		{
			string value;
			bool found = TryGetValue(name, out value);
			property = found ? new Property { RawValue = value } : null;
			return found;
		}
	}

	public class Tile
	{
		public Texture2D Texture { get; set; }
		public Rectangle Source { get; set; }
		public Color Color { get; set; }
		public SpriteEffects SpriteEffects { get; set; }
	}

	public abstract class Layer
	{
		public string Name { get; set; }

		[ContentSerializer(Optional = true)]
		public bool Visible { get; set; } = true;

		/// <summary>
		/// Set by MapReader from the layer order: the first layer is 1, furthest back.
		/// </summary>
		[ContentSerializerIgnore]
		public float LayerDepth { get; set; }

		[ContentSerializer(Optional = true)]
		public PropertyCollection Properties { get; set; } = new PropertyCollection();
	}

	public class TileLayer : Layer
	{
		/// <summary>
		/// Asset name of the tileset texture; none for a layer that is never drawn (collision).
		/// </summary>
		[ContentSerializer(Optional = true)]
		internal string Tileset;

		/// <summary>
		/// Width * Height tile numbers, row by row, split by commas or white space: 0 is empty and
		/// n the nth tile of the tileset, counted along its rows.
		/// </summary>
		[ContentSerializer]
		internal string Data;

		[ContentSerializerIgnore]
		public int Width { get; set; }

		[ContentSerializerIgnore]
		public int Height { get; set; }

		/// <summary>
		/// Indexed [x, y]; empty cells are null.
		/// </summary>
		[ContentSerializerIgnore]
		public Tile[,] Tiles { get; set; }
	}

	public class MapObject
	{
		/// <summary>
		/// Empty when the object has none, as in Tiled.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public string Name { get; set; } = "";

		public string Type { get; set; }

		/// <summary>
		/// In pixels: "x y width height".
		/// </summary>
		public Rectangle Bounds { get; set; }

		[ContentSerializer(Optional = true)]
		public PropertyCollection Properties { get; set; } = new PropertyCollection();
	}

	public class MapObjectLayer : Layer
	{
		public List<MapObject> Objects { get; set; }
	}

	public class Map
	{
		/// <summary>
		/// In tiles.
		/// </summary>
		public int Width { get; set; }
		public int Height { get; set; }

		/// <summary>
		/// Tile size in pixels, in the tilesets.
		/// </summary>
		[ContentSerializer]
		internal int TileWidth { get; set; }
		[ContentSerializer]
		internal int TileHeight { get; set; }

		public List<Layer> Layers { get; set; }

		/// <summary>
		/// The first layer of that name, or null.
		/// </summary>
		public Layer GetLayer(string name)
		{
			return Layers.Find(layer => layer.Name == name);
		}
	}

	/// <summary>
	/// Reads a map as MonoGame's reflective reader does, then sets the layer depths and builds
	/// each tile layer's tiles from its tileset, loaded through the map's ContentManager.
	/// </summary>
	public class MapReader : ReflectiveReader<Map>
	{
		/// <summary>
		/// Makes MonoGame read maps with this reader. Runs as soon as any code names a type of
		/// this assembly, so before the first Load of a map.
		/// </summary>
#pragma warning disable CA2255
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Register()
		{
			ContentTypeReaderManager.AddTypeCreator("Microsoft.Xna.Framework.Content.ReflectiveReader`1[[" + typeof(Map).FullName + ", " + typeof(Map).Assembly.FullName + "]]", () => new MapReader());
		}

		protected override object Read(ContentReader input, object existingInstance)
		{
			Map map = (Map)base.Read(input, existingInstance);
			for (int i = 0; i < map.Layers.Count; i++)
			{
				map.Layers[i].LayerDepth = 1f - (float)i / map.Layers.Count;
				TileLayer layer = map.Layers[i] as TileLayer;
				if (layer == null)
				{
					continue;
				}
				Texture2D tileset = String.IsNullOrEmpty(layer.Tileset) ? null : input.ContentManager.Load<Texture2D>(layer.Tileset);
				string[] numbers = layer.Data.Split(new char[] { ',', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				layer.Width = map.Width;
				layer.Height = map.Height;
				layer.Tiles = new Tile[map.Width, map.Height];
				for (int y = 0; y < map.Height; y++)
				{
					for (int x = 0; x < map.Width; x++)
					{
						int n = int.Parse(numbers[y * map.Width + x]) - 1;
						if (n >= 0)
						{
							int columns = tileset == null ? 1 : tileset.Width / map.TileWidth;
							Rectangle source = new Rectangle(n % columns * map.TileWidth, n / columns * map.TileHeight, map.TileWidth, map.TileHeight);
							layer.Tiles[x, y] = new Tile { Texture = tileset, Source = source, Color = Color.White };
						}
					}
				}
			}
			return map;
		}
	}
}
