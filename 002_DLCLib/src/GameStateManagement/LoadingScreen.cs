using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
	/// <summary>
	/// Stands between one set of screens and the next: the current screens are told to exit, and
	/// once they are all gone the new screens are added in the order given, so the last one ends up
	/// on top.
	/// </summary>
	public class LoadingScreen : GameScreen
	{
		bool loadingIsSlow;
		bool otherScreensAreGone;
		Action onLoaded;
		GameScreen[] screensToLoad;

		private LoadingScreen(bool loadingIsSlow, Action onLoaded, GameScreen[] screensToLoad)
		{
			this.loadingIsSlow = loadingIsSlow;
			this.onLoaded = onLoaded;
			this.screensToLoad = screensToLoad;

			TransitionOnTime = TimeSpan.FromSeconds(0.5);
		}

		/// <summary>
		/// makeSound is passed on to every exiting screen. onLoaded, when given, runs after the new
		/// screens are added.
		/// </summary>
		public static void Load(ScreenManager screenManager, bool loadingIsSlow, bool makeSound, PlayerIndex? controllingPlayer, Action onLoaded, params GameScreen[] screensToLoad)
		{
			foreach (GameScreen screen in screenManager.GetScreens())
			{
				screen.ExitScreen(makeSound);
			}

			screenManager.AddScreen(new LoadingScreen(loadingIsSlow, onLoaded, screensToLoad), controllingPlayer);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// Set by Draw, so the new screens come in only after this screen has been shown alone
			// for a frame.
			if (otherScreensAreGone)
			{
				ScreenManager.RemoveScreen(this);

				foreach (GameScreen screen in screensToLoad)
				{
					ScreenManager.AddScreen(screen, ControllingPlayer);
				}

				if (onLoaded != null)
				{
					onLoaded();
				}

				// The load time is not passed on as one long frame.
				ScreenManager.Game.ResetElapsedTime();
			}
		}

		public override void Draw(GameTime gameTime)
		{
			if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
			{
				otherScreensAreGone = true;
			}

			if (loadingIsSlow)
			{
				SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
				SpriteFont font = ScreenManager.FontNormal;
				const string message = "Loading...";

				Vector2 textSize = font.MeasureString(message);
				Vector2 textPosition = (new Vector2(1280, 720) - textSize) / 2;

				spriteBatch.Begin();
				spriteBatch.DrawString(font, message, textPosition, Color.White * TransitionAlpha);
				spriteBatch.End();
			}
		}
	}
}
