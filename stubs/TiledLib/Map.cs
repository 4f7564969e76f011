// Small working replacement for the TiledLib library (maps made with the Tiled editor), which no
// registry serves: a map of tile layers and object layers, each with named properties.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TiledLib
{
	public class Property
	{
		public string Name { get; set; }
		public string RawValue { get; set; }
	}

	public class PropertyCollection : Dictionary<string, Property>
	{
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
		public bool Visible { get; set; }
		public float LayerDepth { get; set; }
		public PropertyCollection Properties { get; set; }
	}

	public class TileLayer : Layer
	{
		public int Width { get; set; }
		public int Height { get; set; }

		/// <summary>
		/// Indexed [x, y]; empty cells are null.
		/// </summary>
		public Tile[,] Tiles { get; set; }
	}

	public class MapObject
	{
		public string Name { get; set; }
		public string Type { get; set; }
		public Rectangle Bounds { get; set; }
		public PropertyCollection Properties { get; set; }
	}

	public class MapObjectLayer : Layer
	{
		public List<MapObject> Objects { get; set; }
	}

	public class Map
	{
		public int Width { get; set; }
		public int Height { get; set; }
		public List<Layer> Layers { get; set; }

		/// <summary>
		/// The first layer of that name, or null.
		/// </summary>
		public Layer GetLayer(string name)
		{
			return Layers.Find(layer => layer.Name == name);
		}
	}
}
