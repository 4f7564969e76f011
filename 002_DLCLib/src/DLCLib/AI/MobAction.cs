/*
 * Names the actions a mob can choose: nothing, moving, or attacking left or right.
 */
using Microsoft.Xna.Framework;

using TiledLib;

using Core;
using DLCLib;
using DLCLib.Physics;

namespace DLCLib.AI
{
	public enum MobAction
	{
		None, MoveLeft, MoveRight, AttackLeft, AttackRight
	}
}
