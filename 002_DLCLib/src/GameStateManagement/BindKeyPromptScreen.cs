/*
 * A popup that asks the player to press a key for one input action and binds it. LoadContent
 * builds a bordered, centred text box, registers a hidden B/Escape cancel input, and installs a
 * KeybindInputReceiver on the window hook so key presses reach HandleBinding. Any key except Tab
 * is bound and raises Accepted; cancelling raises Cancelled. Both paths end in Exit, which
 * detaches the receiver and closes the screen.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using DLCLib.Screens;

using Core.Input;
using HUD;
using DLCLib.Input;

 
namespace GameStateManagement
{
	public class BindKeyPromptScreen : DLCLib.Screens.DLCMenuScreen
	{
		public event EventHandler<PlayerIndexEventArgs> Accepted;
		public event EventHandler<PlayerIndexEventArgs> Cancelled;

		protected string message;

		protected HUDText text;
		protected HUDContainer textContainer;
		protected InputAction action;
		protected KeybindInputReceiver inputReceiver;

		public BindKeyPromptScreen(InputAction action)
		{
			this.action = action;
			// For MoveLeft the prompt reads: Press a key for "Move Left".
			message = "Press a key for \"" + InputUtil.GetInputActionString(action) + "\"";
			IsPopup = true;
		}

		/// <summary>
		/// The parameter hides the field of the same name. Text is wrapped to 684 px in the normal
		/// font, and the box is 20 px wider and 50 px taller than the text. text and textContainer
		/// must already exist, so this only works after LoadContent.
		/// </summary>
		protected void SetData(string message)
		{
			message = DLCLib.TextUtil.FitStringToWidth(GameStateManagement.ScreenManager.Instance.FontNormal, message, 684f);

			text.ClearString();
			text.Append(message);

			text.SetSize(text.MeasureString());

			textContainer.SetSize(text.GetSize() + new Vector2(20f, 50f));
		}

		#region Initialization

		/// <summary>
		/// Load graphics content for the screen.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();

			textContainer = new HUDContainer(new Vector2(300, 100));
			textContainer.BackgroundColor = Color.White;
			textContainer.Tint = Color.Black;
			textContainer.HasBorder = true;
			textContainer.BorderThickness = 3f;
			textContainer.HasDropShadow = true;
			textContainer.DropShadowColor = Color.Black;
			textContainer.DropShadowOffset = new Vector2(6);

			text = DLCLib.HUD.HUDUtil.CreateText(GameStateManagement.ScreenManager.Instance.FontNormal, 1);
			text.TextAlignment = HUDText.TextAlignmentEnum.Left;
			text.Tint = Color.Black;
			text.TextDropShadowColor = Color.DarkGray;
			textContainer.AddElement(text, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center
			});

			AddElement(textContainer, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center
			});

			SetData(message);

			var buttons = new List<Buttons>
			{
				Buttons.B
			};
			var keys = new List<Keys>
			{
				Keys.Escape
			};
			// Cancelling is the only menu input, and its panel is hidden, so no button hint is
			// shown.
			EnableInput(null,
						new DLCLib.Screens.MenuInput(buttons, keys, null, "Cancel", OnCancel),
						null);
			inputPanel.Visible = false;
			container.Layout();

			inputReceiver = new KeybindInputReceiver();
			// Only keyboard presses can become bindings.
			inputReceiver.AllowMouseInput = false;
			inputReceiver.BindingReceived += HandleBinding;
			// This replaces whatever receiver the window hook had, until Exit clears it.
			InputWindowHook.Instance.InputReceiver = inputReceiver;
		}

		public void HandleBinding(Core.Input.Binding binding)
		{
			Console.WriteLine("Received binding for " + InputUtil.GetInputActionString(action) + ": " + binding.Key);
			// Tab is ignored and the prompt stays open for another key.
			if (binding.Key == Keys.Tab)
			{
				return;
			}
			DLCInputManager.Instance.BindAction(action, binding, false);

			// The receiver is cleared before Accepted handlers run; Exit clears it again.
			InputWindowHook.Instance.InputReceiver = null;

			if (Accepted != null)
			{
				// Accepted always reports PlayerIndex.One, whoever pressed the key.
				Accepted(this, new PlayerIndexEventArgs(PlayerIndex.One));
			}

			Exit();
		}

		protected void Exit()
		{
			// Used by both accepting and cancelling, so the hook never keeps this screen's
			// receiver after it closes.
			InputWindowHook.Instance.InputReceiver = null;

			DisableInput();
			inputPanel.Visible = false;

			ExitScreen();
		}

		public void OnCancel(PlayerIndex index)
		{
			if (Cancelled != null)
			{
				Cancelled(this, new PlayerIndexEventArgs(index));
			}

			Exit();
		}
		#endregion

		#region Update and Draw

		/// <summary>
		/// Updates the menu.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		/// <summary>
		/// Draws the menu.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			float fadingOpacity = 0.5f;
			// The background darkens with the transition, up to half: a TransitionAlpha of 1 gives
			// opacity 0.5.
			float opacity = MathHelper.Lerp(0f, fadingOpacity, TransitionAlpha);
			ScreenManager.FadeBackBufferToBlack(opacity, ScreenManager.SpriteBatch);

			base.Draw(gameTime);
		}
		#endregion
	}
}
