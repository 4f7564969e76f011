/*
 * Declares a callback type whose only argument is the current coin count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Core;
using DLCDataTypes;

namespace DLCLib
{
	public delegate void CoinChangedHandler(int currentCoins);
}
