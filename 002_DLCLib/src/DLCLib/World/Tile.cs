/*
 * Copies one TiledLib tile's texture, source rectangle, tint and flip into a drawable tile at a
 * fixed world position. While silhouette mode is on and gameplay is on top, it draws the tile in
 * gray instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core;
using TiledLib;

namespace DLCLib.World
{
    public class Tile
    {
        protected Vector2 position;
        protected Texture2D texture;
        protected Rectangle source;
        protected Color tint;
        protected SpriteEffects spriteEffects;

        public Tile( TiledLib.Tile tiledLibTile, Vector2 position, Vector2 size )
        {
            this.texture = tiledLibTile.Texture;
            this.source = tiledLibTile.Source;
            this.tint = tiledLibTile.Color;
            this.spriteEffects = tiledLibTile.SpriteEffects;
            this.position = position;
        }

        public void Draw( GameTime gameTime, SpriteBatch spriteBatch )
        {
            Color _tint = this.tint;

            // Silhouette shading applies only while the gameplay screen is on top, so tiles under
            // a menu keep their normal tint.
            if (Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.IsSilhouetteMode
                && DLCScreenManager.Instance.IsGameplayScreenOnTop())
            {
                // The tile's own tint is replaced by a gray. A SilhouetteAmount of 0.75 gives amt
                // 0.25, a dark gray, and 1.0 gives black.
                float amt = 1.0f - Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.SilhouetteAmount;
                _tint = new Color( amt, amt, amt );
            }

            // The origin is the center of the source rectangle, using integer halves (a 33-pixel
            // width gives 16), so position marks the tile's center. The scale turns pixels into
            // meters through Units.MetersPerPixelVector.
            spriteBatch.Draw(
                        this.texture,
                        position,
                        source,
                        _tint,
                        0.0f,
                        new Vector2( source.Width / 2, source.Height / 2 ),
                        Units.MetersPerPixelVector,
                        spriteEffects,
                        0f );
        }
    }
}
