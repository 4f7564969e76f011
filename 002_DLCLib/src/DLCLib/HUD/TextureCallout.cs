/*
 * A HUD callout that pins a texture region to a point in the world. SetData stores the world
 * position, texture, source rectangle and scale. Each Update converts that world position to
 * screen space through the current scene's camera, so the sprite follows the camera. Draw renders
 * it centred on that screen point, but only while the callout is active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.HUD
{
    public class TextureCallout : Callout
    {
        protected Texture2D texture;
        protected Rectangle sourceRectangle;
        protected Vector2 scale;
        public void SetData(Vector2 worldSpacePosition, Texture2D texture, Rectangle sourceRect, Vector2 scale)
        {
            this.worldSpacePosition = worldSpacePosition;
            this.texture = texture;
            sourceRectangle = sourceRect;
            this.scale = scale;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            //Lock position
            Vector2 pos = Core.Singleton<SceneManager>.Instance.CurrentScene.Camera.WorldSpaceToScreenSpace(worldSpacePosition);
            Position = pos;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if(IsActive)
            {
                // The origin is half the source rectangle, so Position is the sprite's centre;
                // integer division applies, so a 33x20 region gets origin (16,10). Position is
                // only current once Update has run this frame.
                spriteBatch.Draw(texture, Position, sourceRectangle, Color.White, 0f, new Vector2(sourceRectangle.Width/2, sourceRectangle.Height/2), scale, SpriteEffects.None, 0f);
            }
        }
    }
}
