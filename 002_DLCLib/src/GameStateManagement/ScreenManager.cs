#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using System.Runtime.InteropServices;
using DLCLib;
using Core;

#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        public static bool USE_XBOX_SAFE_AREA = false;

        /// <summary>
        /// Set by the constructor, so it points at the most recently constructed manager.
        /// </summary>
        public static ScreenManager Instance;
        /// <summary>
        /// Filled in LoadContent with the cursor clip rectangle in effect at that time.
        /// </summary>
        public static Rectangle oldClipRect;

        #region Fields

        public bool HandledException;

        SpriteBatch spriteBatch;
        SpriteFont fontNormal;
        Texture2D blankTexture;

        /// <summary>
        /// Becomes true in Initialize. Before then, AddScreen skips loading, and LoadContent later
        /// loads every screen in the list.
        /// </summary>
        bool isInitialized;

        bool traceEnabled;

        /// <summary>
        /// Win32 cursor-clip calls, so this class depends on user32.dll being present.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool ClipCursor(ref Rectangle rect);
        [DllImport("user32.dll")]
        static extern bool GetClipCursor(ref Rectangle rect);

        public SpriteSheet SpriteSheet { get; protected set; }

        protected TimerCollection timers;
        public TimerCollection GlobalTimers { get { return timers; } }

        protected InterpolatorCollection interpolators;
        public InterpolatorCollection GlobalInterpolators { get { return interpolators; } }

        /// <summary>
        /// Index 0 is the bottom of the stack and the last element is the topmost screen. Draw
        /// walks bottom to top; Update walks top down.
        /// </summary>
        protected List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Kept as a field and cleared each frame so Update does not allocate a new list.
        /// </summary>
        protected List<GameScreen> screensToUpdate = new List<GameScreen>();

        #endregion

        #region Properties


        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }


        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont FontNormal
        {
            get { return fontNormal; }
        }

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        public Texture2D BlankTexture
        {
            get { return blankTexture; }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            Instance = this;
        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;

            // Created here, not in the constructor, so Update must not run before Initialize.
            timers = new TimerCollection();
            interpolators = new InterpolatorCollection();
        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // DLCContentManager's singleton must be ready before this component loads content.
            fontNormal = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "menu"));

            // A 1x1 white pixel. Stretched and tinted, it draws the solid fades in
            // FadeBackBufferToColor.
            blankTexture = new Texture2D(Game.GraphicsDevice, 1, 1);
            blankTexture.SetData(new Color[] { Color.White });

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }

            // Both handlers write IsMouseVisible back to its current value after the window
            // regains focus or is resized.
            Game.Activated += new EventHandler<EventArgs>(Game_Activated);

            Game.Window.ClientSizeChanged += new EventHandler<EventArgs>(Window_ClientSizeChanged);

            GetClipCursor(ref oldClipRect);
        }

        void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            SetMouseVisibility(Game.IsMouseVisible);
        }

        void Game_Activated(object sender, EventArgs e)
        {
            SetMouseVisibility(Game.IsMouseVisible);
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public void SetControllingPlayer(PlayerIndex? controllingPlayer)
        {
            foreach (GameScreen screen in screens)
            {
                screen.ControllingPlayer = controllingPlayer;
            }
        }

        public PlayerIndex? GetControllingPlayer()
        {
            if (screens.Count > 0)
            {
                // The top screen's player. Returns null when no screens are present, which
                // AddScreen then passes on to the new screen.
                return screens[screens.Count - 1].ControllingPlayer;
            }
            else
            {
                return null;
            }
        }

        public void SetMouseVisibility(bool enabled)
        {
            Game.IsMouseVisible = enabled;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {

            float deltaTime = (float) gameTime.ElapsedGameTime.TotalSeconds;

            // Global timers and interpolators advance in seconds before any screen updates this
            // frame.
            timers.Update( deltaTime );

            interpolators.Update( deltaTime );

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();
            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // Input is polled once per frame, so every screen sees the same state.
            DLCLib.Input.DLCInputManager.Instance.Update(gameTime, GamePadDeadZone.Circular);
            
            // Loop as long as there are screens waiting to be updated.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;
            bool inputStateHandled = false;

            // Top-down pass. Only the first screen found transitioning on or active gets
            // HandleInput. When the game window is inactive, every screen is told another screen
            // has focus.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {

                    if (!otherScreenHasFocus)
                    {
                        // Once any screen steals focus, every screen below it gets
                        // otherScreenHasFocus as true.
                        otherScreenHasFocus = screen.StealsFocus;
                    }

                    if (!inputStateHandled)
                    {
                        screen.HandleInput(DLCLib.Input.DLCInputManager.Instance.InputState);
                        inputStateHandled = true;
                    }

                    // A popup leaves the screens below it uncovered, so they keep updating as if
                    // visible.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                // Only Hidden screens are skipped; screens transitioning off still draw.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            // The new screen inherits the controlling player of the current top screen.
            AddScreen( screen, GetControllingPlayer() );
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // Inserting at Count appends, making the new screen the topmost.
            AddScreen(screen, controllingPlayer, screens.Count);
        }

        /// <summary>
        /// order must be in 0..Count; List.Insert throws outside that range.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer, int order)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Cleared so a screen that exited earlier can be added again.
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Insert(order, screen);
        }

        /// <summary>
        /// Removes a screen to the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            // Also removed from this frame's copy, so a screen removed during Update is not
            // updated afterwards.
            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // A copy: changing the array never changes the stack.
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha, SpriteBatch sb)
        {
            FadeBackBufferToColor(alpha, Color.Black, sb);
        }

        /// <summary>
        /// Helper draws a translucent white fullscreen sprite, used for fading
        /// screens in and out, and for a flash transition between screens.
        /// </summary>
        public void FadeBackBufferToWhite(float alpha, SpriteBatch sb)
        {
            FadeBackBufferToColor(alpha, Color.White, sb);
        }

        /// <summary>
        /// Helper draws a translucent fullscreen sprite of the specified color.
        /// used for fading screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToColor(float alpha, Color color, SpriteBatch sb)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            // Begins and ends its own batch, so sb must not already be between Begin and End.
            sb.Begin();
            sb.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             color * MathHelper.Clamp(alpha,0,1) );
            sb.End();
        }


        #endregion

    }
}
