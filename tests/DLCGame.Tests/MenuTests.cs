/*
 * Plays the real main menu by key taps through the shared fixture, which is restarted before each
 * test. The first test opens each entry and comes back, and checks the entries that change with
 * the trial and with a saved game. The second checks that the leaderboard shows a time the stats
 * screen uploaded. Each local Open moves one entry down and picks it, so the expected screen types
 * follow the menu's entry order; adding or moving an entry changes what each Open reaches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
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
            // Restarts the shared program, so each test begins from a fresh main menu that the
            // first test expects to be the only MainMenuScreen.
            game.Restart();
        }

        [Fact]
        public void MainMenuEntriesOpenWhatTheyNameAndFollowTrialAndSavedGame()
        {
            MainMenuScreen menu = DLCScreenManager.Instance.GetScreens().OfType<MainMenuScreen>().Single();
            List<string> shown = ProgramFixture.Texts(menu);
            Assert.Contains("Start New Game", shown);
            Assert.DoesNotContain("Continue Game", shown);
            Assert.Contains("Unlock Full Game", shown);
            Assert.Contains("Quit Campaign", shown);
            Assert.DoesNotContain("Save and Quit Campaign", shown);

            // Each entry, chosen with the keyboard, opens what it names; Back returns.
            GameScreen Open()
            {
                game.Tap(Keys.Down);
                game.Tap(Keys.Enter);
                return game.Top;
            }
            void Back()
            {
                game.Tap(Keys.Escape);
                // Escape may take more than one frame to bring the menu back, so this waits for
                // it.
                game.RunUntil(() => game.Top == menu);
            }
            Assert.IsType<AwardmentScreen>(Open());
            Back();
            Assert.IsType<LeaderboardScreen>(Open());
            Back();
            Assert.IsType<OptionsScreen>(Open());
            Back();
            var credits = Assert.IsType<CreditsScreen>(Open());
            string file = Path.Combine(AppContext.BaseDirectory, "Content", "campaigns", "lfod", "data", "credits.txt");
            // Blank lines and lines starting with '#' in the credits file are not shown; every
            // other line must appear, in order, as a non-blank text of the screen.
            Assert.Equal(File.ReadAllLines(file).Where(line => line.Length > 0 && !line.StartsWith("#")), ProgramFixture.Texts(credits).Where(text => text.Trim().Length > 0));
            Back();
            // The Xbox Live stand-in sells nothing: the game stays a trial.
            Assert.Same(menu, Open());
            game.RunFrames(2);
            Assert.True(TrialManager.Instance.IsTrial);
            Assert.Contains("Unlock Full Game", ProgramFixture.Texts(menu));

            try
            {
                // Leaving trial mode must remove the unlock entry within two frames; the finally
                // restores the static flag for later tests.
                Guide.IsTrialMode = false;
                game.RunFrames(2);
                Assert.DoesNotContain("Unlock Full Game", ProgramFixture.Texts(menu));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }

            // A new game is saved at once: the pause menu offers to continue it or save and quit.
            game.Tap(Keys.Down);
            Open();
            // Space is tapped while waiting, to get past any screen that comes before play.
            game.RunUntil(() => game.Top is DLCGameplayScreen, Keys.Space);
            game.Tap(Keys.Escape);
            // Escape in play brings up a MainMenuScreen, now showing the saved game's entries.
            menu = Assert.IsType<MainMenuScreen>(game.Top);
            game.RunFrames(2);
            shown = ProgramFixture.Texts(menu);
            Assert.Contains("Continue Game", shown);
            Assert.DoesNotContain("Start New Game", shown);
            Assert.Contains("Unlock Full Game", shown);
            Assert.Contains("Save and Quit Campaign", shown);
            Assert.DoesNotContain("Quit Campaign", shown);
            // Enter goes back to play; from there Escape, Up and Enter must reach the campaign
            // select screen.
            game.Tap(Keys.Enter);
            game.RunUntil(() => game.Top is DLCGameplayScreen);
            game.Tap(Keys.Escape);
            game.Tap(Keys.Up);
            game.Tap(Keys.Enter);
            Assert.IsType<CampaignSelectScreen>(game.Top);
        }

        [Fact]
        public void LeaderboardShowsTheTimeTheStatsScreenUploaded()
        {
            StopwatchComponent.Instance.IsValidTime = true;
            // 1 h 2 min 3 s 456 ms, which the board shows as 01:02:03.456.
            StopwatchComponent.Instance.Reset(new TimeSpan(0, 1, 2, 3, 456));
            var stats = new StatsScreen();
            DLCScreenManager.Instance.AddScreen(stats, DLCScreenManager.Instance.GetControllingPlayer());
            // The stats screen gets ten frames, after which it must say the score was uploaded.
            game.RunFrames(10);
            Assert.Contains("Score uploaded", ProgramFixture.Texts(stats));

            var leaderboard = new LeaderboardScreen();
            DLCScreenManager.Instance.AddScreen(leaderboard, DLCScreenManager.Instance.GetControllingPlayer());
            game.RunFrames(10);
            // The run is short of 100%, so its time is on the other completion board.
            Assert.DoesNotContain("01:02:03.456", ProgramFixture.Texts(leaderboard));
            // Down then Space switch the leaderboard to the other board, where the uploaded time
            // must appear.
            game.Tap(Keys.Down);
            game.Tap(Keys.Space);
            game.RunFrames(10);
            Assert.Contains("01:02:03.456", ProgramFixture.Texts(leaderboard));

            // Both screens are closed so the screen stack is back as it was before the test.
            leaderboard.ExitScreen();
            stats.ExitScreen();
            game.RunFrames(2);
        }
    }
}
