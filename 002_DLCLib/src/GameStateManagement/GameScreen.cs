using System;
using Microsoft.Xna.Framework;
using Core.Input;
using DLCLib.Audio;

namespace GameStateManagement
{
	/// <summary>
	/// A screen is a single layer that has update and draw logic, and which
	/// can be combined with other layers to build up a complex menu system.
	/// For instance the main menu, the options menu, the "are you sure you
	/// want to quit" message box, and the main game itself are all implemented
	/// as screens.
	/// </summary>
	public abstract class GameScreen
	{
		#region Fields

		/// <summary>
		/// Screens steal focus by default. A subclass clears this to let the screens below keep
		/// their focus.
		/// </summary>
		private bool stealsFocus = true;
		private TimeSpan transitionOnTime = TimeSpan.Zero;
		private TimeSpan transitionOffTime = TimeSpan.Zero;
		/// <summary>
		/// The position starts at 1, fully off, so a new screen fades in from transparent on its
		/// first updates.
		/// </summary>
		private float transitionPosition = 1;
		private ScreenState screenState = ScreenState.Hidden;
		private bool isPopup = false;
		private bool isExiting = false;
		private bool otherScreenHasFocus;
		private ScreenManager screenManager;
		private PlayerIndex? controllingPlayer;

		#endregion

		#region Properties


		/// <summary>
		/// Normally when one screen is brought up over the top of another,
		/// the first screen will transition off to make room for the new
		/// one. This property indicates whether the screen is only a small
		/// popup, in which case screens underneath it do not need to bother
		/// transitioning off.
		/// </summary>
		public bool IsPopup
		{
			get { return isPopup; }
			protected set { isPopup = value; }
		}


		/// <summary>
		/// Indicates whether this screen is popup in nature, not transitioning the other way.
		/// </summary>
		public bool StealsFocus
		{
			get { return stealsFocus; }
			protected set { stealsFocus = value; }
		}

		/// <summary>
		/// Gets the amount of time for which this screen transitions on,
		/// before it is active and takes input.
		/// </summary>
		public TimeSpan TransitionOnTime
		{
			get { return transitionOnTime; }
			set { transitionOnTime = value; }
		}


		/// <summary>
		/// Gets the amount of time for which the screen transitions off,
		/// before it is no longer active.
		/// </summary>
		public TimeSpan TransitionOffTime
		{
			get { return transitionOffTime; }
			set { transitionOffTime = value; }
		}


		/// <summary>
		/// Gets the current position of the screen transition, ranging
		/// from zero (fully active) to one (transitioned fully off).
		/// </summary>
		public float TransitionPosition
		{
			get { return transitionPosition; }
			protected set { transitionPosition = value; }
		}


		/// <summary>
		/// Gets the current alpha of the screen transition, ranging
		/// from one (fully active) to zero (transitioned fully off).
		/// </summary>
		public float TransitionAlpha
		{
			// Alpha is the inverse of position. For example, a position of 0.25 gives an alpha of
			// 0.75.
			get { return 1f - TransitionPosition; }
		}


		/// <summary>
		/// Gets the current screen transition state.
		/// </summary>
		public ScreenState ScreenState
		{
			get { return screenState; }
			protected set { screenState = value; }
		}


		/// <summary>
		/// There are two possible reasons why a screen might be transitioning
		/// off. It could be temporarily going away to make room for another
		/// screen that is on top of it, or it could be going away for good.
		/// This property indicates whether the screen is exiting for real:
		/// if set, the screen will automatically remove itself as soon as the
		/// transition finishes.
		/// </summary>
		public bool IsExiting
		{
			get { return isExiting; }
			protected internal set { isExiting = value; }
		}


		/// <summary>
		/// True while the screen is fading in or active and no screen above holds focus. A screen
		/// that is fading out or hidden is never active.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return !otherScreenHasFocus &&
						 (screenState == ScreenState.TransitionOn ||
						 screenState == ScreenState.Active);
			}
		}


		/// <summary>
		/// Gets the manager that this screen belongs to.
		/// </summary>
		public ScreenManager ScreenManager
		{
			get { return screenManager; }
			internal set { screenManager = value; }
		}


		/// <summary>
		/// Gets the index of the player who is currently controlling this screen,
		/// or null if it is accepting input from any player. This is used to lock
		/// the game to a specific player profile.
		/// </summary>
		public PlayerIndex? ControllingPlayer
		{
			get { return controllingPlayer; }
			internal set { controllingPlayer = value; }
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Load graphics content for the screen.
		/// </summary>
		public virtual void LoadContent()
		{
		}


		/// <summary>
		/// Unload content for the screen.
		/// </summary>
		public virtual void UnloadContent()
		{
		}

		#endregion


		#region Update and Draw

		/// <summary>
		/// Allows the screen to run logic, such as updating the transition position.
		/// Unlike HandleInput, this method is called regardless of whether the screen
		/// is active, hidden, or in the middle of a transition.
		/// </summary>
		public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Stored so that IsActive reflects this frame's focus.
			this.otherScreenHasFocus = otherScreenHasFocus;

			// An exiting screen always fades out, even when uncovered, and it is removed once the
			// position reaches 1.
			if (isExiting)
			{
				// If the screen is going away to die, it should transition off.
				screenState = ScreenState.TransitionOff;

				if (!UpdateTransition(gameTime, transitionOffTime, 1))
				{
					// When the transition finishes, remove the screen.
					ScreenManager.RemoveScreen(this);
				}
			}
			else if (coveredByOtherScreen)
			{
				// If the screen is covered by another, it should transition off.
				if (UpdateTransition(gameTime, transitionOffTime, 1))
				{
					// Still busy transitioning.
					screenState = ScreenState.TransitionOff;
				}
				else
				{
					// Transition finished!
					screenState = ScreenState.Hidden;
				}
			}
			else
			{
				// Otherwise the screen should transition on and become active.
				if (UpdateTransition(gameTime, transitionOnTime, -1))
				{
					// Still busy transitioning.
					screenState = ScreenState.TransitionOn;
				}
				else
				{
					// Transition finished!
					screenState = ScreenState.Active;
				}
			}
		}



		/// <summary>
		/// Helper for updating the screen transition position.
		/// </summary>
		private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
		{
			// How much should we move by?
			float transitionDelta;

			// A zero duration finishes the whole transition in one update. Otherwise each step is
			// the frame's share of the duration: a 16 ms frame over a 500 ms fade moves the
			// position by 0.032.
			if (time == TimeSpan.Zero)
				transitionDelta = 1;
			else
				transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
										 time.TotalMilliseconds);

			// Update the transition position.
			transitionPosition += transitionDelta * direction;

			// Did we reach the end of the transition?
			if (((direction < 0) && (transitionPosition <= 0)) ||
				((direction > 0) && (transitionPosition >= 1)))
			{
				// Clamping the overshoot keeps the position between 0 and 1. Returning false tells
				// the caller the end has been reached.
				transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
				return false;
			}

			// Otherwise we are still busy transitioning.
			return true;
		}


		/// <summary>
		/// Allows the screen to handle user input. Unlike Update, this method
		/// is only called when the screen is active, and not when some other
		/// screen has taken the focus.
		/// </summary>
		public virtual void HandleInput(InputState input)
		{
		}


		/// <summary>
		/// This is called when the screen should draw itself.
		/// </summary>
		public virtual void Draw(GameTime gameTime)
		{
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Tells the screen to go away. Unlike ScreenManager.RemoveScreen, which
		/// instantly kills the screen, this method respects the transition timings
		/// and will give the screen a chance to gradually transition off.
		/// </summary>
		public void ExitScreen()
		{
			ExitScreen(true);
		}

		/// <summary>
		/// Tells the screen to go away. Unlike ScreenManager.RemoveScreen, which
		/// instantly kills the screen, this method respects the transition timings
		/// and will give the screen a chance to gradually transition off.
		/// </summary>
		public virtual void ExitScreen(bool makeSound)
		{
			// The back sound plays whether the screen is removed now or fades out first.
			if (makeSound)
				DLCAudioManager.Instance.PlaySound(Sounds.menu_back.ToString());

			// With no fade-out time the screen is removed at once. Otherwise Update fades it out
			// and removes it when the fade is done.
			if (TransitionOffTime == TimeSpan.Zero)
			{
				// If the screen has a zero transition time, remove it immediately.
				ScreenManager.RemoveScreen(this);
			}
			else
			{
				// Otherwise flag that it should transition off and then exit.
				isExiting = true;
			}
		}

		#endregion
	}
}
