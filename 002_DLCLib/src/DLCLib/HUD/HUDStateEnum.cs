/*
 * Names the four display phases of a HUD: hidden, intro, visible, outro.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DLCDataTypes;
using DLCLib.World;

namespace DLCLib.HUD
{
	public enum HUDStateEnum
	{
		Hidden, Intro, Visible, Outro
	}
}
