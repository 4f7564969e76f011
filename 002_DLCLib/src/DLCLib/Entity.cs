/*
 * Base class with empty pre- and post-physics update hooks for subclasses.
 */
using Microsoft.Xna.Framework;

namespace DLCLib
{
    public abstract class Entity
    {
        public virtual void PrePhysicsUpdate( float dt )
        { }
        public virtual void PostPhysicsUpdate( float dt )
        { }
    }
}
