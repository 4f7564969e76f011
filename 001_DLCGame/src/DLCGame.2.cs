using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using GameStateManagement;

using Core;
using Core.Render;
using DLCLib;
using DLCLib.Audio;
using DLCLib.Save;
using DLCLib.Screens;
using Tweaker;

namespace DLCGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class DLCGame : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        DLCScreenManager screenManager;

        public DLCGame()
        {
            // The graphics manager must be created in the constructor, before Run creates the
            // device that SetupGraphics and LoadContent depend on.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // Give us access to the Xbox Live name.
            Components.Add(new GamerServicesComponent(this));

            // Setup audio here.
            DLCAudioManager.Instance.Game = this;
            DLCAudioManager.Instance.AudioEngineSettingsFilename = @"Content\audio\dlcAudio.xgs";
            DLCAudioManager.Instance.SoundBankFilename = @"Content\audio\sb.xsb";
            DLCAudioManager.Instance.WaveBankFilename = @"Content\audio\wb.xwb";
            Components.Add(DLCAudioManager.Instance);
            // The bank filenames must be set before Initialize runs, because the audio manager is
            // initialized by hand here rather than waiting for base.Initialize.
            DLCAudioManager.Instance.Initialize();

            // A draw order of 1 makes the music player draw after components left at the default
            // of 0.
            MusicPlayer.Instance.DrawOrder = 1;
            Components.Add(MusicPlayer.Instance);

            // Add DLC specified save handling.
            Components.Add(DLCSaveManager.Instance);
            DLCSaveManager.Instance.Initialize();

            // Call function that will setup graphics for good quality rendering.
            SetupGraphics();

            Components.Add(RumbleManager.Instance);
            
            Components.Add(TrialManager.Instance);

            Awardments.AwardmentManager awardmentManager = new Awardments.AwardmentManager(this, @"data\awardments");
            Components.Add(awardmentManager);

            screenManager = new DLCScreenManager(this);
            // The screen manager must exist before LoadContent, which hands it to the loading
            // screen.
            Components.Add(screenManager);

            Notifications.NotificationManager notifMan = new Notifications.NotificationManager(this);
            Components.Add(notifMan);

            // Create a list of args for the tweaker manager (Tweaker).
            List<string> args = new List<string>();
            args.Add("DLCLib");
            TweakMan.Instance.Initialize(this, args);
            Components.Add(TweakMan.Instance.Screen);

            // base.Initialize initializes any components not yet initialized and then calls
            // LoadContent, so every component must be added above this line.
            base.Initialize();
        }

        /// <summary>
        /// Setup best graphics we can get.
        /// </summary>
        protected void SetupGraphics()
        {
            bool useHiDef = true;
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            // Use the best graphics support that the device supports.
            if (graphics.GraphicsDevice.Adapter.IsProfileSupported(GraphicsProfile.HiDef))
            {
                if (useHiDef)
                {
                    graphics.GraphicsProfile = GraphicsProfile.HiDef;
                }
            }
            // Back buffer size, depth format and profile only take effect once ApplyChanges runs,
            // so the render manager below must be handed the device after it.
            graphics.ApplyChanges();

            // Hand the graphics device to the render manager.
            RenderManager.Instance.GraphicsDevice = graphics.GraphicsDevice;
            RenderManager.Instance.GraphicsDeviceManager = graphics;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // The loading screen leads into the press-start screen and calls StartMusic, so map
            // music begins only after loading has finished.
            LoadingScreen.Load(screenManager, true, true, null, StartMusic, new PressStartScreen());
        }

        protected void StartMusic()
        {
            MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicType.MapMusic);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating components.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {


            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clearing to black before base.Draw lets the components paint over a fresh frame.
            GraphicsDevice.Clear(Color.Black);


            base.Draw(gameTime);
        }
    }
}
