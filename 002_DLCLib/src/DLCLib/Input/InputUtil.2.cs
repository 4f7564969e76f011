/*
 * Turns input actions into display text for menus and prompts. The keyboard and mouse path asks
 * the input manager for the current binding. The gamepad path uses fixed labels instead of
 * bindings.
 */
using System;

namespace DLCLib.Input
{
    public class InputUtil
    {
        /// <summary>
        /// Gives readable labels for six actions and falls back to the enum member name for every
        /// other action.
        /// </summary>
        public static string GetInputActionString(InputAction action)
        {
            switch(action)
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
                default:
                    return action.ToString();
            }
        }

        public static string GetFriendlyButtonName(InputAction action)
        {
            bool isGamepad = DLCInputManager.Instance.IsUsingGamepad;

            // A binding counts as unset only when it has no key and none of the five mouse buttons
            // or wheel directions; in that case "(None)" is shown.
            if(!isGamepad)
            {
                Core.Input.Binding key = DLCInputManager.Instance.GetBinding(action);
                if (key.Key == Microsoft.Xna.Framework.Input.Keys.None &&
                    key.LeftMouse == false &&
                    key.MiddleMouse == false &&
                    key.MouseWheelDown == false &&
                    key.MouseWheelUp == false &&
                    key.RightMouse == false)
                {
                    return "(None)";
                }

                return key.ToString();
            }

            // Gamepad labels are fixed rather than read from bindings, and both move directions
            // share the left stick label.
            switch(action)
            {
                case InputAction.Action:
                    return "X";
                case InputAction.Jump:
                    return "A";
                case InputAction.MoveLeft:
                case InputAction.MoveRight:
                    return "LS";
                default:
                    return action.ToString();
            }
        }
    }
}
