using Microsoft.Xna.Framework;

namespace DLCLib
{
    /// <summary>
    /// Art is drawn in world units (meters): a 32 pixel map tile is one tile of
    /// Map.TILE_SIZE_IN_METERS.
    /// </summary>
    public static class Units
    {
        public static readonly float MetersPerPixel = World.Map.TILE_SIZE_IN_METERS / 32f;
        public static readonly Vector2 MetersPerPixelVector = new Vector2(MetersPerPixel);
    }
}
