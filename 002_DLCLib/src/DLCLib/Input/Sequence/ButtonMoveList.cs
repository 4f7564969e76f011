/*
 * Keeps moves sorted longest sequence first, so DetectMove returns the longest move the input
 * matches, or null if none match. LongestMoveLength reads the first entry and throws on an empty
 * list.
 */
using System.Collections.Generic;
using System.Linq;

namespace DLCLib.Input.Sequence
{
	public class ButtonMoveList
	{
		public ButtonMoveList( IEnumerable<ButtonMove> moves )
		{
			this.moves = moves.OrderByDescending( m => m.Sequence.Length ).ToArray();
		}

		public ButtonMove DetectMove( ButtonSequenceManager input )
		{
			foreach( ButtonMove move in moves )
			{
				if( input.Matches( move ) )
					return move;
			}

			return null;
		}

		public int LongestMoveLength
		{
			get { return moves[0].Sequence.Length; }
		}

		private ButtonMove[] moves;
	}
}
