/*
 * A static physics region that calls public static TriggerUtil methods looked up by name: one when
 * a Player collides with it, one when it is activated. Both methods receive this volume as their
 * only argument. Each handler does nothing while Enabled is false, or when its name was null or
 * not found.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Tweaker;
using DLCLib.Input;
using System.Reflection;
using DLCLib.Physics;

namespace DLCLib.World
{
	public class TriggerVolume : Entity, IPhysical, IActivatable
	{
		protected PhysicsObject physicsObject;
		protected MethodInfo onCollisionMethodInfo;
		protected MethodInfo onActivateMethodInfo;
		protected object[] objList;

		public bool Enabled { get; set; }
		public string Name { get; set; }

		public TriggerVolume( Vector2 position, Vector2 size, string onCollideStr, string onActivateStr )
		{
			physicsObject = new PhysicsObject( this );
			physicsObject.Position = position;
			physicsObject.Size = size;
			physicsObject.IsStatic = true;
			physicsObject.OnCollision += OnCollision;

			if( onCollideStr != null )
			{
				this.onCollisionMethodInfo = typeof( TriggerUtil ).GetMethod( onCollideStr );
			}

			if( onActivateStr != null )
			{
				this.onActivateMethodInfo = typeof( TriggerUtil ).GetMethod( onActivateStr );
			}

			// This array is reused for every Invoke, so each TriggerUtil handler has to take a
			// single parameter that accepts a TriggerVolume.
			this.objList = new object[] { this };

			Enabled = true;
		}

		public PhysicsObject GetPhysicsObject()
		{
			return physicsObject;
		}

		public bool OnCollision( PhysicsObject objA, PhysicsObject objB )
		{
			if( Enabled && onCollisionMethodInfo != null )
			{
				if( objB.Entity is Player )
				{
					onCollisionMethodInfo.Invoke( null, objList);
				}
			}
			// Always reports false to the physics object, whether or not the handler ran.
			return false;
		}

		public bool Activate()
		{
			if( Enabled && onActivateMethodInfo != null )
			{

				// A non-bool result, including null from a void method, counts as success.
				object result = onActivateMethodInfo.Invoke( null, objList );

				// if the method being invoked returns a bool, check to see if it is false and return
				// otherwise, interactions will be disabled
				if( result is bool && !(bool)result )
					return false;

				return true;
			}
			return false;
		}
	}
}
