/*
 * Draws one sprite from a sprite sheet at a horizontal offset tied to the camera target: Update
 * sets X to the target's physics X times Speed, and Draw blits the named source rectangle there in
 * white. LoadContent must run before Draw. DayEnabled and NightEnabled are only stored here.
 */
using Microsoft.Xna.Framework;
using Core;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using DLCLib;
using System.IO;

namespace DLCLib.World
{
    public class ParallaxLayer
    {
        #region Instance fields

        protected string textureName;
        protected string spriteSheetFilename;
        protected SpriteSheet spriteSheet;
        protected Vector2 position;

        public float Speed { get; set; }

        public bool DayEnabled { get; set; }
        public bool NightEnabled { get; set; }

        #endregion

        public ParallaxLayer(string spriteSheetFilename, string textureName, float speed)
        {
            this.spriteSheetFilename = spriteSheetFilename;
            this.textureName = textureName;
            this.Speed = speed;
        }

        public void LoadContent()
        {
            spriteSheet = Core.Singleton<DLCContentManager>.Instance.Load<SpriteSheet>(Path.Combine("texture", spriteSheetFilename));
        }

        public void Update(float dt)
        {
            // Example: target at X = 1000 with Speed 0.5 places the layer at X = 500; Y is never
            // assigned, so the layer stays at Y = 0.
            position.X = Core.Singleton<SceneManager>.Instance.CurrentScene.Camera.Target.GetPhysicsObject().Position.X*Speed;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(spriteSheet.Texture, position, spriteSheet.SourceRectangle(textureName), Color.White);
        }
    }
}
