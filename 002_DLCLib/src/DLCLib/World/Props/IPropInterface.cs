/*
 * Declares a callback that passes a progress float; GrindstoneDisplay.HandleProgressChanged
 * matches it.
 */
using TiledLib;
using Core;
using DLCLib.HUD;

namespace DLCLib.World.Props
{
	public delegate void ProgressChangedHandler(float progress);
}
