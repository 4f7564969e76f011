/*
 * A projectile that flies in a straight line. Respawn gives it an owner, a position and a velocity
 * and adds it to the current scene. OnCollision ignores the owner and damages what it hits: a
 * destructible prop is damaged, a living mob is hurt and knocked back, and a living player is
 * killed. Tile and prop hits also play an impact sound and a puff. Any expiring hit calls Die,
 * which removes the bullet from the scene. A bullet that hits nothing dies 5 seconds after
 * Respawn.
 */
using System;
using Microsoft.Xna.Framework;
using DLCLib.Character;
using DLCLib.Physics;
using DLCLib.Render;
using System.Collections.Generic;
using SpriteSheetRuntime;
using DLCLib.Audio;

namespace DLCLib.World.Props
{
	public class Bullet : Prop
	{
		/// <summary>
		/// A square 0.25 units on each side, passed to the base as its collision size.
		/// </summary>
		protected static Vector2 SIZE  = new Vector2(0.25f);

		//animation
		protected Animation defaultAnimation;

		//alive state
		protected bool isAlive;
		protected float aliveTimer;

		//who created it
		protected Entity owner;

		public bool IsAlive{
			get{ return this.isAlive; }
		}

		public float AliveTimer{
			get{ return this.aliveTimer; }
		}

		/// <summary>
		/// Ignores gravity and has no air or ground friction, so the velocity set in Respawn stays
		/// constant until the bullet dies.
		/// </summary>
		public Bullet (Vector2 position) : base(position,  SIZE) 
		{
			this.physicsObject.IsStatic = false;
			this.physicsObject.IgnoreGravity = true;
			this.physicsObject.AirFriction = 0;
			this.physicsObject.GroundFriction = 0;

			this.isAlive = false;
		}

		/// <summary>
		/// Stores the owner so the bullet cannot hit whoever fired it, then resets its motion and
		/// its timer.
		/// </summary>
		public void Respawn(Entity owner, Vector2 position, Vector2 velocity)
		{
			this.owner = owner;

			//add to scene
			this.physicsObject.Position = position;
			this.physicsObject.Velocity = velocity;
			this.physicsObject.Acceleration = Vector2.Zero;
			Core.Singleton<SceneManager>.Instance.CurrentScene.AddToScene(this);

			this.isAlive = true;
			this.aliveTimer = 0;
		}

		public override void LoadContent()
		{
			SpriteSheet spriteSheet = Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;

			//default animation
			this.defaultAnimation = new Animation(spriteSheet.Texture,
			                                      new List<Rectangle>(){
				spriteSheet.SourceRectangle("bullet_0")
			},
			1f);

			//play default animation
			this.animPlayer.Play(this.defaultAnimation);
		}

		public override bool OnCollision (PhysicsObject objA, PhysicsObject objB)
		{
			//console was crashing for some reason, so to be safe I added in the notAlive check
			if(this.isAlive && objB.Entity != this.owner)
			{
				// tile is taken from this first result, before the mob and player checks. Only
				// hits on tiles or destructible props play the wall sound and puff, while mob and
				// player hits expire the bullet silently.
				bool shouldExpire = objB.Entity is CollisionTile || objB.Entity as DestructibleProp != null;
				bool tile = shouldExpire;

				if(objB.Entity is DestructibleProp)
				{
					DestructibleProp tmp = (DestructibleProp)objB.Entity;
					tmp.Damage();
				}
				else if(objB.Entity is Mob)
				{
					Mob tmp = (Mob)objB.Entity;
					// A dead mob or dead player leaves shouldExpire false, so the bullet passes
					// through the body.
					if(tmp.IsAlive)
					{
						shouldExpire = true;
						// The push points from the bullet toward the mob and is normalized to
						// length 1 before it goes to TakeDamage.
						Vector2 knockback = objB.Position - objA.Position;
						knockback.Normalize();
						tmp.TakeDamage(10000, knockback);
					}
				}
				else if(objB.Entity is Player)
				{
					Player tmp = (Player)objB.Entity;
					if(tmp.IsAlive) {
						shouldExpire = true;
						tmp.Die(this);
					}
				}

				//expire?
				if(shouldExpire)
				{
					if(tile)
					{
						DLCAudioManager.Instance.PlaySound("bullet_hit_wall", this.physicsObject.Position);

						//add effect
						Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddWalkPuff(this.physicsObject.Position, Vector2.Zero, 2.5f*Units.MetersPerPixel);
					}
					this.Die();
				}
			}

			// Always false, whatever was hit.
			return false;
		}

		private void Die()
		{
			this.isAlive = false;
			Core.Singleton<SceneManager>.Instance.CurrentScene.RemoveFromScene(this);
		}

		public override void PostPhysicsUpdate (float dt)
		{
			base.PostPhysicsUpdate (dt);

			if(this.isAlive)
			{
				this.aliveTimer += dt;
				// A fixed 5-second lifetime counted from Respawn, measured in the dt passed to
				// each update.
				if(this.aliveTimer > 5)
				{
					Console.WriteLine("Bullet expired!");
					this.Die();
				}
			}
		}
	}
}
