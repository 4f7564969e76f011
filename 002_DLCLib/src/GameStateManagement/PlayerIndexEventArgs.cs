/*
 * Carries the index of the player whose controller raised an event; it is set once, at
 * construction.
 */
using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
	public class PlayerIndexEventArgs : EventArgs
	{
		private PlayerIndex playerIndex;

		public PlayerIndexEventArgs(PlayerIndex playerIndex)
		{
			this.playerIndex = playerIndex;
		}

		public PlayerIndex PlayerIndex
		{
			get { return playerIndex; }
		}
	}
}
