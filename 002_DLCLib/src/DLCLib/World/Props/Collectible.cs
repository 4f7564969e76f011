using Microsoft.Xna.Framework;
using DLCLib.Physics;
using DLCLib.Render;

namespace DLCLib.World.Props
{
	/// <summary>
	/// A pickup the player collects by touching it. Collecting records its position with the map,
	/// so it is not placed again on a later load, and takes it out of the scene.
	/// </summary>
	public abstract class Collectible : Prop
	{
		protected Animation idleAnim;
		protected bool collected;

		public Collectible(Vector2 position, Vector2 size) : base(position, size)
		{
		}

		public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
		{
			// The flag keeps contacts later in the same step from collecting it twice.
			if (!collected && objB.Entity is Player)
			{
				OnPickup((Player)objB.Entity);
			}
			return base.OnCollision(objA, objB);
		}

		public virtual void OnPickup(Player player)
		{
			collected = true;
			SceneManager.Instance.CurrentScene.RecordPickup(this);
			SceneManager.Instance.CurrentScene.RemoveFromScene(this);
		}
	}
}
