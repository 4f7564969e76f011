/*
 * A prop with no content, drawing, shadow or pre-physics behaviour of its own. Only its collision
 * result does anything. The result depends on the current scene's event list.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using DLCLib.Physics;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Conversation;

namespace DLCLib.World.Props
{
    public class InvisibleWall : Prop
    {
        public bool IsActive { get; set; }

        public InvisibleWall(Vector2 position, Vector2 size)
            : base(position, size)
        {
            
        }

        public override void LoadContent()
        {
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }

        public override void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }

        public override void PrePhysicsUpdate(float dt)
        {
        }

        public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            bool collide = true;
            // Until the important-pack-activated event is recorded, the wall always returns true.
            // After that, Prop's own collision handling decides.
            if (Core.Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(ConversationManager.IMPORTANT_PACK_ACTIVATED_STR))
            {
                return base.OnCollision(objA, objB);
            }
            else
            {
                return collide;                
            }
        }

    }
}
