/// <summary>
/// Helper for reading input from keyboard and gamepad. This class tracks both
/// the current and previous state of the input devices, and implements query
/// properties for high level input actions such as "move up through the menu"
/// or "pause the game".
/// </summary>

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Core.Extensions;

namespace Tweaker
{
  public class InputState
  {
    /// <summary>
    /// An analog input counts as a button press only past 0.8 of its travel.
    /// </summary>
    public static readonly float ANALOG_TOLERANCE = 0.8f;

    /// <summary>
    /// One slot per XNA player index, from One to Four.
    /// </summary>
    public const int MaxInputs = 4;

    public readonly KeyboardState[] CurrentKeyboardStates;
    public readonly GamePadState[] CurrentGamePadStates;

    public MouseState CurrentMouseState;

    public readonly KeyboardState[] LastKeyboardStates;
    public readonly GamePadState[] LastGamePadStates;

    public MouseState LastMouseState;

    public readonly bool[] GamePadWasConnected;

    /// <summary>
    /// The starting value is the centre of a 1280x720 screen: (640, 360).
    /// </summary>
    public Vector2 LastScaledMousePosition = new Vector2(1280 / 2, 720 / 2);

    public InputState()
    {
      CurrentKeyboardStates = new KeyboardState[MaxInputs];
      CurrentGamePadStates = new GamePadState[MaxInputs];

      LastKeyboardStates = new KeyboardState[MaxInputs];
      LastGamePadStates = new GamePadState[MaxInputs];

      GamePadWasConnected = new bool[MaxInputs];
    }

    public void Update(GamePadDeadZone deadZone)
    {
      LastMouseState = CurrentMouseState;
      CurrentMouseState = Mouse.GetState();

      // Read the current state of the keyboard and gamepad and store it.
      for (int i = 0; i < MaxInputs; i++)
      {
        // Current states are copied to Last before being read again. Reversing the order would
        // make every new-press check fail.
        LastKeyboardStates[i] = CurrentKeyboardStates[i];
        LastGamePadStates[i] = CurrentGamePadStates[i];

        CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
        CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, deadZone);

        // Keep track of whether a gamepad has ever been connected, so we can detect if it is unplugged.
        if (CurrentGamePadStates[i].IsConnected)
        {
          // This flag never resets, so it shows a pad was once connected even after it is
          // unplugged.
          GamePadWasConnected[i] = true;
        }
      }
    }

    #region Public methods
    public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
    {
      return IsKeyPress(key, controllingPlayer, true, out playerIndex);
    }

    public bool IsAnyKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
    {
      return IsKeyPress(key, controllingPlayer, false, out playerIndex);
    }

    /// <summary>
    /// Checks whether the given key is pressed.
    /// The controllingPlayer parameter specifies which player to read input for.
    /// If this is null, it will accept input from any player. When a keypress
    /// is detected, the output playerIndex reports which player pressed it.
    /// </summary>
    public bool IsKeyPress(Keys key, PlayerIndex? controllingPlayer, bool newKeyPressOnly, out PlayerIndex playerIndex)
    {
      if (controllingPlayer.HasValue)
      {
        // Read input from the specified player.
        playerIndex = controllingPlayer.Value;

        int i = (int)playerIndex;

        // A new press needs the key down now and up in the previous frame. Without that rule, the
        // action repeats on every frame the key is held.
        return (CurrentKeyboardStates[i].IsKeyDown(key) && (!newKeyPressOnly || LastKeyboardStates[i].IsKeyUp(key)));
      }
      else
      {
        // Accept input from any player.
        return (IsKeyPress(key, PlayerIndex.One, newKeyPressOnly, out playerIndex) ||
                IsKeyPress(key, PlayerIndex.Two, newKeyPressOnly, out playerIndex) ||
                IsKeyPress(key, PlayerIndex.Three, newKeyPressOnly, out playerIndex) ||
                IsKeyPress(key, PlayerIndex.Four, newKeyPressOnly, out playerIndex));
      }
    }

    public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
    {
      return IsButtonPress(button, controllingPlayer, true, out playerIndex);
    }

    public bool IsAnyButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
    {
      return IsButtonPress(button, controllingPlayer, false, out playerIndex);
    }

    public bool IsButtonPress(Buttons button, PlayerIndex? controllingPlayer, bool newButtonPressOnly, out PlayerIndex playerIndex)
    {
      if (controllingPlayer.HasValue)
      {
        // Read input from the specified player.
        playerIndex = controllingPlayer.Value;

        int i = (int)playerIndex;

        // IsButtonDown comes from Core.Extensions and is given the analog tolerance, so stick
        // directions count as buttons.
        return (CurrentGamePadStates[i].IsButtonDown(button, ANALOG_TOLERANCE)
                && (!newButtonPressOnly || !LastGamePadStates[i].IsButtonDown(button, ANALOG_TOLERANCE)));
      }
      else
      {
        // Accept input from any player.
        return (IsButtonPress(button, PlayerIndex.One, newButtonPressOnly, out playerIndex) ||
                IsButtonPress(button, PlayerIndex.Two, newButtonPressOnly, out playerIndex) ||
                IsButtonPress(button, PlayerIndex.Three, newButtonPressOnly, out playerIndex) ||
                IsButtonPress(button, PlayerIndex.Four, newButtonPressOnly, out playerIndex));
      }
    }

    public bool IsNewLeftMouseClick()
    {
      return (CurrentMouseState.LeftButton == ButtonState.Pressed &&
        LastMouseState.LeftButton == ButtonState.Released);
    }

    public bool IsNewRightMouseClick()
    {
      return (CurrentMouseState.RightButton == ButtonState.Pressed &&
        LastMouseState.RightButton == ButtonState.Released);
    }

    /// <summary>
    /// Checks for a "menu select" input action.
    /// The controllingPlayer parameter specifies which player to read input for.
    /// If this is null, it will accept input from any player. When a menu select
    /// is detected, the output playerIndex reports which player pressed it.
    /// </summary>
    public bool IsMenuSelectWithA(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
    {
      return (IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
              IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex));
    }

    public bool IsMenuSelectWithX(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
    {
      return (IsNewKeyPress(Keys.X, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.X, controllingPlayer, out playerIndex));
    }

    public bool IsMenuSelectWithY(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
    {
      return (IsNewKeyPress(Keys.Y, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.Y, controllingPlayer, out playerIndex));
    }

    /// <summary>
    /// Checks for a "menu cancel" input action.
    /// The controllingPlayer parameter specifies which player to read input for.
    /// If this is null, it will accept input from any player. When a menu cancel
    /// is detected, the output playerIndex reports which player pressed it.
    /// </summary>
    public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
    {
      return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex));
    }

    /// <summary>
    /// Up and down need new presses, so each press moves the selection by exactly one row.
    /// </summary>
    public bool IsMenuUp(PlayerIndex? controllingPlayer)
    {
      PlayerIndex playerIndex;

      return (IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex));
    }

    /// <summary>
    /// Unlike up and down, the caller decides whether holding the input keeps repeating.
    /// </summary>
    public bool IsMenuRight(PlayerIndex? controllingPlayer, bool newPressOnly, out PlayerIndex playerIndex)
    {
      return (IsKeyPress(Keys.Right, controllingPlayer, newPressOnly, out playerIndex) ||
          IsButtonPress(Buttons.DPadRight, controllingPlayer, newPressOnly, out playerIndex) ||
          IsButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, newPressOnly, out playerIndex));
    }

    public bool IsMenuLeft(PlayerIndex? controllingPlayer, bool newPressOnly, out PlayerIndex playerIndex)
    {
      return (IsKeyPress(Keys.Left, controllingPlayer, newPressOnly, out playerIndex) ||
          IsButtonPress(Buttons.DPadLeft, controllingPlayer, newPressOnly, out playerIndex) ||
          IsButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, newPressOnly, out playerIndex));
    }

    public bool IsMenuDown(PlayerIndex? controllingPlayer)
    {
      PlayerIndex playerIndex;

      return (IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
              IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex));
    }

    public bool IsTweakerMenu(PlayerIndex? controllingPlayer)
    {
        PlayerIndex playerIndex;

        // B also cancels the menu, so one press of B can count as both actions.
        return (IsNewKeyPress(Keys.OemTilde, controllingPlayer, out playerIndex) ||
            IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex));
    }
    #endregion
  }
}
