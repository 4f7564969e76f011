/*
 * A collectible coin that physics moves under slow gravity and that expires a set time after it
 * respawns. Respawn puts it into the current scene and resets its timer, and PostPhysicsUpdate
 * counts that timer toward the time limit. PrePhysicsUpdate fades it out over the second half of
 * that time. A player touching it calls OnPickup, which adds it to the inventory once and plays a
 * rise-and-fade animation through the scene's interpolators. Die is the one path that clears
 * isActive and takes the coin out of the scene, either at the end of that animation or when the
 * time limit passes.
 */
using System;
using Microsoft.Xna.Framework;
using DLCLib.Character;
using DLCLib.Physics;
using DLCLib.Render;
using System.Collections.Generic;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Audio;
using Core;

namespace DLCLib.World.Props
{
	public class BossCoin : Prop
	{
		/// <summary>
		/// A square 0.5 units on each side, passed to the Prop base as its collision size.
		/// </summary>
		protected static Vector2 SIZE  = new Vector2(0.5f);

		/// <summary>
		/// Lifetime in seconds for a coin nobody picks up. The fade starts at half of it.
		/// </summary>
		protected static float TTL = 5f;

		//update state
		protected bool isActive;
		protected float aliveTimer;
		/// <summary>
		/// Set on the first pickup so that later collisions with a player do nothing. It also stops
		/// the lifetime timer and the shadow.
		/// </summary>
		protected bool collected;

		//animation
		protected Animation idleAnim;

		//pickup animation
		protected Interpolator interpolator;
		protected float alpha;

		public bool IsActive{
			get{ return this.isActive; }
		}

		#region Frame
		
		public BossCoin () : this(Vector2.Zero) {}
		
		public BossCoin (Vector2 position) : base(position,  SIZE) 
		{
			this.physicsObject.IsStatic = false;
			this.physicsObject.IgnoreGravity = false;
			// Falls under slow gravity, so a coin thrown by Respawn's velocity drifts down rather
			// than dropping fast.
			this.physicsObject.UseSlowGravity = true; //special fix for this object
			this.physicsObject.AirFriction = 0;

			this.isActive = false;
			this.aliveTimer = 0;
		}
		
		/// <summary>
		/// Reuses this instance: it places the coin, replaces its velocity, adds it back to the
		/// current scene and resets the timer, pickup flag and opacity. The owner argument is not
		/// stored.
		/// </summary>
		public void Respawn(Entity owner, Vector2 position, Vector2 velocity)
		{
			//add to scene
			this.physicsObject.Position = position;
			this.physicsObject.Velocity = velocity;
			this.physicsObject.Acceleration = Vector2.Zero;
			Singleton<SceneManager>.Instance.CurrentScene.AddToScene(this);

			this.isActive = true;
			this.aliveTimer = 0;
			this.collected = false;

			this.Tint = Color.White;
			this.alpha = 1;
		}

		public override void LoadContent()
		{
			SpriteSheet spriteSheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;

			//default animation
			this.idleAnim = new Animation(spriteSheet.Texture,
			                                      new List<Rectangle>(){
				spriteSheet.SourceRectangle("coin_0"),
				spriteSheet.SourceRectangle("coin_1")
			},
			1f);

			//play default animation
			this.animPlayer.Play(this.idleAnim);
		}

		#endregion

		/// <summary>
		/// Any player contact goes to OnPickup, which ignores repeat hits. The result is true only
		/// when the other object belongs to a CollisionTile.
		/// </summary>
		public override bool OnCollision (PhysicsObject objA, PhysicsObject objB)
		{
			if(objB.Entity is Player)
			{
				this.OnPickup((Player)objB.Entity);
			}


			return (objB.Entity is CollisionTile);
		}

		/// <summary>
		/// Counts the coin, plays the sound and starts a two-stage animation. Stage one rises from
		/// 0 to 1 unit above the pickup spot over 0.25 s. Stage two settles back to 0.75 over 0.2 s
		/// while the alpha falls from 1 to 0, and then it calls Die.
		/// </summary>
		public void OnPickup(Player player)
		{
			if(!this.collected)
			{
				player.Inventory.AddBossCoin();
				DLCAudioManager.Instance.PlaySound("coin_pickup");

				this.collected = true;

				this.alpha = 1;
				this.Tint = Color.White;

				//kill this in 0.5s with an animation
				Vector2 originalPos = this.physicsObject.Position;

				// Stops any earlier animation so that it cannot keep moving the coin alongside the
				// new one.
				if(this.interpolator!=null)
				{
					this.interpolator.Stop();
				}

				// The Y offset is subtracted, so a larger step value moves the coin toward
				// negative Y. originalPos is captured once, so each stage moves the coin relative
				// to the spot where it was touched.
				this.interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(0,1,0.25f, InterpolatorScales.Quadratic, 
					(stepUp)=>{
						this.physicsObject.Position = originalPos + new Vector2(0, -stepUp.Value);
                    },
                    (upComplete)=>{

						//interpolate back down
						this.interpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(1,0.75f,0.2f, InterpolatorScales.Cubic, 
							(stepDown)=>
							{
								this.physicsObject.Position = originalPos + new Vector2(0, -stepDown.Value);

								this.alpha = 1-stepDown.Progress;
								this.Tint = Color.White * this.alpha;
							},
							(downComplete)=>{
								this.Die();
							}
						);

                    }
                );

			}
		}

		/// <summary>
		/// Clears the active flag, removes the coin from the scene and stops and drops any running
		/// animation, so no callback from it moves the coin later.
		/// </summary>
		protected void Die()
		{
			this.isActive = false;
			Singleton<SceneManager>.Instance.CurrentScene.RemoveFromScene(this);

			if(this.interpolator!=null)
			{
				this.interpolator.Stop();
			}
			this.interpolator = null;
		}

		public override void PrePhysicsUpdate (float dt)
		{
			base.PrePhysicsUpdate (dt);

			if(!this.collected)
			{
				// With TTL 5, blink_time is 2.5. At aliveTimer 3.75 the lerp factor is
				// (3.75-2.5)/2.5 = 0.5, which gives an alpha of 0.5. The alpha reaches 0 at 5 s,
				// just as the expiry check fires.
				float blink_time = TTL * 0.5f;
				if(this.aliveTimer > blink_time)
				{
					this.alpha = MathHelper.Lerp(1,0, (this.aliveTimer-blink_time)/blink_time);
					this.Tint = Color.White * this.alpha;
				}
			}
		}

		public override void PostPhysicsUpdate (float dt)
		{
			base.PostPhysicsUpdate (dt);

			// The timer only runs for an active coin that has not been picked up. Once picked up,
			// the coin is ended by the animation instead.
			if(this.isActive && !this.collected)
			{
				this.aliveTimer += dt;
				if(this.aliveTimer > TTL)
				{
					Console.WriteLine("Boss coin expired!");
					this.Die();
				}
			}
		}

		public override void DrawShadow (GameTime gameTime, SpriteBatch spriteBatch)
		{
			if(!this.collected)
			{
				// The shadow is black at 60% opacity times the coin's alpha, offset slightly from
				// the bottom centre of its bounding box, so it fades along with the coin.
				this.animPlayer.Draw(gameTime, 
				                     spriteBatch,
				                     this.physicsObject.AABB.BottomCenter+new Vector2(-0.05f,0.05f),
				                     Color.Black*0.6f*this.alpha);
			}
		}
	}
}
