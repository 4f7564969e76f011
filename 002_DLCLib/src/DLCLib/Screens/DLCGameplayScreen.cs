using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Core;
using DLCLib;
using Core.Input;
using DLCLib.Screens;
using GameStateManagement;
using DLCLib.DLC;
using Tweaker;
using Microsoft.Xna.Framework.Audio;

namespace DLCLib.Screens
{
	/// <summary>
	/// This screen implements the actual game logic. It is just a
	/// placeholder to get the idea across: you'll probably want to
	/// put some more interesting gameplay in here!
	/// </summary>
	public class DLCGameplayScreen : GameplayScreen
	{

		#region Content


		public override void LoadContent()
		{
			// Order: packs load first, then the scene, then base. The base's ResetElapsedTime
			// therefore comes after the scene load.
			Singleton<DLCManager>.Instance.LoadContent();

			// Load the cool, perfect scene
			Singleton<SceneManager>.Instance.LoadScene();
			
			base.LoadContent();
		}

		public override void UnloadContent()
		{
		}


		#endregion

		#region Update and Draw

		/// <summary>
		/// Lets the game respond to player input. Unlike the Update method,
		/// this will only be called when the gameplay screen is active.
		/// </summary>
		public override void HandleInput(Core.Input.InputState input)
		{
			// The open tweaker overlay takes the input, so the Escape that closes it does not pause.
			if (Singleton<TweakMan>.Instance.Screen.Enabled)
				return;
			base.HandleInput(input);

			PlayerIndex playerIndex = this.ControllingPlayer.Value;

			// The tweaker overlay opens from gameplay; it closes itself on cancel.
			if (!Singleton<TweakMan>.Instance.Screen.Enabled && input.IsTweakerMenu(this.ControllingPlayer))
				Singleton<TweakMan>.Instance.ToggleTweakerScreen(playerIndex);
			
			// Scene input is handled only while this screen is active, so input stays with
			// whatever screen covers it.
			if (this.IsActive)
			{
				Singleton<SceneManager>.Instance.HandleInput(input, playerIndex);
			}
		}


		/// <summary>
		/// Updates the state of the game. This method checks the GameScreen.IsActive
		/// property, so the game world will be updated when the game screen is active,
		/// but not when a pop-up is covering the screen.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// The game is running if:
			// - The console isn't enabled
			if (!Singleton<TweakMan>.Instance.Screen.Enabled)
			{
				// The scene keeps running under the menu screen. It stops under the store screen
				// and while the tweak console is enabled.
				if(this.IsActive || DLCScreenManager.Instance.IsMenuScreenOnTop())
				{
					if(!DLCScreenManager.Instance.IsStoreScreenOnTop())
					{
						Core.Singleton<SceneManager>.Instance.Update(gameTime);
					}
				}
			}
		}


		/// <summary>
		/// Draws the gameplay screen.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			Core.Singleton<SceneManager>.Instance.Draw(gameTime, this.ScreenManager.SpriteBatch);
		}


		#endregion
	}
}
