/*
 * Runs a short-lived falling heart pickup. Respawn places it with a speed, adds it to the scene
 * and resets its age, and physics then moves it under slow gravity. It leaves through Die, either
 * on player contact or once its age passes TTL, and Respawn can bring the same object back later.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using DLCLib.Audio;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.World.Props
{
	/// <summary>
	/// A heart thrown by the boss. It falls with slow gravity and gives the player back one point
	/// of health on contact; untouched, it leaves after 5 seconds.
	/// </summary>
	public class Heart : Prop
	{
		protected static Vector2 SIZE = new Vector2(0.5f);

		protected static float TTL = 5f;

		protected bool isActive;
		protected float aliveTimer;

		protected Animation idleAnim;

		public bool IsActive
		{
			get { return isActive; }
		}

		public Heart() : this(Vector2.Zero) { }

		public Heart(Vector2 position) : base(position, SIZE)
		{
			physicsObject.IsStatic = false;
			physicsObject.UseSlowGravity = true;
			physicsObject.AirFriction = 0;
		}

		public void Respawn(Entity owner, Vector2 position, Vector2 velocity)
		{
			physicsObject.Position = position;
			physicsObject.Velocity = velocity;
			physicsObject.Acceleration = Vector2.Zero;
			SceneManager.Instance.CurrentScene.AddToScene(this);

			isActive = true;
			aliveTimer = 0;
		}

		public override void LoadContent()
		{
			SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.HUDManager.SpriteSheet;
			idleAnim = new Animation(spriteSheet.Texture, new List<Rectangle>() { spriteSheet.SourceRectangle("hud_heart") }, 1f);
			animPlayer.Play(idleAnim);
		}

		public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			if (isActive && objB.Entity is Player)
			{
				Player player = (Player)objB.Entity;
				// Capped at MaxHealth: with Health 2 and MaxHealth 3 it becomes 3, and with Health
				// 3 it stays 3.
				player.Health = Math.Min(player.Health + 1, player.MaxHealth);
				DLCAudioManager.Instance.PlaySound("coin_pickup");
				Die();
			}
			// Only terrain tiles block it, so it comes to rest on the ground while passing through
			// the player and other bodies.
			return objB.Entity is CollisionTile;
		}

		protected void Die()
		{
			isActive = false;
			SceneManager.Instance.CurrentScene.RemoveFromScene(this);
		}

		public override void PostPhysicsUpdate(float dt)
		{
			base.PostPhysicsUpdate(dt);

			if (isActive)
			{
				aliveTimer += dt;
				// The test is strictly greater, so at exactly 5 seconds the heart lives one more
				// step.
				if (aliveTimer > TTL)
				{
					Die();
				}
			}
		}
	}
}
