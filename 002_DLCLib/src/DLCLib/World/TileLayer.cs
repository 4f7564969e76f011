/*
 * Holds a width-by-height grid of tiles placed with Add, and draws only the filled cells inside a
 * rectangle of tile indices, clipped to the grid so no out-of-range cell is read.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TiledLib;
namespace DLCLib.World
{
    public class TileLayer
    {
        protected Tile[,] tiles;
        protected int width, height;


        public TileLayer(int width, int height)
        {
            this.tiles = new Tile[width, height];
            this.width = width;
            this.height = height;
        }

        public void Add(Tile tile, int x, int y)
        {
            // Replaces any tile already at this cell.
            tiles[x, y] = tile;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Rectangle bounds)
        {
            // 1. All tiles in range are safe
            // 2. All tiles out of range must not be read
            int xMin = Math.Max(0, bounds.X), xMax = Math.Min(bounds.X + bounds.Width, width);
            // Example: bounds X=-2, Width=10 on a 5-wide layer gives xMin=max(0,-2)=0 and
            // xMax=min(8,5)=5.
            int yMin = Math.Max(0, bounds.Y), yMax = Math.Min(bounds.Y + bounds.Height, height);
            for (int tileX = xMin; tileX < xMax; tileX++)
            {
                for (int tileY = yMin; tileY < yMax; tileY++)
                {
                    // Cells never filled by Add stay null and are skipped.
                    if (tiles[tileX, tileY] != null)
                    {
                        tiles[tileX, tileY].Draw(gameTime, spriteBatch);
                    }
                }
            }
        }
    }
}
