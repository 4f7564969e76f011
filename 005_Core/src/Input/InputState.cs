#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Core.Extensions;
#endregion

namespace Core.Input
{
	/// <summary>
	/// This class holds all the input information.
	/// </summary>
	public class InputState
	{
	#region Properties


		/// <summary>
		/// Gets the maximum number of players handled by this input state.
		/// </summary>
		public const int MaxInputs = 4;

		/// <summary>
		/// Gets the keyboard states the current ones to reference.
		/// </summary>
		public readonly KeyboardState[] CurrentKeyboardStates;
		/// <summary>
		/// The keyboard is the same for every player, so this is the first player's state.
		/// </summary>
		public KeyboardState CurrentKeyboardState { get { return CurrentKeyboardStates[0]; } }
		/// <summary>
		/// Gets the gamepad states the current ones to reference.
		/// </summary>
		public readonly GamePadState[] CurrentGamePadStates;
		/// <summary>
		/// Gets the mouse state the current ones to reference.
		/// </summary>
		public MouseState CurrentMouseState;

		/// <summary>
		/// Gets the last keyboard states the last ones to reference.
		/// </summary>
		public readonly KeyboardState[] LastKeyboardStates;
		/// <summary>
		/// Gets the last gamepad states the last ones to reference.
		/// </summary>
		public readonly GamePadState[] LastGamePadStates;
		/// <summary>
		/// Gets the mouse state the last ones to reference.
		/// </summary>
		public MouseState LastMouseState;

		/// <summary>
		/// Gets if the gamepad was ever connected during the game.
		/// </summary>
		public readonly bool[] GamePadWasConnected;

		/// <summary>
		/// This is the tolerance for how far to the analog "trigger" must be held
		/// before it fires.
		/// </summary>
		public static readonly float ANALOG_TOLERANCE = 0.8f;

		/// <summary>
		/// Gets the last normalized mouse position.
		/// </summary>
		public Vector2 LastScaledMousePosition = new Vector2(1280/2f, 720/2f);

	#endregion

	#region Initialization


		/// <summary>
		/// Constructs a new input state.
		/// </summary>
		public InputState()
		{
			// Each array has one slot per player, so a PlayerIndex cast to int (0 to 3) indexes it
			// directly. The arrays must stay MaxInputs long to match the four PlayerIndex values.
			CurrentKeyboardStates = new KeyboardState[MaxInputs];
			CurrentGamePadStates = new GamePadState[MaxInputs];
			CurrentMouseState = new MouseState();

			LastKeyboardStates = new KeyboardState[MaxInputs];
			LastGamePadStates = new GamePadState[MaxInputs];
			LastMouseState = new MouseState();

			GamePadWasConnected = new bool[MaxInputs];
		}
		#endregion

		#region Public Methods

		
		/// <summary>
		/// Reads the latest state of the keyboard and gamepads.
		/// </summary>
		public void Update(GamePadDeadZone deadZone)
		{
			// The current state is shifted into the last state before the new read, so every "new
			// press" check compares this frame with the previous one. Calling Update twice in one
			// frame would make a fresh press look held.
			LastMouseState = CurrentMouseState;
			CurrentMouseState = Mouse.GetState();

			// All four slots are read every frame, whether or not anything is plugged in.
			for (int i = 0; i < MaxInputs; i++)
			{
				LastKeyboardStates[i] = CurrentKeyboardStates[i];
				LastGamePadStates[i] = CurrentGamePadStates[i];

				CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
				CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, deadZone);

				// Keep track of whether a gamepad has ever been
				// connected, so we can detect if it is unplugged.
				if (CurrentGamePadStates[i].IsConnected)
				{
					// This flag is only ever set, never cleared. A pad that was connected and
					// later unplugged reads IsConnected false while this stays true, which is what
					// lets callers tell "unplugged" from "never there".
					GamePadWasConnected[i] = true;
				}
			}
		}

		/// <summary>
		/// Helper for checking if a key was newly pressed during this update. The
		/// controllingPlayer parameter specifies which player to read input for.
		/// If this is null, it will accept input from any player. When a keypress
		/// is detected, the output playerIndex reports which player pressed it.
		/// </summary>
		public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			return IsKeyPress(key, controllingPlayer, true, out playerIndex);
		}

		/// <summary>
		/// Helper for checking if a key is down, whether newly pressed or held.
		/// </summary>
		public bool IsAnyKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			return IsKeyPress(key, controllingPlayer, false, out playerIndex);
		}

		/// <summary>
		/// Helper for checking if a key is pressed. The controllingPlayer parameter 
		/// specifies which player to read input for. If this is null, it will 
		/// accept input from any player. When a keypress is detected, the output 
		/// playerIndex reports which player pressed it.
		/// </summary>
		public bool IsKeyPress(Keys key, PlayerIndex? controllingPlayer, bool newKeyPressOnly, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				// Read input from the specified player.
				playerIndex = controllingPlayer.Value;
				// The cast relies on PlayerIndex.One through Four being 0 through 3, matching the
				// array slots.
				int i = (int)playerIndex;

				// With newKeyPressOnly the key must have been up last frame. Before the second
				// Update the last states are still default, with every key up, so a key held at
				// start-up counts as new once.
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

		/// <summary>
		/// Helper for checking if a button was newly pressed during this update.
		/// The controllingPlayer parameter specifies which player to read input for.
		/// If this is null, it will accept input from any player. When a button press
		/// is detected, the output playerIndex reports which player pressed it.
		/// </summary>
		public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			return IsButtonPress(button, controllingPlayer, true, out playerIndex);
		}

		/// <summary>
		/// Helper for checking if a button is down, whether newly pressed or held.
		/// </summary>
		public bool IsAnyButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			return IsButtonPress(button, controllingPlayer, false, out playerIndex);
		}

		/// <summary>
		/// Helper for checking if a button was newly pressed during this update.
		/// The controllingPlayer parameter specifies which player to read input for.
		/// If this is null, it will accept input from any player. When a button press
		/// is detected, the output playerIndex reports which player pressed it.
		/// </summary>
		public bool IsButtonPress(Buttons button, PlayerIndex? controllingPlayer, bool newButtonPressOnly, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				// Read input from the specified player.
				playerIndex = controllingPlayer.Value;
				int i = (int)playerIndex;

				// The same ANALOG_TOLERANCE threshold decides both frames, so a trigger counts as
				// newly pressed only on the frame it first crosses the threshold.
				return (CurrentGamePadStates[i].IsButtonDown(button, ANALOG_TOLERANCE) &&
						(!newButtonPressOnly || !LastGamePadStates[i].IsButtonDown(button, ANALOG_TOLERANCE)));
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

		/// <summary>
		/// Helper for checking if the left mouse button was newly clicked during this update.
		/// </summary>
		public bool IsNewLeftMouseClick()
		{
			// This is true only on the frame the button goes from released to pressed. Holding the
			// button returns false after that first frame.
			return (CurrentMouseState.LeftButton == ButtonState.Pressed && LastMouseState.LeftButton == ButtonState.Released);
		}

		/// <summary>
		/// Helper for checking if the right mouse button was newly clicked during this update.
		/// </summary>
		public bool IsNewRightMouseClick()
		{
			return (CurrentMouseState.RightButton == ButtonState.Pressed && LastMouseState.RightButton == ButtonState.Released);
		}

		/// <summary>
		/// Helper for checking if the middle mouse button was newly clicked during this update.
		/// </summary>
		public bool IsNewMiddleMouseClick()
		{
			return (CurrentMouseState.MiddleButton == ButtonState.Pressed && LastMouseState.MiddleButton == ButtonState.Released);
		}

		/// <summary>
		/// Checks for a "menu select" input action from the specified player.
		/// </summary>
		public bool IsMenuSelectWithA(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			// The output playerIndex comes from the check that matched. When none match, it comes
			// from the last check, the Start button.
			return (IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
					IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex));
		}

		/// <summary>
		/// Checks for a "menu select" input action from the specified player.
		/// </summary>
		public bool IsMenuSelectWithX(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			return (IsNewKeyPress(Keys.X, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.X, controllingPlayer, out playerIndex));
		}

		/// <summary>
		/// Checks for a "menu select" input action from the specified player.
		/// </summary>
		public bool IsMenuSelectWithY(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			return (IsNewKeyPress(Keys.Y, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.Y, controllingPlayer, out playerIndex));
		}

		/// <summary>
		/// Checks for a "menu cancel" input action from the specified player.
		/// </summary>
		public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex));
		}

		/// <summary>
		/// Checks for a "menu up" input action from the specified player.
		/// </summary>
		public bool IsMenuUp(PlayerIndex? controllingPlayer)
		{
			PlayerIndex playerIndex;

			return (IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex));
		}

		/// <summary>
		/// Checks for a "menu right" input action from the specified player.
		/// </summary>
		public bool IsMenuRight(PlayerIndex? controllingPlayer, bool newPressOnly, out PlayerIndex playerIndex)
		{
			// Passing newPressOnly as false makes a held direction report true every frame.
			// Callers that want one step per press pass true.
			return (IsKeyPress(Keys.Right, controllingPlayer, newPressOnly, out playerIndex) ||
					IsButtonPress(Buttons.DPadRight, controllingPlayer, newPressOnly, out playerIndex) ||
					IsButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, newPressOnly, out playerIndex));
		}

		/// <summary>
		/// Checks for a "menu left" input action from the specified player.
		/// </summary>
		public bool IsMenuLeft(PlayerIndex? controllingPlayer, bool newPressOnly, out PlayerIndex playerIndex)
		{
			return (IsKeyPress(Keys.Left, controllingPlayer, newPressOnly, out playerIndex) ||
					IsButtonPress(Buttons.DPadLeft, controllingPlayer, newPressOnly, out playerIndex) ||
					IsButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, newPressOnly, out playerIndex));
		}

		/// <summary>
		/// Checks for a "menu down" input action from the specified player.
		/// </summary>
		public bool IsMenuDown(PlayerIndex? controllingPlayer)
		{
			PlayerIndex playerIndex;

			return (IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex));
		}

		/// <summary>
		/// Checks for a "pause the game" input action from the specified player.
		/// </summary>
		public bool IsPauseGame(PlayerIndex? controllingPlayer)
		{
			PlayerIndex playerIndex;

			return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex));
		}

		/// <summary>
		/// Checks for a "tweakable menu" input action from the specified player.
		/// </summary>
		public bool IsTweakerMenu(PlayerIndex? controllingPlayer)
		{
			PlayerIndex playerIndex;

			return (IsNewKeyPress(Keys.OemTilde, controllingPlayer, out playerIndex) ||
					IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex));
		}


		#endregion
	}

}
