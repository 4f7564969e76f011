#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Core.Extensions;
#endregion

namespace Core.Input
{
	/// <summary>
	/// Manages the reading of input devices for a specified input state.
	/// </summary>
	public class InputManager<T>
	{
	#region Properties

        /// <summary>
        /// One InputState is created per manager and reused for its whole life. It holds both the
        /// current and the previous frame.
        /// </summary>
        private InputState input = new InputState();
        public InputState InputState { get { return input; } }

        /// <summary>
        /// Gets or sets whether the mouse is being used.
        /// </summary>
        public bool IsUsingMouse
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether the gamepad is being used.
        /// </summary>
        public bool IsUsingGamepad
        {
            get;
            set;
        }

        /// <summary>
        /// So that when the game is unpaused, we don't get massive spikes in updating
        /// due to the higher elapsed time.
        /// </summary>
        public bool JustUnpaused;

        /// <summary>
        /// Last input state (used to compare to see if states changed).
        /// </summary>
        private InputState lastInput;

	#endregion

		public InputManager()
		{
		}

        /// <summary>
        /// See if the mouse position has changed.
        /// </summary>
        public bool DidMouseMoveThisFrame()
        {
            bool returnValue = false;
            // Only the pointer position counts here. Button clicks and wheel changes do not.
            returnValue = input.LastMouseState.X != input.CurrentMouseState.X || input.LastMouseState.Y != input.CurrentMouseState.Y;
            return returnValue;
        }

        /// <summary>
        /// Gets a binding for a particular action.
        /// </summary>
        public Binding GetBinding(T action)
        {
            return new Binding();
        }

        /// <summary>
        /// Checks if a particular action is currently happening by user input,
        /// and optionally also checks if the input action just happened (e.g.
        /// was a new button press or key press).
        /// </summary>
        public virtual bool CheckAction(T action, InputState inputState)
        {
            // Defaults to accepting a held input as well as a new one.
            return CheckAction(action, inputState, false);
        }

        /// <summary>
        /// Checks if a particular action is currently happening by user input,
        /// and optionally also checks if the input action just happened (e.g.
        /// was a new button press or key press).
        /// </summary>
        public virtual bool CheckAction(T action, InputState inputState, bool newInputOnly)
        {
            // The base class answers false for every action, so subclasses must override this to
            // map actions to input.
            return false;
        }

        /// <summary>
        /// Updates the input manager's input state based on what keys or buttons
        /// the user is currently touching on the controller of choice.  Updates
        /// the game engine's last input state and the current input state accordingly.
        /// </summary>
        public virtual void Update(GameTime gameTime, GamePadDeadZone deadZoneType)
        {
            lastInput = input;
            // The edge checks work because InputState itself keeps the previous frame's states.
            input.Update(deadZoneType);
        }
	}
}
