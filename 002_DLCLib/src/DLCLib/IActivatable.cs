/*
 * Declares an object that can be activated, with Activate returning a bool.
 */
using Microsoft.Xna.Framework;

using DLCLib.Render;

namespace DLCLib
{
	interface IActivatable
	{
		bool Activate();
	}
}
