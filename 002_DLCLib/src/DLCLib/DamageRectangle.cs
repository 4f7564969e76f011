using Microsoft.Xna.Framework;
using DLCLib.Physics;

namespace DLCLib
{
    /// <summary>
    /// A box the player carries beside him, placed by him every update: his sword's reach or his
    /// wall probe. It stops nothing; the owner reads its contacts through the physics object's
    /// OnCollision and counts them only while it is active.
    /// </summary>
    public class DamageRectangle : Entity, IPhysical
    {
        protected PhysicsObject physicsObject;
        protected Player owner;

        public bool IsActive { get; protected set; }

        public DamageRectangle(Vector2 size, Player owner)
        {
            this.owner = owner;

            physicsObject = new PhysicsObject(this);
            physicsObject.Size = size;
            // Not static, so it meets level geometry too, but it never falls.
            physicsObject.IgnoreGravity = true;
        }

        public void Activate()
        {
            IsActive = true;
        }

        public void Deactivate()
        {
            IsActive = false;
        }

        public PhysicsObject GetPhysicsObject()
        {
            return physicsObject;
        }
    }
}
