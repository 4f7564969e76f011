/*
 * Boots and runs the game. Initialize registers the audio, save, rumble, trial, awardment, screen,
 * notification, stopwatch, tweak and gamer services components, with DrawOrder values deciding
 * which draws on top. LoadContent then queues the opening screens behind a loading screen. Every
 * frame, Update and Draw run inside try blocks: the first exception caught fills the crash screen
 * and sets a static flag, and from then on only the crash screen is updated and drawn. Normal
 * frames render into a fixed 1280x720 off-screen target that is then scaled onto the window.
 */
namespace DLCGame
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Awardments;
    using DebugUtil;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using GameStateManagement;
    using DLCLib;
    using DLCLib.Audio;
    using DLCLib.Campaigns;
    using DLCLib.Save;
    using Core;
    using Core.Audio;
    using Core.Render;
    using Notifications;
    using DLCLib.Screens;
    using Tweaker;

    public class DLCGame : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        private DLCScreenManager screenManager;
        /// <summary>
        /// Static so code outside this class can read it; nothing here resets it, so once set the
        /// game stays on the crash screen.
        /// </summary>
        public static bool handledException;
        private CrashScreen crashScreen;

        public DLCGame()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = Path.Combine("Content", "base");
        }
        protected override void Initialize()
        {
            // The DLC content manager gets the same service provider and root folder as the
            // built-in Content manager.
            DLCContentManager.Instance.Initialize(Content.ServiceProvider, Path.Combine("Content", "base"));

            CampaignManager.Instance.LoadContent();
            InitializeAudio();

            MusicPlayer.Instance.DrawOrder = 1;
            Components.Add(MusicPlayer.Instance);

            Components.Add(DLCSaveManager.Instance);
            DLCSaveManager.Instance.Initialize();

            // This runs inside Initialize, so the device is configured and handed to RenderManager
            // before the screen, notification and tweak components are created.
            SetupGraphics();

            Components.Add(RumbleManager.Instance);
            Components.Add(TrialManager.Instance);

            AwardmentManager awardmentManager = new AwardmentManager(this);
            Components.Add(awardmentManager);

            screenManager = new DLCScreenManager(this);
            // Components draw in ascending DrawOrder: screens at 1, notifications at 10, the
            // stopwatch at 11 and the tweak screen at 1000, so each later one lands on top.
            screenManager.DrawOrder = 1;
            Components.Add(screenManager);

            NotificationManager notificationManager = new NotificationManager(this);
            notificationManager.DrawOrder = 10;
            Components.Add(notificationManager);

            StopwatchComponent stopwatch = new StopwatchComponent(this);
            stopwatch.DrawOrder = 11;
            // The stopwatch is added hidden, so its Draw is skipped until Visible is turned on.
            stopwatch.Visible = false;
            Components.Add(stopwatch);

            List<string> assemblyNames = new List<string>();
            assemblyNames.Add("DLCLib");
            // Tweaker is only given the DLCLib assembly name.
            TweakMan.Instance.Initialize(this, assemblyNames);
            TweakMan.Instance.Screen.DrawOrder = 1000;
            Components.Add(TweakMan.Instance.Screen);

            Components.Add(new GamerServicesComponent(this));

            // base.Initialize initializes every component added above and then calls LoadContent.
            base.Initialize();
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

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // The back buffer gets no depth or stencil buffer.
            graphics.PreferredDepthStencilFormat = DepthFormat.None;

            graphics.ApplyChanges();

            RenderManager.Instance.GraphicsDevice = graphics.GraphicsDevice;
            RenderManager.Instance.GraphicsDeviceManager = graphics;

            graphics.GraphicsDevice.Clear(Color.Black);
            Console.WriteLine("SetupGraphics complete.");
        }

        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            LoadingScreen.Load(screenManager, false, true, null, null,
                new PressStartScreen(),
                new LogoScreen());

            // Created during loading so both catch handlers have a screen to fill in when a frame
            // fails.
            crashScreen = new CrashScreen(this);
        }

        protected void StartMusic()
        {
            MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.NormalGameplay);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            try
            {
                if (handledException)
                {
                    crashScreen.Update(gameTime);
                }
                else
                {
                    base.Update(gameTime);
                }
            }
            catch (Exception x)
            {
                // Only the first exception is recorded; later ones, including any thrown by the
                // crash screen itself, are caught and dropped.
                if (!handledException)
                {
                    Console.WriteLine("Handled critical exception in Game.Update(): {0} \n {1}", x.ToString(), x.StackTrace);
                    HandleCriticalError(x.Message + "\n" + x.StackTrace);
                    handledException = true;
                    // The screen manager is told as well, so it can react to the crash.
                    ScreenManager.Instance.HandledException = true;
                }
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            try
            {
                if (handledException)
                {
                    GraphicsDevice.Clear(Color.Black);
                    crashScreen.Draw(gameTime);
                }
                else
                {
                    // The scene is always composed at 1280x720 in RenderManager's off-screen
                    // target, whatever the window size.
                    graphics.GraphicsDevice.SetRenderTarget(RenderManager.Instance.BackBufferRT);
                    graphics.GraphicsDevice.Viewport = new Viewport(0, 0, 1280, 720);
                    GraphicsDevice.Clear(Color.Black);

                    base.Draw(gameTime);

                    // Switching back to the window target before the sprite batch runs lets the
                    // finished scene be sampled as a texture.
                    graphics.GraphicsDevice.SetRenderTarget(null);
                    GraphicsDevice.Clear(Color.Black);
                    spriteBatch.Begin();
                    // The full 1280x720 source is stretched into whatever rectangle RenderManager
                    // supplies.
                    spriteBatch.Draw(RenderManager.Instance.BackBufferRT, RenderManager.Instance.BackBufferRTRectangle, new Rectangle(0, 0, 1280, 720), Color.White);
                    spriteBatch.End();
                }
            }
            catch (Exception x)
            {
                // The scene's off-screen target is let go, so this frame can be presented and the
                // crash screen drawn on the window.
                graphics.GraphicsDevice.SetRenderTarget(null);
                if (!handledException)
                {
                    Console.WriteLine("Handled critical exception in Game.Draw(): {0} \n {1}", x.ToString(), x.StackTrace);
                    HandleCriticalError(x.Message + "\n" + x.StackTrace);
                    handledException = true;
                    ScreenManager.Instance.HandledException = true;
                }
            }
        }

        /// <summary>
        /// Callers pass the exception message, a newline and then the stack trace, so the crash
        /// screen's first callstack line is the message.
        /// </summary>
        protected void HandleCriticalError(string callstack)
        {
            string messageText = "There's no DLC to handle an error like this! Sorry!\nEmail support@studio.example";

            crashScreen.TitleMessage = messageText;
            crashScreen.Callstack = callstack;
        }
    }
}
