using Microsoft.Xna.Framework;

namespace DLCLib.World
{
    /// <summary>
    /// A named position in the map, in meters.
    /// </summary>
    public class Locator
    {
        public string Name { get; set; }
        public Vector2 Position { get; set; }
    }
}
