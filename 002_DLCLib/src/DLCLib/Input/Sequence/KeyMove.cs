/*
 * Holds a named key sequence, possibly empty, plus an IsSubMove flag that starts false.
 */
using Microsoft.Xna.Framework.Input;

namespace DLCLib.Input.Sequence
{
    public class KeyMove
    {
        public string Name;
        public Keys[] Sequence;
        public bool IsSubMove;

        public KeyMove(string name, params Keys[] sequence)
        {
            Name = name;
            Sequence = sequence;
        }
    }
}
