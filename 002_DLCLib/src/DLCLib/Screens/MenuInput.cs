/*
 * Bundles the gamepad buttons, keys and input actions that trigger one menu choice with its label
 * and a callback that receives the pressing player's index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using DLCLib.Input;

namespace DLCLib.Screens
{
    public class MenuInput
    {
        public List<Buttons> Buttons;
        public List<Keys> Keys;
        public List<InputAction> Actions;
        public string Label;
        public Action<PlayerIndex> OnButtonPress;

        public MenuInput(List<Buttons> buttons, List<Keys> keys, List<InputAction> actions, string label, Action<PlayerIndex> onPressMethod)
        {
            Buttons = buttons;
            Keys = keys;
            // A null action list becomes an empty one; buttons and keys are stored as given, even
            // if null.
            Actions = actions ?? new List<InputAction>();
            Label = label;
            OnButtonPress = onPressMethod;
        }
    }
}
