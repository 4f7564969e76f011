/*
 * Turns input actions into display text: a readable label for each action, and a button name for
 * prompts that depends on whether the player is using a gamepad or keyboard and mouse.
 */
using System;

namespace DLCLib.Input
{
	public class InputUtil
	{
		public static string GetInputActionString(InputAction action)
		{
			switch (action)
			{
				case InputAction.Action:
					return "Action";
				case InputAction.Jump:
					return "Jump";
				case InputAction.MoveLeft:
					return "Move Left";
				case InputAction.MoveRight:
					return "Move Right";
				case InputAction.MenuUp:
					return "Menu Up";
				case InputAction.MenuDown:
					return "Menu Down";
			}

			// Actions without a label here fall back to their enum name.
			return action.ToString();
		}

		public static string GetFriendlyButtonName(InputAction action)
		{
			bool usingGamepad = DLCInputManager.Instance.IsUsingGamepad;

			if (!usingGamepad)
			{
				// A binding with no key and no mouse button or wheel flag is shown as "(None)";
				// any other binding shows its own ToString.
				var binding = DLCInputManager.Instance.GetBinding(action);

				if (binding.Key == Microsoft.Xna.Framework.Input.Keys.None
					&& !binding.LeftMouse
					&& !binding.MiddleMouse
					&& !binding.MouseWheelDown
					&& !binding.MouseWheelUp
					&& !binding.RightMouse)
				{
					return "(None)";
				}
				return binding.ToString();
			}
			// Gamepad names are fixed here rather than read from bindings; both move actions share
			// the left stick.
			switch (action)
			{
				case InputAction.Action:
					return "X";
				case InputAction.Jump:
					return "A";
				case InputAction.MoveLeft:
				case InputAction.MoveRight:
					return "LS";
			}
			return action.ToString();
		}
	}
}
