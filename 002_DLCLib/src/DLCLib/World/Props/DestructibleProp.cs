using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Physics;



namespace DLCLib.World.Props
{
	public abstract class DestructibleProp : Prop
	{
		public bool IsDestroyed { get; protected set; }

		public DestructibleProp(Vector2 position, Vector2 size) : base(position, size)
		{
		}
		
		// This prop has been damaged
		public virtual void Damage()
		{
			// Default behavior is to get instantly destroyed
			Destroy();
		}

		protected abstract void OnDestruction();


		/// <summary>
		/// This runs only once. IsDestroyed is set before OnDestruction, so a repeat call does
		/// nothing, even one made from inside OnDestruction.
		/// </summary>
		public void Destroy()
		{
			if (IsDestroyed == false)
			{
				IsDestroyed = true;
				OnDestruction();

				// Record that this entity was destroyed
				SceneManager.Instance.CurrentScene.RecordDestructible(this);
				SceneManager.Instance.CurrentScene.RemoveFromScene(this);
			}
		}
	}
}
