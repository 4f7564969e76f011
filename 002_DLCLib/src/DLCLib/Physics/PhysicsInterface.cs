/*
 * Lets objects expose their PhysicsObject and defines a bool-returning callback for a collision
 * between two objects.
 */
using Microsoft.Xna.Framework;

namespace DLCLib.Physics
{
	public interface IPhysical
	{
		PhysicsObject GetPhysicsObject();
	}

	public delegate bool OnCollisionDelegate(PhysicsObject objectA, PhysicsObject objectB);
}
