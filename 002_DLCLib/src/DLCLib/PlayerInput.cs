using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Core.Input;
using DLCLib.Input;

namespace DLCLib
{
    /// <summary>
    /// One frame of the player's controls: the bound keys or the pad (A jumps, X attacks and
    /// activates, left stick or D-pad moves). Attack and Activate share one button.
    /// </summary>
    public struct PlayerInput
    {
        public static readonly PlayerInput Empty = new PlayerInput();

        public bool Jump;
        public bool Attack;
        public bool Activate;
        /// <summary>
        /// X runs from -1 (left) to 1 (right); Y is always 0.
        /// </summary>
        public Vector2 MovementVector;

        public PlayerInput(InputState input, int playerIndex)
        {
            GamePadState gamePad = input.CurrentGamePadStates[playerIndex];

            Jump = gamePad.IsButtonDown(Buttons.A) || DLCInputManager.Instance.CheckAction(InputAction.Jump, input);
            Attack = gamePad.IsButtonDown(Buttons.X) || DLCInputManager.Instance.CheckAction(InputAction.Action, input);
            Activate = Attack;

            MovementVector = new Vector2(gamePad.ThumbSticks.Left.X, 0f);
            if (gamePad.IsButtonDown(Buttons.DPadLeft) || DLCInputManager.Instance.CheckAction(InputAction.MoveLeft, input))
            {
                MovementVector.X = -1f;
            }
            else if (gamePad.IsButtonDown(Buttons.DPadRight) || DLCInputManager.Instance.CheckAction(InputAction.MoveRight, input))
            {
                MovementVector.X = 1f;
            }
        }
    }
}
