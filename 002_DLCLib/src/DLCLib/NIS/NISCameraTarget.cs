using DLCLib.Physics;

namespace DLCLib.NIS
{
    /// <summary>
    /// A point for a camera to look at; its physics object is never added to the world.
    /// </summary>
    public class NISCameraTarget : Entity, IPhysical
    {
        protected PhysicsObject physicsObject;

        public NISCameraTarget()
        {
            physicsObject = new PhysicsObject(this);
        }

        public PhysicsObject GetPhysicsObject()
        {
            return physicsObject;
        }
    }
}
