/*
 * Holds the physics state of one entity as a quad-tree item that starts with an empty bounding
 * box: contact flags, off-ground and off-wall timers, friction, velocity and acceleration.
 * Collisions reach the entity through the OnCollision event.
 */
using Microsoft.Xna.Framework;

using DLCLib;
using Core.Spatial;
using System.Diagnostics;
 
namespace DLCLib.Physics
{
	[DebuggerDisplay("Entity = {Entity}")]
	public class PhysicsObject : QuadTreeItem<Entity>
	{
		public event OnCollisionDelegate OnCollision;

		public bool IsActive;

		public bool IsOnGround;
		public bool IsOnWall;
		public bool IsAtCeiling;

		public bool IsStatic;

		public bool IgnoreGravity;
		public bool UseSlowGravity;

		public float AirFriction;
		public float GroundFriction;

		public float OffGroundTime;
		public float OffWallTime;
		public float LastTouchedWallDirection;

		public Vector2 Velocity;
		public Vector2 Acceleration;

		public PhysicsObject(Entity entity)
			: base(new Core.AABB(), entity)
		{
			// New objects take the manager's kinetic friction defaults and start active and
			// non-static.
			AirFriction = PhysicsManager.AIR_KINETIC_FRICTION;
			GroundFriction = PhysicsManager.GROUND_KINETIC_FRICTION;
			IsActive = true;
		}

		public bool HandleCollision(PhysicsObject otherObject)
		{
			// The handler's result is returned as is; with no subscriber the answer is true.
			if (OnCollision != null)
			{
				return OnCollision(this, otherObject);
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Only motion is cleared; position and contact flags stay.
		/// </summary>
		internal void ResetDynamics()
		{
			Velocity = Vector2.Zero;
			Acceleration = Vector2.Zero;
		}
	}
}
