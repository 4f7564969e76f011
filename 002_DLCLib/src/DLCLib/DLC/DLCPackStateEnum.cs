/*
 * Names the three states a DLC pack can be in: locked, visible or purchased.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using Core;
using DLCDataTypes;
using DLCLib.HUD;

namespace DLCLib.DLC
{
	public enum DLCPackStateEnum
	{
		Locked, Visible, Purchased
	}
}
