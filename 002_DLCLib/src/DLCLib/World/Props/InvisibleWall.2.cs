/*
 * A prop with no visuals, no shadow and no pre-physics work, whose collision handling depends on a
 * scene event. Until ConversationManager.IMPORTANT_PACK_ACTIVATED_STR appears in the event list,
 * OnCollision returns true without running the base handling. Once the event is present, the base
 * Prop decides.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using DLCLib.Conversation;
using Microsoft.Xna.Framework.Graphics;
using Core.Geom;
using Core.Render;
using Core;
using DLCLib.Audio;
using DLCLib.Cutscene;
using DLCLib.Physics;
using SpriteSheetRuntime;
using DLCLib.Render;

/// <summary>
/// It's an Invisible Wall, what else do I need to say?
/// </summary>
namespace DLCLib.World.Props
{
    public class InvisibleWall : Prop
    {
        public bool IsActive
        {
            get;set;
        }

        public InvisibleWall(Vector2 position, Vector2 size)
            : base(position, size)
        {

        }

        public override void LoadContent()
        {
          
        }

        /// <summary>
        /// These empty overrides replace the base drawing and update steps, so nothing is rendered
        /// for this prop.
        /// </summary>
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
            //stop all contact until the event is available
            if (!Core.Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(ConversationManager.IMPORTANT_PACK_ACTIVATED_STR))
                return true;

            return base.OnCollision(objA, objB);
        }
    }
}
