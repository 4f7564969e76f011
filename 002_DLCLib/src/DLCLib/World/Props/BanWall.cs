/*
 * A prop that only takes part in the world while IsActive is true; IsActive is a plain bool
 * property, so it starts false. While inactive it draws no sprite or shadow, and collisions use
 * Prop's default handling. While active, OnCollision returns true without consulting the base.
 */
using DLCLib.Render;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using System.Collections.Generic;

namespace DLCLib.World.Props
{
    public class BanWall : Prop
    {
        protected Animation idleAnim;
        /// <summary>
        /// World size passed to Prop: one unit wide, 2.5 tall.
        /// </summary>
        protected static Vector2 SIZE = new Vector2(1f, 2.5f);
        public bool IsActive { get; set; }

        public BanWall(Vector2 position)
            : base(position, SIZE)
        {

        }

        public override void LoadContent()
        {
            SpriteSheet bos = Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            // The first frame is listed three times, so at 0.25 per frame banwall_0 holds for 0.75
            // and banwall_1 for 0.25 of each one-second loop.
            idleAnim = new Animation(bos.Texture, new List<Rectangle>()
            {
                bos.SourceRectangle("banwall_0"),
                bos.SourceRectangle("banwall_0"),
                bos.SourceRectangle("banwall_0"),
                bos.SourceRectangle("banwall_1")
            },
            0.25f);

            animPlayer.Play(idleAnim);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if(IsActive)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }

        public override void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if(IsActive)
            {
                base.DrawShadow(gameTime, spriteBatch);
            }
        }

        public override bool OnCollision(Physics.PhysicsObject objA, Physics.PhysicsObject objB)
        {
            if(IsActive)
            {
                return true;
            }
            return base.OnCollision(objA, objB);
        }
    }
}
