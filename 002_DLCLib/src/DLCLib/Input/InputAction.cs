/*
 * Names abstract input actions for movement, menu navigation, jumping and a general action.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Core;

namespace DLCLib.Input
{
	public enum InputAction
	{
		MoveLeft, MoveRight, MenuUp, MenuDown, Jump, Action
	}
}
