using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DLCLib;
using DLCLib.Save;
using DLCLib.Screens;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DLCGame.Tests
{
    /// <summary>
    /// The program, started in a fresh save folder and played with the keyboard up to its main menu
    /// (needs a window: run under xvfb-run). The game is not disposed: MonoGame cannot start its
    /// audio again in the same process.
    /// </summary>
    public sealed class MenuGame : IDisposable
    {
        public readonly TempSaveFolder Folder = new TempSaveFolder();
        public readonly global::DLCGame.DLCGame Game = new global::DLCGame.DLCGame();
        private readonly List<Keys> keys;

        public MenuGame()
        {
            DLCLib.SteamUtil.Init();
            Game.RunOneFrame();
            // The key list the window's key events fill in; Keyboard.GetState reads it.
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            // Space skips the logo and presses start; the campaign then loads under the main menu.
            for (int frame = 0; !(DLCScreenManager.Instance.GetScreens().Last() is MainMenuScreen); frame++)
            {
                Assert.False(global::DLCGame.DLCGame.handledException, "the program crashed: see err.log");
                Assert.True(frame < 1500, "the main menu did not come up");
                if (frame % 30 == 0 && !DLCScreenManager.Instance.GetScreens().OfType<MainMenuScreen>().Any())
                    Tap(Keys.Space);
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

        public void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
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

        private static void Collect(HUDElement element, List<string> texts)
        {
            if (!element.Visible)
                return;
            if (element is HUDText)
                texts.Add(typeof(HUDText).GetField("dataStringBuilder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(element).ToString());
            if (element is HUDContainer)
                foreach (HUDElement child in ((HUDContainer)element).Elements)
                    Collect(child, texts);
        }

        public void Dispose()
        {
            DLCLib.SteamUtil.Shutdown();
            Folder.Dispose();
        }
    }

    public class MenuTests : IClassFixture<MenuGame>
    {
        private readonly MenuGame game;

        public MenuTests(MenuGame game)
        {
            this.game = game;
        }

        [Fact]
        public void MainMenuEntriesFollowTrialAndSavedGame()
        {
            MainMenuScreen menu = DLCScreenManager.Instance.GetScreens().OfType<MainMenuScreen>().Single();
            List<string> shown = MenuGame.Texts(menu);
            Assert.Contains("Start New Game", shown);
            Assert.DoesNotContain("Continue Game", shown);
            Assert.Contains("Unlock Full Game", shown);
            Assert.Contains("Quit Campaign", shown);
            Assert.DoesNotContain("Save and Quit Campaign", shown);

            try
            {
                Guide.IsTrialMode = false;
                game.RunFrames(2);
                Assert.DoesNotContain("Unlock Full Game", MenuGame.Texts(menu));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }

            DLCSaveManager.Instance.SaveGameData();
            game.RunFrames(2);
            shown = MenuGame.Texts(menu);
            Assert.Contains("Continue Game", shown);
            Assert.DoesNotContain("Start New Game", shown);
            Assert.Contains("Unlock Full Game", shown);
            Assert.Contains("Save and Quit Campaign", shown);
            Assert.DoesNotContain("Quit Campaign", shown);
        }

        [Fact]
        public void LeaderboardShowsTheTimeTheStatsScreenUploaded()
        {
            StopwatchComponent.Instance.IsValidTime = true;
            StopwatchComponent.Instance.Reset(new TimeSpan(0, 1, 2, 3, 456));
            var stats = new StatsScreen();
            DLCScreenManager.Instance.AddScreen(stats, DLCScreenManager.Instance.GetControllingPlayer());
            game.RunFrames(10);
            Assert.Contains("Score uploaded", MenuGame.Texts(stats));

            var leaderboard = new LeaderboardScreen();
            DLCScreenManager.Instance.AddScreen(leaderboard, DLCScreenManager.Instance.GetControllingPlayer());
            game.RunFrames(10);
            // The run is short of 100%, so its time is on the other completion board.
            Assert.DoesNotContain("01:02:03.456", MenuGame.Texts(leaderboard));
            game.Tap(Keys.Down);
            game.Tap(Keys.Space);
            game.RunFrames(10);
            Assert.Contains("01:02:03.456", MenuGame.Texts(leaderboard));

            leaderboard.ExitScreen();
            stats.ExitScreen();
            game.RunFrames(2);
        }
    }
}
