using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace DLCLib.Input.Sequence
{
    /// <summary>
    /// Keeps the last buttons pressed, up to a length, to match moves against.
    /// </summary>
    public class ButtonSequenceManager
    {
        private readonly int length;
        private readonly List<Buttons> presses = new List<Buttons>();

        public ButtonSequenceManager(int length)
        {
            this.length = length;
        }

        public void Add(Buttons button)
        {
            presses.Add(button);
            if (presses.Count > length)
            {
                presses.RemoveAt(0);
            }
        }

        /// <summary>
        /// True when the last presses are the move's sequence.
        /// </summary>
        public bool Matches(ButtonMove move)
        {
            return presses.Count >= move.Sequence.Length && presses.Skip(presses.Count - move.Sequence.Length).SequenceEqual(move.Sequence);
        }
    }
}
