using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Core;
using Core.Audio;
using Core.Input;
using Core.Render;
using DebugUtil;
using DLCLib;
using DLCLib.Audio;
using DLCLib.Save;
using DLCLib.Screens;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tweaker;

namespace DLCGame
{
    /// <summary>
    /// Command-line overrides, applied over the saved user settings in SetupGraphics.
    /// ForceResolutionMode is used only when ForceResolution is set.
    /// </summary>
    public class OverrideSettings
    {
        public bool ForceWindowedMode = false;
        public bool ForceFullscreenMode = false;
        public bool ForceResolution = false;
        public bool LogToFile = false;
        public string LogFilename = String.Empty;
        public Point ForceResolutionMode = new Point(1280, 720);
    }

    public class DLCGame : Microsoft.Xna.Framework.Game
	{
		GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        DLCLib.DLCScreenManager screenManager;

        public OverrideSettings OverrideSettings = new OverrideSettings();
        protected FileStream logFileStream;
        protected StreamWriter logWriter;

        /// <summary>
        /// Static. Once set, Update and Draw run only the crash screen for the rest of the session.
        /// </summary>
        public static bool handledException = false;
        private CrashScreen crashScreen;

		public DLCGame()
		{
			graphics = new GraphicsDeviceManager(this);
            // This must match the content folder passed to DLCContentManager in Initialize.
            Content.RootDirectory = Path.Combine("Content", "base");
		}

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			InputWindowHook.Initialize(this.Window.Handle);
                       
            // Logging is set up first so that all later console output from initialization goes to
            // the log file.
            SetupLogging();

            DLCLib.DLCContentManager.Instance.Initialize(Content.ServiceProvider, Path.Combine("Content", "base"));
            DLCLib.Campaigns.CampaignManager.Instance.LoadContent();

            InitializeAudio();

            Singleton<MusicPlayer>.Instance.DrawOrder = 1;
            Components.Add(Singleton<MusicPlayer>.Instance);
            Components.Add(DLCSaveManager.Instance);
            DLCSaveManager.Instance.Initialize();
            // SetupGraphics reads UserSettings, so the save manager must be initialized before
            // this call.
            SetupGraphics();
            
            Components.Add(Singleton<RumbleManager>.Instance);
            TrialManager.SimulateTrialOnWindows = false;
            Components.Add(Singleton<TrialManager>.Instance);
            Awardments.AwardmentManager awardments = new Awardments.AwardmentManager(this);
            Components.Add(awardments);

            screenManager = new DLCScreenManager(this);
            // Lower DrawOrder draws first. Screens and music draw at 1, notifications (10) and the
            // stopwatch (11) draw above them, and the tweaker screen (1000) draws on top.
            screenManager.DrawOrder = 1;
            Components.Add(screenManager);

            Notifications.NotificationManager notificationManager = new Notifications.NotificationManager(this);
            notificationManager.DrawOrder = 10;
            Components.Add(notificationManager);

            StopwatchComponent stopwatchComponent = new StopwatchComponent(this);
            stopwatchComponent.DrawOrder = 11;
            stopwatchComponent.Visible = false;
            Components.Add(stopwatchComponent);

			// Tweaker
			List<string> assemblyNames = new List<string>();
			assemblyNames.Add("DLCLib");
			TweakMan.Instance.Initialize(this, assemblyNames);
			TweakMan.Instance.Screen.DrawOrder = 1000;
			Components.Add(TweakMan.Instance.Screen);

			base.Initialize();
		}

        private void SetupLogging()
        {
            if (this.OverrideSettings.LogToFile)
            {
                try
                {
                    // FileMode.Create truncates an existing file of the same name. If opening
                    // fails, output stays on the original console.
                    logFileStream = new FileStream(this.OverrideSettings.LogFilename, FileMode.Create, FileAccess.Write);
                    logWriter = new StreamWriter(logFileStream);
                    // This is the same as calling Flush after each write
                    logWriter.AutoFlush = true;
                    Console.SetOut(logWriter);
                }
                catch(Exception e)
                {
                    Console.WriteLine("Failed to redirect console: " + e.Message);
                }
            }
        }

        private void InitializeAudio()
        {
            DLCAudioManager.Instance.Game = this;
            Components.Add(DLCAudioManager.Instance);
            DLCAudioManager.Instance.Initialize();
        }

        protected void SetupGraphics()
        {
            graphics.SynchronizeWithVerticalRetrace = true;

            Console.WriteLine("Checking graphics override settings...");
            // Overrides are written into UserSettings rather than applied directly, so the values
            // applied below always come from UserSettings. ParseParameters never sets both the
            // windowed and the fullscreen flag.
            if (this.OverrideSettings.ForceWindowedMode)
            {
                Console.WriteLine("ForceWindowedMode: setting FullScreen = false");
                DLCSaveManager.Instance.UserSettings.FullScreen = false;
            }
            if (this.OverrideSettings.ForceFullscreenMode)
            {
                Console.WriteLine("ForceFullscreenMode: setting FullScreen = true");
                DLCSaveManager.Instance.UserSettings.FullScreen = true;
            }
            if (this.OverrideSettings.ForceResolution)
            {
                Console.WriteLine("ForceResolution: setting resolution = ({0},{1})", OverrideSettings.ForceResolutionMode.X, OverrideSettings.ForceResolutionMode.Y);
                DLCSaveManager.Instance.UserSettings.Resolution = OverrideSettings.ForceResolutionMode;
            }
            Console.WriteLine("Finished checking graphics override settings.");

            Console.WriteLine("Applying settings: ({0},{1}), fullscreen={2}",
                DLCSaveManager.Instance.UserSettings.Resolution.X,
                DLCSaveManager.Instance.UserSettings.Resolution.Y,
                DLCSaveManager.Instance.UserSettings.FullScreen);
            graphics.PreferredBackBufferWidth = DLCSaveManager.Instance.UserSettings.Resolution.X;
            graphics.PreferredBackBufferHeight = DLCSaveManager.Instance.UserSettings.Resolution.Y;
            graphics.IsFullScreen = DLCSaveManager.Instance.UserSettings.FullScreen;
            this.IsMouseVisible = false;

            graphics.PreferredDepthStencilFormat = DepthFormat.None;

            // The device is handed to RenderManager only after ApplyChanges has applied the
            // back-buffer settings.
            graphics.ApplyChanges();
            RenderManager.Instance.GraphicsDevice = graphics.GraphicsDevice;
            RenderManager.Instance.GraphicsDeviceManager = graphics;
            graphics.GraphicsDevice.Clear(Color.Black);
            Console.WriteLine("SetupGraphics complete.");
        }

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(this.GraphicsDevice);

            // Load the start and logo screens, along with the game's loading screen,
            // into the game's ScreenManager
            screenManager.Initialize();
            LoadingScreen.Load(screenManager, false, true, null, null, new PressStartScreen(), new LogoScreen());

            // Load the CrashScreen into memory but don't add it to the ScreenManager
            crashScreen = new CrashScreen(this);
		}

        protected void StartMusic()
        {
            Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.Title);      
        }

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
		}

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            try
            {
                // After a crash only the crash screen updates. Steam callbacks and all components
                // stop.
                if (handledException)
                {
                    crashScreen.Update(gameTime);
                    return;
                }

                SteamUtil.RunCallbacks();
                SteamUtil.CheckOverlayAndReenableMouse();

                base.Update( gameTime );
            }
            catch (Exception e)
            {
                // Only the first exception is reported, so the crash screen keeps the original
                // error rather than any follow-on ones.
                if (!handledException)
                {
                    Console.WriteLine("Handled critical exception in Game.Update(): {0} \n {1}", e.ToString(), e.StackTrace);
                    HandleCriticalError(e.Message + "\n" + e.StackTrace);
                    handledException = true;

                    // Force the ScreenManager to handled the exception as well
                    GameStateManagement.ScreenManager.Instance.HandledException = true;
                }
            }
        }

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
            try
            {
                if (handledException)
                {
                    GraphicsDevice.Clear(Color.Black);
                    crashScreen.Draw(gameTime);
                    return;
                }

                // The scene is always drawn at a fixed 1280x720 into the off-screen target. The
                // viewport is set after SetRenderTarget because switching targets resets the
                // viewport to the full target.
                graphics.GraphicsDevice.SetRenderTarget(RenderManager.Instance.BackBufferRT);
                graphics.GraphicsDevice.Viewport = new Viewport(0, 0, 1280, 720);

                graphics.GraphicsDevice.Clear(Color.Black);
                base.Draw(gameTime);

                // Switch back to backbuffer and clear
                graphics.GraphicsDevice.SetRenderTarget(null);
                GraphicsDevice.Clear(Color.Black);

                spriteBatch.Begin();

                // The 1280x720 source is stretched into BackBufferRTRectangle on the real back
                // buffer. For example, a 1920x1080 rectangle scales it by 1.5.
                spriteBatch.Draw(RenderManager.Instance.BackBufferRT, RenderManager.Instance.BackBufferRTRectangle, new Rectangle(0,0,1280,720), Color.White);

                spriteBatch.End();
            }
            catch (Exception e)
            {
                // The scene's off-screen target is let go, so this frame can be presented and the
                // crash screen drawn on the window.
                graphics.GraphicsDevice.SetRenderTarget(null);
                if (!handledException)
                {
                    Console.WriteLine("Handled critical exception in Game.Draw(): {0} \n {1}", e.ToString(), e.StackTrace);
                    HandleCriticalError(e.Message + "\n" + e.StackTrace);
                    handledException = true;

                    // Force the ScreenManager to handled the exception as well
                    GameStateManagement.ScreenManager.Instance.HandledException = true;
                }
            }
		}

        /// <summary>
        /// Steam is shut down here, pairing with SteamUtil.Init in Main.
        /// </summary>
        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            SteamUtil.Shutdown();
            base.OnExiting(sender, args);
        }

        protected void HandleCriticalError(String callstack)
        {
            // The error log is written as err.log beside the calling assembly's file, and that
            // path is shown on the crash screen.
            String logFilePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location), "err.log");
            String titleMessage = "There's no DLC to handle an error like this! Sorry! Email support@studio.example \nError log: " + logFilePath;
            crashScreen.TitleMessage = titleMessage;
            crashScreen.Callstack = callstack;
            crashScreen.WriteLogToFile(logFilePath);

            // logWriter is null when logging to a file was not requested or could not be opened.
            if (logWriter != null)
            {
                logWriter.Close();
            }
        }
	}
}
