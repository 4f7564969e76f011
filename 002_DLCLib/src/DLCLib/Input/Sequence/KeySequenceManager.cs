using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace DLCLib.Input.Sequence
{
    /// <summary>
    /// Keeps the last keys pressed, up to a length, to match moves against.
    /// </summary>
    public class KeySequenceManager
    {
        private readonly int length;
        private readonly List<Keys> presses = new List<Keys>();

        public KeySequenceManager(int length)
        {
            this.length = length;
        }

        public void Add(Keys key)
        {
            presses.Add(key);
            if (presses.Count > length)
            {
                presses.RemoveAt(0);
            }
        }

        /// <summary>
        /// True when the last presses are the move's sequence.
        /// </summary>
        public bool Matches(KeyMove move)
        {
            return presses.Count >= move.Sequence.Length && presses.Skip(presses.Count - move.Sequence.Length).SequenceEqual(move.Sequence);
        }
    }
}
