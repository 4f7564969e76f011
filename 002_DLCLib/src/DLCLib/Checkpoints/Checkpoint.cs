/*
 * Holds one world position in a public, mutable field.
 */
using Microsoft.Xna.Framework;

namespace DLCLib.Checkpoints
{
    public class Checkpoint
    {
        public Vector2 Position;
    }
}
