/*
 * Shows the welcome message box when a new game starts. A single input accepts with A, B, Back,
 * Space, Enter, Escape or the Action and Jump actions, is labelled "Well isn't that nice", and
 * closes the box through OnAccept.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Input;

using DLCLib.Input;
using DLCLib.Screens;

using GameStateManagement;

 
namespace DLCLib.Scripts.LFOD
{
	public class Intro
	{
		public static void OnNewGame()
		{
			MessageBoxScreen introScreen = new MessageBoxScreen("Welcome to DLC Quest: Live Freemium or Die!\n" +
				"\n" +
				"Thank you for purchasing the Game of the Year Edition. You have been granted early access to" +
				" the following abilities:\n\n" +
				"Moving and Jumping\n" +
				"Audio\n" +
				"Animation\n" +
				"Pausing\n\n" +
				"Have fun!");

			List<Buttons> buttons = new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back };
			List<Keys> keys = new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape };
			List<InputAction> actions = new List<InputAction>();
			actions.Add(InputAction.Action);
			actions.Add(InputAction.Jump);

			// The input fills the first of the three slots, and the other two stay empty.
			introScreen.SetInputs(new MenuInput(buttons, keys, actions, "Well isn't that nice", introScreen.OnAccept),
									null,
									null);
			// The box opens for whichever player currently has control.
			DLCScreenManager.Instance.AddScreen(introScreen, DLCScreenManager.Instance.GetControllingPlayer());
		}
	}
}
