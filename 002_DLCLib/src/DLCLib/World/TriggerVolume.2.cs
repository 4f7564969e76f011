/*
 * A static physics box that calls public static methods of TriggerUtil by name through reflection.
 * One method runs when a Player entity collides with the box, the other when the box is activated,
 * and each receives the volume itself as its argument. Method names are resolved once, in the
 * constructor. Enabled gates both paths.
 */
using System;
using System.Reflection;
using DLCLib.Physics;
using Microsoft.Xna.Framework;

namespace DLCLib.World
{
  public class TriggerVolume : Entity, IPhysical, IActivatable
  {
    public bool Enabled
    {
      get;
      set;
    }

    public string Name
    {
      get;
      set;
    }

    protected PhysicsObject physicsObject;
    protected MethodInfo onCollisionMethodInfo, onActivateMethodInfo;
    protected object[] objList;

    public TriggerVolume(Vector2 position, Vector2 size, string onCollideStr, string onActivateStr)
    {
      physicsObject = new PhysicsObject(this);
      physicsObject.Position = position;
      physicsObject.Size = size;
      physicsObject.IsStatic = true;
      physicsObject.OnCollision += OnCollision;

      if (onCollideStr != null)
      {
        // Type.GetMethod returns null when no public method has this name, which leaves the event
        // inert. It throws AmbiguousMatchException if the name is overloaded.
        onCollisionMethodInfo = typeof(TriggerUtil).GetMethod(onCollideStr);
      }

      if (onActivateStr != null)
      {
        onActivateMethodInfo = typeof(TriggerUtil).GetMethod(onActivateStr);
      }

      // The single-element argument array is built once and reused, so each target method must
      // take one parameter that accepts this TriggerVolume.
      objList = new object[] { this };
      Enabled = true;
    }

    public PhysicsObject GetPhysicsObject()
    {
      return physicsObject;
    }

    public bool OnCollision(PhysicsObject objA, PhysicsObject objB)
    {
      if (Enabled && onCollisionMethodInfo != null)
      {
        if (objB.Entity is Player)
        {
          onCollisionMethodInfo.Invoke(null, objList);
        }
      }
      return false;
    }

    public bool Activate()
    {
      if (Enabled && onActivateMethodInfo != null)
      {
        Object ret = onActivateMethodInfo.Invoke(null, objList);
        // A bool return is passed through unchanged. A void method makes Invoke return null, which
        // counts as true here.
        return ret is bool ? (bool)ret : true;
      }

      return false;
    }
  }
}
