/*
 * Base for static scene objects that each own a physics body and an animation player. The
 * constructor builds a static body and routes its collisions to the overridable OnCollision. Each
 * pre-physics update turns horizontal velocity into sprite facing before advancing the animation.
 * Drawing anchors the sprite at the bottom centre of the body's box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.World.Props
{
	public abstract class Prop : Entity, IPhysical, IRenderable, IShadowCaster
	{
		#region Declarations
		//Collider
		protected PhysicsObject physicsObject;
		
		// Rendering
		protected AnimationPlayer animPlayer;
		protected bool FacingRight;
		public Color Tint { get; set; }
		#endregion

		public Prop(Vector2 position, Vector2 size)
		{
			physicsObject = new PhysicsObject(this);
			physicsObject.Position = position;
			physicsObject.Size = size;
			physicsObject.IsStatic = true;
			
			physicsObject.OnCollision += OnCollision;

			animPlayer = new AnimationPlayer(Units.MetersPerPixelVector);
			Tint = Color.White;
		}

		public abstract void LoadContent();

		public virtual bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			return objB.IsStatic;
		}

		public PhysicsObject GetPhysicsObject()
		{
			return physicsObject;
		}

		#region Updates
		public override void PrePhysicsUpdate(float dt)
		{
			base.PrePhysicsUpdate(dt);

			// Velocity within ±0.1 leaves FacingRight unchanged. A prop at rest therefore keeps
			// whatever facing its constructor set, as WalljumpSign relies on.
			float playerMovementEpsilon = 0.1f;
			if (physicsObject.Velocity.X > playerMovementEpsilon)
			{
				FacingRight = true;
			}
			else if (physicsObject.Velocity.X < -playerMovementEpsilon)
			{
				FacingRight = false;
			}
			animPlayer.SpriteEffects = FacingRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
			animPlayer.Update(dt);
		}
		#endregion

		#region Drawing
		public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// The bottom-centre anchor makes the sprite stand on the floor of its collision box.
			animPlayer.Draw(gameTime, spriteBatch, physicsObject.AABB.BottomCenter, Tint);
		}

		public virtual void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch)
		{
			animPlayer.DrawShadow(gameTime, spriteBatch, physicsObject.AABB.BottomCenter);
		}
		#endregion
	}
}
