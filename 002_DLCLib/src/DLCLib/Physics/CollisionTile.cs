/*
 * Turns an axis-aligned box into a static physics object placed at the box centre with the box's
 * full width and height.
 */
using DLCLib.Physics;
using Microsoft.Xna.Framework;

namespace DLCLib.Physics
{
	public class CollisionTile : Entity, IPhysical
	{
		protected PhysicsObject physicsObject;

		public CollisionTile(Core.AABB aabb)
		{
			this.physicsObject = new PhysicsObject(this);
			this.physicsObject.Position = aabb.Center;
			this.physicsObject.Size = new Vector2(aabb.Width, aabb.Height);
			this.physicsObject.IsStatic = true;
		}

		public PhysicsObject GetPhysicsObject()
		{
			return physicsObject;
		}
	}
}
