/*
 * Keeps key moves sorted longest sequence first, so DetectMove returns the longest move that
 * matches the input before any shorter move that also matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace DLCLib.Input.Sequence
{
    public class KeyMoveList
    {
        private KeyMove[] moves;

        public KeyMoveList(IEnumerable<KeyMove> moves)
        {
            this.moves = moves.OrderByDescending((m) => m.Sequence.Length).ToArray();
        }

        public KeyMove DetectMove(KeySequenceManager input)
        {
            foreach (var move in moves)
            {
                if (input.Matches(move))
                    return move;
            }

            return null;
        }

        public int LongestMoveLength
        {
            // After sorting, the first entry is the longest. An empty list makes this throw an
            // index error.
            get { return moves[0].Sequence.Length; }
        }
    }
}
