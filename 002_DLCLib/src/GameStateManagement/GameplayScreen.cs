using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Core;
using Core.Input;
using DLCLib;
using DLCLib.Audio;
using DLCLib.Screens;
using DLCLib.DLC;

namespace GameStateManagement
{
	/// <summary>
	/// This screen implements the actual game logic. It is just a
	/// placeholder to get the idea across: you'll probably want to
	/// put some more interesting gameplay in here!
	/// </summary>
	public class GameplayScreen : GameScreen
	{
		/// <summary>
		/// This is 1 while another screen covers this one, otherwise 0. It is halved when
		/// darkening.
		/// </summary>
		protected float pauseAlpha;

		#region Initialization

		public GameplayScreen()
		{
			this.TransitionOnTime = TimeSpan.FromSeconds(1.5);
			this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
		}
		
		public override void LoadContent()
		{
			// Collects garbage left over from loading now rather than during play.
			GC.Collect();

            // Keeps the load time from being reported as one long frame to the first Update.
            this.ScreenManager.Game.ResetElapsedTime();
			
            this.ScreenManager.SetMouseVisibility(false);
            
		}

		#endregion

		#region Update and Draw


		/// <summary>
		/// Updates the state of the game. This method checks the GameScreen.IsActive
		/// property, so the game world will be updated when the game screen is active,
		/// but not when a pop-up is covering the screen.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Passes false so the base transition logic never treats this screen as covered. The
			// darkening under a cover is handled through pauseAlpha instead.
			base.Update(gameTime, otherScreenHasFocus, false);

			// If coveredByOtherScreen is true, the game is fading
			// out because you opened the pause menu. Pressing cancel
			// a second time should not take you back to the pause menu!
			if (coveredByOtherScreen)
			{
				this.pauseAlpha = 1f;
			}
			else
			{
				this.pauseAlpha = 0f;
			}

		}

		/// <summary>
		/// Lets the game respond to player input. Unlike the Update method,
		/// this will only be called when the gameplay screen is active.
		/// </summary>
		public override void HandleInput(InputState input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}


			// Look up inputs for the active player profile.
			int playerIndex = (int)ControllingPlayer.Value;

			GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

			// Look up inputs for the active player profile.
			bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndex];

			bool guideIsVisible = false;

			guideIsVisible = Microsoft.Xna.Framework.GamerServices.Guide.IsVisible;

			// The game should pause if
			// 1.) We specify a controlling player and this player presses start
			// 2.) Either the gamepad is dicsonnected and a key was pressed
			// 3.) The game loses focus
			// 4.) Guide is visible
			if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected || guideIsVisible || !this.ScreenManager.Game.IsActive)
			{
				// Pausing requires the "pause" pack to be purchased, no NIS holding control, and
				// the scene allowing it. Otherwise every pause trigger, including focus loss, is
				// ignored.
				if (Singleton<DLCManager>.Instance.IsPurchased("pause", true) && !Singleton<SceneManager>.Instance.CurrentScene.NISManager.HasControl && Singleton<SceneManager>.Instance.CurrentScene.IsPauseAllowed)
				{
					this.ScreenManager.AddScreen(new DLCLib.Screens.MainMenuScreen(true), ControllingPlayer);
				}
			}

			
		}

		/// <summary>
		/// Draws the gameplay screen.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{

			// Gradually fade in or out depending on whether we are coverec by the pause screen.
			if (this.TransitionPosition > 0 || this.pauseAlpha > 0)
			{
				// With a pause cover and a full transition on, this gives Lerp(0, 1, 0.5) = 0.5,
				// half dark. With no cover and TransitionAlpha at 0.4, it gives 0.6.
				float alpha = MathHelper.Lerp(1f - this.TransitionAlpha, 1f, this.pauseAlpha / 2);
				this.ScreenManager.FadeBackBufferToBlack(alpha, this.ScreenManager.SpriteBatch);
			}
		}


		#endregion
	}
}
