/*
 * A lazily created singleton holds a dictionary of keyboard and mouse bindings, starting from the
 * defaults, while gamepad actions come from a fixed table. UpdateFromSettings chooses the mode and
 * takes the saved bindings in place of the current ones. CheckAction branches on IsUsingGamepad:
 * in gamepad mode any listed button counts, otherwise the action's single Binding is tested for
 * its key, mouse buttons and wheel.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Input;
using Microsoft.Xna.Framework;
using DLCLib.Save;
using Microsoft.Xna.Framework.Input;

namespace DLCLib.Input
{
    /// <summary>
    /// Maps the game's actions to input. In keyboard mode each action has one rebindable key or
    /// mouse binding; in gamepad mode the buttons are fixed.
    /// </summary>
    public class DLCInputManager : InputManager<InputAction>
    {
        private static DLCInputManager instance;
        public static DLCInputManager Instance
        {
            get { return instance ?? (instance = new DLCInputManager()); }
        }

        /// <summary>
        /// Each action lists several buttons so the stick and the d-pad both work; this table is
        /// static and never rebound.
        /// </summary>
        protected static readonly Dictionary<InputAction, Buttons[]> GamepadBindings = new Dictionary<InputAction, Buttons[]>()
        {
            { InputAction.MoveLeft, new Buttons[] { Buttons.LeftThumbstickLeft, Buttons.DPadLeft } },
            { InputAction.MoveRight, new Buttons[] { Buttons.LeftThumbstickRight, Buttons.DPadRight } },
            { InputAction.MenuUp, new Buttons[] { Buttons.LeftThumbstickUp, Buttons.DPadUp } },
            { InputAction.MenuDown, new Buttons[] { Buttons.LeftThumbstickDown, Buttons.DPadDown } },
            { InputAction.Jump, new Buttons[] { Buttons.A } },
            { InputAction.Action, new Buttons[] { Buttons.X } }
        };

        public SerializableDictionary<InputAction, Binding> Bindings { get; protected set; }

        public DLCInputManager()
        {
            Bindings = CreateDefaultBindings();
        }

        public SerializableDictionary<InputAction, Binding> CreateDefaultBindings()
        {
            return new SerializableDictionary<InputAction, Binding>()
            {
                { InputAction.MoveLeft, new Binding() { Key = Keys.Left } },
                { InputAction.MoveRight, new Binding() { Key = Keys.Right } },
                { InputAction.MenuUp, new Binding() { Key = Keys.Up } },
                { InputAction.MenuDown, new Binding() { Key = Keys.Down } },
                { InputAction.Jump, new Binding() { Key = Keys.Space } },
                { InputAction.Action, new Binding() { Key = Keys.X } }
            };
        }

        /// <summary>
        /// With new this hides the base class's GetBinding, so a call made through an
        /// InputManager&lt;InputAction&gt; reference reaches the base version, not this dictionary.
        /// </summary>
        public new Binding GetBinding(InputAction action)
        {
            return Bindings[action];
        }

        /// <summary>
        /// Unless duplicates are allowed, any other action bound the same way is left unbound.
        /// </summary>
        public void BindAction(InputAction action, Binding binding, bool allowDuplicates)
        {
            if (!allowDuplicates)
            {
                // The keys are copied to a list first, so entries can be reassigned while the loop
                // walks them without enumerating the live collection.
                foreach (InputAction other in Bindings.Keys.ToList())
                {
                    // For example, binding X to Jump while Action holds X leaves Action with an
                    // empty Binding before Jump takes X; Jump's own entry may be cleared too, but
                    // the next assignment overwrites it.
                    if (Bindings[other].Equals(binding))
                    {
                        Bindings[other] = new Binding();
                    }
                }
            }
            Bindings[action] = binding;
        }

        public void ResetBindings()
        {
            Bindings = CreateDefaultBindings();
        }

        public void UpdateFromSettings(UserSettings settings, DLCUserSettings dlcSettings)
        {
            // Only USEGAMEPAD turns on gamepad mode; every other mode uses keyboard and mouse.
            IsUsingGamepad = settings.ControlsMode == ControlsModeEnum.USEGAMEPAD;
            Bindings = dlcSettings.Bindings;
        }

        public override bool CheckAction(InputAction action, InputState inputState, bool newInputOnly)
        {
            PlayerIndex playerIndex;
            if (IsUsingGamepad)
            {
                // A null controlling player passes a press from any pad; playerIndex receives that
                // value but is not read.
                return GamepadBindings[action].Any(button => inputState.IsButtonPress(button, null, newInputOnly, out playerIndex));
            }

            Binding binding = GetBinding(action);
            MouseState current = inputState.CurrentMouseState;
            MouseState last = inputState.LastMouseState;
            // A Key of None is skipped, so a binding that holds only mouse flags never matches a
            // key. The wheel compares the cumulative ScrollWheelValue between frames, so any
            // scroll counts whatever newInputOnly is: with 240 now and 120 before, MouseWheelUp
            // fires.
            return (binding.Key != Keys.None && inputState.IsKeyPress(binding.Key, null, newInputOnly, out playerIndex))
                || (binding.LeftMouse && IsMouseButtonPress(current.LeftButton, last.LeftButton, newInputOnly))
                || (binding.RightMouse && IsMouseButtonPress(current.RightButton, last.RightButton, newInputOnly))
                || (binding.MiddleMouse && IsMouseButtonPress(current.MiddleButton, last.MiddleButton, newInputOnly))
                || (binding.MouseWheelUp && current.ScrollWheelValue > last.ScrollWheelValue)
                || (binding.MouseWheelDown && current.ScrollWheelValue < last.ScrollWheelValue);
        }

        private static bool IsMouseButtonPress(ButtonState current, ButtonState last, bool newPressOnly)
        {
            // With newPressOnly a button held over two frames is false on the second; without it,
            // holding counts on every frame.
            return current == ButtonState.Pressed && (!newPressOnly || last == ButtonState.Released);
        }
    }
}
