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
    [Collection("Program")]
    public class MenuTests
    {
        private readonly ProgramFixture game;

        public MenuTests(ProgramFixture game)
        {
            this.game = game;
            game.Restart();
        }

        [Fact]
        public void MainMenuEntriesFollowTrialAndSavedGame()
        {
            MainMenuScreen menu = DLCScreenManager.Instance.GetScreens().OfType<MainMenuScreen>().Single();
            List<string> shown = ProgramFixture.Texts(menu);
            Assert.Contains("Start New Game", shown);
            Assert.DoesNotContain("Continue Game", shown);
            Assert.Contains("Unlock Full Game", shown);
            Assert.Contains("Quit Campaign", shown);
            Assert.DoesNotContain("Save and Quit Campaign", shown);

            try
            {
                Guide.IsTrialMode = false;
                game.RunFrames(2);
                Assert.DoesNotContain("Unlock Full Game", ProgramFixture.Texts(menu));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }

            DLCSaveManager.Instance.SaveGameData();
            game.RunFrames(2);
            shown = ProgramFixture.Texts(menu);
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
            Assert.Contains("Score uploaded", ProgramFixture.Texts(stats));

            var leaderboard = new LeaderboardScreen();
            DLCScreenManager.Instance.AddScreen(leaderboard, DLCScreenManager.Instance.GetControllingPlayer());
            game.RunFrames(10);
            // The run is short of 100%, so its time is on the other completion board.
            Assert.DoesNotContain("01:02:03.456", ProgramFixture.Texts(leaderboard));
            game.Tap(Keys.Down);
            game.Tap(Keys.Space);
            game.RunFrames(10);
            Assert.Contains("01:02:03.456", ProgramFixture.Texts(leaderboard));

            leaderboard.ExitScreen();
            stats.ExitScreen();
            game.RunFrames(2);
        }
    }
}
