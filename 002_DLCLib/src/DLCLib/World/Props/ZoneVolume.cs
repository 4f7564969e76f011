using Microsoft.Xna.Framework;
using DLCLib.Physics;

namespace DLCLib.World.Props
{
	/// <summary>
	/// The area of a zone; the scene enters the zone once the player is wholly inside it.
	/// </summary>
	public class ZoneVolume : Entity, IPhysical
	{
		protected PhysicsObject physicsObject;
		protected string zoneName;

		public ZoneVolume(Vector2 position, Vector2 size, string zoneName)
		{
			this.zoneName = zoneName;

			physicsObject = new PhysicsObject(this);
			physicsObject.Position = position;
			physicsObject.Size = size;
			physicsObject.IsStatic = true;
			physicsObject.OnCollision += OnCollision;
		}

		public PhysicsObject GetPhysicsObject()
		{
			return physicsObject;
		}

		public bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			if (objB.Entity is Player)
			{
				TriggerUtil.ZoneCollide(physicsObject.AABB, zoneName);
			}
			return false;
		}
	}
}
