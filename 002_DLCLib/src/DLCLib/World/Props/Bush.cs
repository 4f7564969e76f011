/*
 * A destructible prop sized 0.5 by 0.5 that shows one fixed frame, "bush_0", from the scene's base
 * object sprite sheet. When it is destroyed, it spawns a leaf effect and plays the "bush_die"
 * sound at its physics position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.World.Props
{
    public class Bush : DestructibleProp
    {
        /// <summary>
        /// Static, so every bush shares this one size; it is handed to the base constructor.
        /// </summary>
        static protected Vector2 SIZE = new Vector2(0.5f);
        protected Animation idleAnim;

        public Bush(Vector2 position)
            : base(position, SIZE)
        {
        }

        protected override void OnDestruction()
        {
            Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddLeaves(physicsObject.Position, Vector2.Zero, Units.MetersPerPixel);
            Audio.DLCAudioManager.Instance.PlaySound("bush_die", physicsObject.Position);
        }

        #region ACTOR SPECIFIC LOGIC

        public override void LoadContent()
        {
            SpriteSheet mSpriteSheet = Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;

            // A rectangle list with one entry makes this a single-frame animation, so playing it
            // just holds the bush image.
            idleAnim = new Animation(mSpriteSheet.Texture, new List<Rectangle> { mSpriteSheet.SourceRectangle("bush_0") }, 1);
            animPlayer.Play(idleAnim);
        }

        #endregion ACTOR SPECIFIC LOGIC

        #region COLLISION, COLLIDER LISTENER

        /// <summary>
        /// Collision between 2 physics objects; these must be hooks to the GameObjects that have them attached.
        /// </summary>
        /// <returns>Always true</returns>
        public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            return true;
        }

        #endregion COLLISION
    }
}
