/*
 * A checkpoint prop that shows an unchecked or checked animation and reacts when the player
 * touches it. If the "checkpoint" pack is still locked, a touch only unlocks the pack; later
 * touches pass this prop to the scene's CheckpointManager. Enable and Disable switch IsActive and
 * the animation, and Enable also emits sparks. Each of them acts only when the state actually
 * changes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib;
using Core;
using Core.Render;
using DLCLib.Render;
using DLCLib.DLC;


/// <summary>
/// A Checkpoint that also rewards the player with a particular DLC pack.
/// </summary>
namespace DLCLib.World.Props
{
    public class CheckpointProp : Prop
    {
        protected static Vector2 SIZE = new Vector2(0.5f, 1f);

        protected Animation uncheckedAnim;
        protected Animation checkedAnim;

        public Checkpoints.Checkpoint Checkpoint;

        public bool IsActive;

        /// <summary>
        /// Adds a quarter of the height to Y before calling the base, which is 0.25 with SIZE.Y of
        /// 1.
        /// </summary>
        public CheckpointProp(Vector2 position)
            : base(position + new Vector2(0f, SIZE.Y / 4f), SIZE)
        {
           
        }

        public override void LoadContent()
        {
            FacingRight = true;

            SpriteSheetRuntime.SpriteSheet ss = Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            uncheckedAnim = new Animation(ss.Texture, new List<Rectangle>()
            {
                ss.SourceRectangle("checkpoint_unchecked_0"),
            }, 0.4f);

            // The sequence has twelve frames at 0.1 s each: frames 0 to 4 appear once and frame 5
            // is listed seven times, so the final pose stays up for 0.7 s of the 1.2 s sequence.
            checkedAnim = new Animation(ss.Texture, new List<Rectangle>()
            {
                ss.SourceRectangle("checkpoint_checked_0"),
                ss.SourceRectangle("checkpoint_checked_1"),
                ss.SourceRectangle("checkpoint_checked_2"),
                ss.SourceRectangle("checkpoint_checked_3"),
                ss.SourceRectangle("checkpoint_checked_4"),
                ss.SourceRectangle("checkpoint_checked_5"),
                ss.SourceRectangle("checkpoint_checked_5"),
                ss.SourceRectangle("checkpoint_checked_5"),
                ss.SourceRectangle("checkpoint_checked_5"),
                ss.SourceRectangle("checkpoint_checked_5"),
                ss.SourceRectangle("checkpoint_checked_5"),
                ss.SourceRectangle("checkpoint_checked_5"),
            }, 0.1f);

            animPlayer.Play(uncheckedAnim);
        }

        public override bool OnCollision(Physics.PhysicsObject objA, Physics.PhysicsObject objB)
        {
            if (objB.Entity is Player)
            {
				// Unlocking the pack and setting the checkpoint never happen on the same touch,
				// because a touch while the pack is locked only unlocks it.
				if (!DLCManager.Instance.IsUnlocked("checkpoint"))
				{
					DLCManager.Instance.UnlockPack("checkpoint");
				}
				else
				{
					Core.Singleton<SceneManager>.Instance.CurrentScene.CheckpointManager.SetCheckpoint(this);
				}
            }
            return base.OnCollision(objA, objB);
        }

        public void Enable()
        {
            if (!IsActive)
            {
                IsActive = true;
                
                animPlayer.Play(checkedAnim);

                // Sparks appear at the centre of the physics box.
                Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddCheckpointSparks(this.physicsObject.AABB.Center, new Vector2(0, 0), Units.MetersPerPixel);
            }
        }

        public void Disable()
        {
            if (IsActive)
            {
                IsActive = false;
                
                animPlayer.Play(uncheckedAnim);
            }
        }
    }
}
