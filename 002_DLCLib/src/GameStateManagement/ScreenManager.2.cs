#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Core;
using DLCLib;
using DLCLib.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DLCLib.Input;
using SpriteSheetRuntime;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains the stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Set by the constructor, so the most recently constructed manager wins.
        /// DLCScreenManager.Instance casts this field.
        /// </summary>
        public static ScreenManager Instance;
        #region Fields

        /// <summary>
        /// Both collections are null until Initialize runs.
        /// </summary>
        public Core.TimerCollection GlobalTimers { get { return timers; } }
        public Core.InterpolatorCollection GlobalInterpolators { get { return interpolators; } }

        protected List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Reused every frame to avoid allocating. RemoveScreen also removes from it, so a screen
        /// removed mid-frame is not updated later in the same frame.
        /// </summary>
        protected List<GameScreen> screensToUpdate = new List<GameScreen>();

        public SpriteSheet SpriteSheet { get; protected set; }

        protected TimerCollection timers;
        protected InterpolatorCollection interpolators;

        public static bool USE_XBOX_SAFE_AREA = true;
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }
        public SpriteFont FontNormal { get { return fontNormal; } }
        bool traceEnabled;
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        public Texture2D BlankTexture { get { return blankTexture; } }
        SpriteBatch spriteBatch;
        SpriteFont fontNormal;
        public bool HandledException = false;
        Texture2D blankTexture;

        /// <summary>
        /// Set only after base.Initialize. DrawableGameComponent.Initialize calls LoadContent, and
        /// that call loads every screen added so far. Screens added later load in AddScreen
        /// instead, so no screen loads twice.
        /// </summary>
        bool isInitialized;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager( Game game ) : base(game)
        {
            ScreenManager.Instance = this;
        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;

            // Timers are created after LoadContent has run, so screen LoadContent must not use
            // GlobalTimers.
            timers = new TimerCollection();
            interpolators = new InterpolatorCollection();
        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch( GraphicsDevice );
            fontNormal = Singleton<DLCContentManager>.Instance.Load<SpriteFont>( System.IO.Path.Combine( "font", "menu" ) ); 
            
            // create a blank pixel
            this.blankTexture = new Texture2D( this.Game.GraphicsDevice, 1, 1 );
            this.blankTexture.SetData( new Color[] { Color.White } ); 

            // Tell each of the screens to load their content.
            foreach ( GameScreen screen in screens )
            {
                screen.LoadContent();
            }
        }

        void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            SetMouseVisibility(Game.IsMouseVisible);
        }

        void Game_Activated( object sender, EventArgs e )
        {
            SetMouseVisibility( Game.IsMouseVisible );
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach ( GameScreen screen in screens )
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Sets the controlling player on every screen.
        /// </summary>
        public void SetControllingPlayer( PlayerIndex? controllingPlayer )
        {
            // Tell all the screens who our player is:            
            foreach ( GameScreen screen in screens )
            {
                screen.ControllingPlayer = controllingPlayer;
            }
        }

        /// <summary>
        /// Returns the top screen's player, or null when the stack is empty. AddScreen(screen) uses
        /// this, so a new screen inherits the top screen's player.
        /// </summary>
        public PlayerIndex? GetControllingPlayer()
        {
            if ( screens.Count > 0 )
                return screens[ screens.Count - 1 ].ControllingPlayer;
            else
                return null;
        }

        public void SetMouseVisibility( bool enabled )
        {
        }

        /// <summary>
        /// Called each frame when the game is running.
        /// </summary>
        public override void Update( GameTime gameTime )
        {
            // Global timers and interpolators advance in seconds, before any screen updates this
            // frame.
            float deltaTime = ( float ) gameTime.ElapsedGameTime.TotalSeconds;
            timers.Update( deltaTime );
            interpolators.Update( deltaTime );

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach ( GameScreen screen in screens )
                screensToUpdate.Add( screen );

            // Input is polled once, before the walk, so every screen sees the same state this
            // frame.
            DLCInputManager.Instance.Update( gameTime, GamePadDeadZone.IndependentAxes );

            // When the game window is inactive, every screen is told that another screen has
            // focus.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;
            bool inputHandled = false;

            // Walks from the top of the stack (end of the list) down to the bottom.
            while ( screensToUpdate.Count > 0 )
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens that are transitioning off or hidden neither take input nor cover the
                // screens below.
                if ((screen.ScreenState == ScreenState.TransitionOn ||
                     screen.ScreenState == ScreenState.Active))
                {
                    if (!otherScreenHasFocus)
                    {
                        // Once any screen steals focus, all the screens below it are told another
                        // screen has focus.
                        otherScreenHasFocus = screen.StealsFocus;
                    }

                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!inputHandled)
                    {
                        // Only the topmost active or transitioning-on screen gets input each
                        // frame, even when it is a popup.
                        screen.HandleInput(DLCInputManager.Instance.InputState);
                        inputHandled = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }

            // Print debug trace?
            if ( traceEnabled )
                TraceScreens();
        }

        /// <summary>
        /// Collects the names of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach ( GameScreen screen in screens )
                screenNames.Add( screen.GetType().Name );
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw( GameTime gameTime )
        {
            // Draws from bottom to top, so higher screens paint over lower ones. Screen Draw must
            // not add or remove screens, or this foreach throws InvalidOperationException.
            foreach ( GameScreen screen in screens )
            {
                if ( screen.ScreenState == ScreenState.Hidden )
                    continue;

                screen.Draw( gameTime );
            }
        }


        #endregion

        #region Public Methods


        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen( GameScreen screen )
        {
            AddScreen( screen, GetControllingPlayer() );
        }

        
        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen( GameScreen screen, PlayerIndex? controllingPlayer )
        {
            // Appending at Count puts the screen on top.
            AddScreen( screen, controllingPlayer, screens.Count );
        }

        
        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen( GameScreen screen, PlayerIndex? controllingPlayer, int order )
        {
            // order must be between 0 and Count, or Insert throws ArgumentOutOfRangeException. An
            // order of 0 puts the screen at the bottom.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Clears any exiting flag left from an earlier use of the same instance.
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if ( isInitialized )
                screen.LoadContent();

            screens.Insert( order, screen );
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen( GameScreen screen )
        {
            // If we have a graphics device, tell the screen to unload content.
            if ( isInitialized )
                screen.UnloadContent();

            // Removing a screen that is not in the list does nothing here, but its content was
            // still unloaded above.
            screens.Remove( screen );
            screensToUpdate.Remove( screen );
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // The caller gets a copy. Changing the array does not change the stack.
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack( float alpha, SpriteBatch sb )
        {
            FadeBackBufferToColor( alpha, Color.Black, sb );
        }

        /// <summary>
        /// Helper draws a translucent white fullscreen sprite, used for fading
        /// screens in and out, and for lightning up the background behind popups.
        /// </summary>
        public void FadeBackBufferToWhite( float alpha, SpriteBatch sb )
        {
            FadeBackBufferToColor( alpha, Color.White, sb );
        }


        /// <summary>
        /// Helper draws a translucent color fullscreen sprite, used for fading
        /// screens in and out, and for tinting the background behind popups.
        /// </summary>
        public void FadeBackBufferToColor( float alpha, Color color, SpriteBatch sb )
        {
            Viewport viewport = GraphicsDevice.Viewport;

            // Begins and ends the batch itself. Calling this between the caller's own Begin and
            // End on the same batch throws.
            sb.Begin();

            // Alpha is clamped to 0..1, so 1.5 draws fully opaque. Color * alpha scales every
            // channel: white at 0.5 becomes about half grey at half alpha.
            sb.Draw( blankTexture,
                     new Rectangle( 0, 0, viewport.Width, viewport.Height ),
                     color * MathHelper.Clamp( alpha, 0.0f, 1.0f ) );

            sb.End();
        }

        #endregion
    }
}
