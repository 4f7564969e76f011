using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DLCLib;
using DLCLib.Campaigns;
using DLCLib.Screens;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DLCGame.Tests
{
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }

    /// <summary>
    /// The program started as Program.Main starts it (options parsed, Steam started) in a fresh
    /// save folder, and played with the keyboard up to its main menu. One game serves every test:
    /// it is never disposed, as MonoGame cannot start its audio again in the same process. Needs a
    /// window (xvfb-run) and the content beside the tests.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        public readonly TempSaveFolder Folder = new TempSaveFolder();
        public readonly string LogFile = Path.Combine(Path.GetTempPath(), "dlcgame-tests-" + Guid.NewGuid().ToString("N") + ".log");
        public readonly global::DLCGame.DLCGame Game = new global::DLCGame.DLCGame();
        /// <summary>
        /// The top screens, in the order they came up on the way to the main menu.
        /// </summary>
        public readonly List<string> StartScreens = new List<string>();
        private readonly List<Keys> keys;

        public ProgramFixture()
        {
            global::DLCGame.Program.ParseParameters(new[] { "-window=true", "-resolution=1024,576", "-log=" + LogFile }, Game);
            SteamUtil.Init();
            Game.RunOneFrame();
            // The key list the window's key events fill in; Keyboard.GetState reads it.
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            RunToMainMenu();
        }

        /// <summary>
        /// Empties the save folder and starts the screens again as the program does, up to the
        /// main menu.
        /// </summary>
        public void Restart()
        {
            foreach (GameScreen screen in DLCScreenManager.Instance.GetScreens())
            {
                DLCScreenManager.Instance.RemoveScreen(screen);
            }
            if (Directory.Exists(Folder.Path))
                Directory.Delete(Folder.Path, true);
            LoadingScreen.Load(DLCScreenManager.Instance, false, true, null, null, new PressStartScreen(), new LogoScreen());
            RunToMainMenu();
        }

        /// <summary>
        /// Taps Space through the title screens until the main menu is added under the leaving
        /// title, then only waits: a tap while the title leaves would already choose in the menu.
        /// </summary>
        private void RunToMainMenu()
        {
            RunUntil(() => DLCScreenManager.Instance.GetScreens().Any(screen => screen is MainMenuScreen), Keys.Space);
            RunUntil(() => Top is MainMenuScreen);
        }

        public GameScreen Top
        {
            get { return DLCScreenManager.Instance.GetScreens().Last(); }
        }

        /// <summary>
        /// Runs frames until the condition holds, tapping the key every half second if one is given.
        /// </summary>
        public void RunUntil(Func<bool> condition, Keys? key = null, int maxFrames = 1500)
        {
            for (int frame = 0; !condition(); frame++)
            {
                Assert.False(global::DLCGame.DLCGame.handledException, "the program crashed: see err.log");
                Assert.True(frame < maxFrames, "timed out with " + Top.GetType().Name + " on top");
                string top = Top.GetType().Name;
                if (StartScreens.LastOrDefault() != top)
                    StartScreens.Add(top);
                if (key.HasValue && frame % 30 == 29)
                    Tap(key.Value);
                else
                    Game.RunOneFrame();
            }
        }

        public void Tap(Keys key)
        {
            keys.Add(key);
            Game.RunOneFrame();
            keys.Remove(key);
            Game.RunOneFrame();
        }

        public void Hold(Keys key, int frames)
        {
            keys.Add(key);
            RunFrames(frames);
            keys.Remove(key);
        }

        /// <summary>
        /// Holds the direction through a full jump, and through a second one from its top if asked.
        /// </summary>
        public void Jump(Keys direction, bool twice = false)
        {
            keys.Add(direction);
            Hold(Keys.Space, 36);
            if (twice)
            {
                RunFrames(4);
                Hold(Keys.Space, 36);
            }
            RunFrames(30);
            keys.Remove(direction);
        }

        public void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// A new game with no save, under the gameplay screen alone, as the campaign menu starts
        /// it: packs reset and the world built again.
        /// </summary>
        public Scene NewGame()
        {
            DLCLib.Save.DLCSaveManager.Instance.LoadGameData();
            foreach (GameScreen screen in DLCScreenManager.Instance.GetScreens())
            {
                DLCScreenManager.Instance.RemoveScreen(screen);
            }
            DLCScreenManager.Instance.AddScreen(new DLCGameplayScreen(), PlayerIndex.One);
            return SceneManager.Instance.CurrentScene;
        }

        /// <summary>
        /// Start New Game on the campaign's main menu, its opening played through by keys.
        /// </summary>
        public void PlayNewGame(string campaign)
        {
            if (campaign == "dlcquest")
            {
                Tap(Keys.Up);
                Tap(Keys.Enter);
                RunUntil(() => Top is CampaignSelectScreen);
                Tap(Keys.Space);
                RunUntil(() => Top is MainMenuScreen && CampaignManager.Instance.Campaign.RootFolder == campaign);
            }
            Tap(Keys.Space);
            RunUntil(() => Top is DLCGameplayScreen && !SceneManager.Instance.CurrentScene.NISManager.HasControl && !SceneManager.Instance.CurrentScene.ConversationManager.IsActive, Keys.Space);
        }

        /// <summary>
        /// Puts the player at a map pixel and waits out the fake zone load that may follow, and the
        /// camera, which updates only what is near it.
        /// </summary>
        public void TeleportTo(float x)
        {
            SceneManager.Instance.CurrentScene.Player.Teleport(new Vector2(x, 592) * Units.MetersPerPixel);
            RunFrames(10);
            RunUntil(() => !SceneManager.Instance.CurrentScene.IsLoading);
            RunFrames(40);
        }

        /// <summary>
        /// The texts a menu screen shows now, from its HUD tree.
        /// </summary>
        public static List<string> Texts(DLCMenuScreen screen)
        {
            var texts = new List<string>();
            Collect((HUDElement)typeof(DLCMenuScreen).GetField("container", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen), texts);
            return texts;
        }

        /// <summary>
        /// The text a HUD text shows now.
        /// </summary>
        public static string Text(HUDText text)
        {
            return typeof(HUDText).GetField("dataStringBuilder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(text).ToString();
        }

        private static void Collect(HUDElement element, List<string> texts)
        {
            if (!element.Visible)
                return;
            if (element is HUDText)
                texts.Add(Text((HUDText)element));
            if (element is HUDContainer)
                foreach (HUDElement child in ((HUDContainer)element).Elements)
                    Collect(child, texts);
        }

        public void Dispose()
        {
            SteamUtil.Shutdown();
            Folder.Dispose();
            File.Delete(LogFile);
        }
    }
}
