/*
 * Pairs a name with a fixed sequence of gamepad buttons, plus a flag that marks the move as a
 * sub-move.
 */
#region Using Statements
using Microsoft.Xna.Framework.Input;
#endregion

namespace DLCLib.Input.Sequence
{
    public class ButtonMove
    {
        public string Name;
        public Buttons[] Sequence;
        public bool IsSubMove = false;
        public ButtonMove(string name, params Buttons[] sequence)
        {
            Name = name;
            Sequence = sequence;
        }
    }
}
