using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using DLCLib.Screens;
using DLCLib.Input;
using HUD;

namespace GameStateManagement
{
	/// <summary>
	/// A popup message over the screens below it. Unless its inputs are set, A accepts and B
	/// cancels; either closes the box after raising its event.
	/// </summary>
	public class MessageBoxScreen : DLCMenuScreen
	{
		public event EventHandler<PlayerIndexEventArgs> Accepted;
		public event EventHandler<PlayerIndexEventArgs> Cancelled;

		protected string message;

		protected HUDText text;
		protected HUDContainer textContainer;

		public MessageBoxScreen(string message)
		{
			this.message = message;
			IsPopup = true;

			TransitionOnTime = TimeSpan.FromSeconds(0.2);
			TransitionOffTime = TimeSpan.FromSeconds(0.2);
		}

		/// <summary>
		/// The text is wrapped at 684 pixels and the box padded 20 across and 50 down around it.
		/// </summary>
		protected void SetData(string message)
		{
			message = DLCLib.TextUtil.FitStringToWidth(ScreenManager.FontNormal, message, 684f);

			text.ClearString();
			text.Append(message);

			text.SetSize(text.MeasureString());

			textContainer.SetSize(text.GetSize() + new Vector2(20f, 50f));
		}

		/// <summary>
		/// Replaces the hints and inputs of the box; null leaves a slot empty.
		/// </summary>
		public void SetInputs(MenuInput left, MenuInput center, MenuInput right)
		{
			EnableInput(left, center, right);
		}

		public override void LoadContent()
		{
			base.LoadContent();

			textContainer = new HUDContainer(new Vector2(300, 100));
			textContainer.BackgroundColor = Color.White;
			textContainer.HasBorder = true;
			textContainer.BorderThickness = 3f;
			textContainer.HasDropShadow = true;
			textContainer.DropShadowColor = Color.Black;
			textContainer.DropShadowOffset = new Vector2(6);

			text = DLCLib.HUD.HUDUtil.CreateText(ScreenManager.FontNormal, 1);
			text.TextAlignment = HUDText.TextAlignmentEnum.Center;
			text.Tint = Color.Black;
			text.TextDropShadowColor = Color.DarkGray;
			textContainer.AddElement(text, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center
			});

			SetData(message);
			inputPanel.Visible = true;

			if (!isInputEnabled)
			{
				EnableInput(new MenuInput(new List<Buttons> { Buttons.A }, new List<Keys> { Keys.Space, Keys.Enter }, new List<InputAction> { InputAction.Action, InputAction.Jump }, "OK", OnAccept),
							null,
							new MenuInput(new List<Buttons> { Buttons.B }, new List<Keys> { Keys.Escape }, null, "Cancel", OnCancel));
			}

			// The hints sit just under the box, clear of the covered screen's hints at the bottom.
			container.ClearElements();
			AddElement(textContainer, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center
			});
			AddElement(inputPanel, new AlignmentConstraints
			{
				AlignmentType = Alignment.Center,
				VerticalPad = (textContainer.Size.Y + inputPanel.Size.Y) / 2f + 20f
			});
			container.Layout();
		}

		public void OnAccept(PlayerIndex playerIndex)
		{
			if (Accepted != null)
			{
				Accepted(this, new PlayerIndexEventArgs(playerIndex));
			}

			Exit();
		}

		public void OnCancel(PlayerIndex playerIndex)
		{
			if (Cancelled != null)
			{
				Cancelled(this, new PlayerIndexEventArgs(playerIndex));
			}

			Exit();
		}

		/// <summary>
		/// Input is switched off first, so the press that closed the box is not taken twice while
		/// it fades out.
		/// </summary>
		protected void Exit()
		{
			DisableInput();
			ExitScreen();
		}

		public override void Draw(GameTime gameTime)
		{
			// The screens below dim toward 50% black as the box comes in.
			ScreenManager.FadeBackBufferToBlack(MathHelper.Lerp(0f, 0.5f, TransitionAlpha), ScreenManager.SpriteBatch);

			base.Draw(gameTime);
		}
	}
}
