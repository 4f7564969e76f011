/*
 * Drives the running game through ProgramFixture with key taps and holds, then checks which
 * screens stand in DLCScreenManager and what text they show. xUnit builds a new instance for each
 * test, so the constructor's Restart runs before every test. The tests share one game process, and
 * the collection keeps them from running in parallel with the other program tests. Helpers wrap
 * the common paths: counted menu moves, starting a new game and reading the stopwatch's private
 * text by reflection. Tests that change shared settings, event handlers, flags or the console put
 * them back in finally blocks, because later tests run in the same game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DebugUtil;
using DLCLib;
using DLCLib.Campaigns;
using DLCLib.Save;
using DLCLib.Screens;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DLCGame.Tests
{
    /// <summary>
    /// The program's start, campaign select, saving, the run timer and the crash screen, played
    /// with the keyboard in the game ProgramFixture runs (needs xvfb).
    /// </summary>
    [Collection("Program")]
    public class StartTests
    {
        private readonly ProgramFixture fixture;

        public StartTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
            // The tests below count their menu moves from whatever Restart leaves on top, which
            // they take to be the main menu.
            fixture.Restart();
        }

        private static List<string> Screens()
        {
            // Gives the stack as plain type names in the order GetScreens returns them, so a whole
            // stack can be compared at once; {"DLCGameplayScreen", "MainMenuScreen"} is the menu
            // over the gameplay.
            return DLCScreenManager.Instance.GetScreens().Select(screen => screen.GetType().Name).ToList();
        }

        /// <summary>
        /// From the main menu (or the pause menu), a new lfod game under the gameplay screen alone.
        /// </summary>
        private void StartNewGame()
        {
            // Enter picks the current menu entry. RunUntil then runs frames, with Space as its key
            // argument, until the gameplay screen is on top.
            fixture.Tap(Keys.Enter);
            fixture.RunUntil(() => fixture.Top is DLCGameplayScreen, Keys.Space);
        }

        /// <summary>
        /// Moves down from the current selection, not from the first entry, so the count depends on
        /// where the cursor stands; zero downs confirms the entry already selected.
        /// </summary>
        private void SelectInMenu(int downs)
        {
            for (int i = 0; i < downs; i++)
                fixture.Tap(Keys.Down);
            fixture.Tap(Keys.Enter);
        }

        private static string TimerText()
        {
            // The HUD text is a private field, read by reflection. If the field is renamed,
            // GetField returns null and this line throws.
            return ProgramFixture.Text((HUDText)typeof(StopwatchComponent).GetField("timerText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StopwatchComponent.Instance));
        }

        /// <summary>
        /// A screen that fails in its Update.
        /// </summary>
        private class BrokenScreen : GameScreen
        {
            /// <summary>
            /// Counts the calls, so the crash test can prove the screen got exactly one Update
            /// before the crash screen took over.
            /// </summary>
            public int Updates;
            public bool BreaksInDraw;

            public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {
                Updates++;
                // With BreaksInDraw set, Update finishes normally and the failure comes from Draw;
                // otherwise Update throws before base.Update runs.
                if (!BreaksInDraw)
                    throw new InvalidOperationException("A screen broke on purpose");
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }

            public override void Draw(GameTime gameTime)
            {
                throw new InvalidOperationException("A screen broke on purpose");
            }
        }

        [Fact]
        public void ProgramStartsWindowedAtItsSizeThroughLogoAndPressStartToTheMenuOverTheScene()
        {
            // The size and windowed mode are read from the live window and device; the log lines
            // then show the settings code took the windowed path.
            Assert.Equal(new Point(1024, 576), fixture.Game.Window.ClientBounds.Size);
            Assert.False(fixture.Game.GraphicsDevice.PresentationParameters.IsFullScreen);
            string log;
            // The program still holds the log open for writing, so the file is opened with
            // FileShare.ReadWrite. File.ReadAllText shares only for reading and would fail with an
            // IOException.
            using (var reader = new StreamReader(new FileStream(fixture.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                log = reader.ReadToEnd();
            Assert.Contains("ForceWindowedMode: setting FullScreen = false", log);
            Assert.Contains("Applying settings: (1024,576), fullscreen=False", log);
            // The program's own start, up to the main menu the fixture waited for.
            Assert.Equal(new[] { "LoadingScreen", "LogoScreen", "PressStartScreen" }, fixture.StartScreens.Take(3));

            // The press-start screen again, as the program loads it.
            foreach (GameScreen screen in DLCScreenManager.Instance.GetScreens())
                DLCScreenManager.Instance.RemoveScreen(screen);
            // Rebuilds the start path on the emptied stack, so the press-start screen can be
            // watched from its first frames.
            LoadingScreen.Load(DLCScreenManager.Instance, false, true, null, null, new PressStartScreen(), new LogoScreen());
            fixture.RunUntil(() => fixture.Top is PressStartScreen);
            var press = (PressStartScreen)fixture.Top;
            // The disclaimer comes first, and RunUntil waits for the prompt. After Enter, the
            // screen's only text is "Loading..." until the menu arrives.
            Assert.Contains("Disclaimer!", ProgramFixture.Texts(press));
            fixture.RunUntil(() => ProgramFixture.Texts(press).Contains("Press Start to begin"));
            fixture.Tap(Keys.Enter);
            Assert.Equal(new[] { "Loading..." }, ProgramFixture.Texts(press));
            fixture.RunUntil(() => fixture.Top is MainMenuScreen);
            // Once loading ends, the main menu sits over the gameplay screen, and lfod is the
            // campaign the start loads.
            Assert.Equal(new[] { "DLCGameplayScreen", "MainMenuScreen" }, Screens());
            Assert.Equal("lfod", CampaignManager.Instance.Campaign.RootFolder);
        }

        [Fact]
        public void CampaignSelectOffersBothCampaignsWarnsBeforeLfodAndQuitsOnlyWhenConfirmed()
        {
            // Six Downs and Enter from the first main-menu entry open the campaign select screen,
            // as the next line asserts.
            SelectInMenu(6);
            var select = Assert.IsType<CampaignSelectScreen>(fixture.Top);
            List<string> shown = ProgramFixture.Texts(select);
            Assert.Contains("Select Campaign", shown);
            // Every available campaign's name must be among the texts, not just the two expected.
            foreach (var campaign in CampaignManager.Instance.AvailableCampaigns.Values)
                Assert.Contains(campaign.Name, shown);

            // No game of either campaign is saved, so lfod asks first.
            SelectInMenu(1);
            // The warning text is joined into one string, because the phrase may be split across
            // several texts. Escape dismisses the box and leaves the same select screen instance
            // on top.
            var warning = Assert.IsType<MessageBoxScreen>(fixture.Top);
            Assert.Contains("haven't played", string.Concat(ProgramFixture.Texts(warning)));
            fixture.Tap(Keys.Escape);
            Assert.Same(select, fixture.Top);

            // Escape on the select screen asks to quit. Escape on that box cancels, and RunUntil
            // waits because the box may take frames to leave.
            fixture.Tap(Keys.Escape);
            var confirm = Assert.IsType<MessageBoxScreen>(fixture.Top);
            Assert.Contains("Are you sure you want to quit?", ProgramFixture.Texts(confirm));
            fixture.Tap(Keys.Escape);
            fixture.RunUntil(() => fixture.Top == select);
            int exits = 0;
            // The handler counts Exiting and cancels each one, so the game keeps running for later
            // tests. Confirming with Escape then Enter must raise it exactly once within two
            // frames.
            EventHandler<ExitingEventArgs> exiting = (sender, e) => { exits++; e.Cancel = true; };
            fixture.Game.Exiting += exiting;
            try
            {
                fixture.Tap(Keys.Escape);
                fixture.Tap(Keys.Enter);
                fixture.RunFrames(2);
                Assert.Equal(1, exits);
            }
            finally
            {
                // The handler is removed even when the assertion fails, so a later exit is not
                // cancelled.
                fixture.Game.Exiting -= exiting;
                // The program shut Steam down on its way out.
                SteamUtil.Init();
            }

            // The other campaign loads under its own main menu.
            fixture.Tap(Keys.Up);
            // Up moves back to the first entry, and zero Downs confirms it. That loads dlcquest
            // under its own main menu.
            SelectInMenu(0);
            fixture.RunUntil(() => fixture.Top is MainMenuScreen);
            Assert.Equal("dlcquest", CampaignManager.Instance.Campaign.RootFolder);
            Assert.Equal(new[] { "DLCGameplayScreen", "MainMenuScreen" }, Screens());
        }

        [Fact]
        public void SavedGameAndSettingsComeBackThroughCampaignSelect()
        {
            try
            {
                StartNewGame();
                // Ninety frames of walking right collect coins, so the saved state has something
                // to compare (coins > 0 below).
                fixture.Hold(Keys.Right, 90);
                // Music volume down one step in the pause menu's options; Back saves it.
                fixture.Tap(Keys.Escape);
                // From the pause menu, three Downs open options, two more reach music volume and
                // Left lowers it one step. Back saves it, giving 1.0 to 0.9 as read back at the
                // end.
                SelectInMenu(3);
                fixture.Tap(Keys.Down);
                fixture.Tap(Keys.Down);
                fixture.Tap(Keys.Left);
                fixture.Tap(Keys.Escape);
                fixture.RunUntil(() => fixture.Top is MainMenuScreen);
                // Coins, collected pickups and elapsed time are recorded here, before quitting, to
                // compare after the reload.
                Assert.Contains("Save and Quit Campaign", ProgramFixture.Texts((MainMenuScreen)fixture.Top));
                Player player = SceneManager.Instance.CurrentScene.Player;
                int coins = player.Inventory.Coins;
                Assert.True(coins > 0);
                int pickedUp = SceneManager.Instance.CurrentScene.Map.MapState.CollectedPickupPositions.Count;
                TimeSpan played = StopwatchComponent.Instance.GetElapsedTime();
                // Leaving the campaign through this entry returns to campaign select and resets
                // the stopwatch to zero.
                SelectInMenu(3);
                fixture.RunUntil(() => fixture.Top is CampaignSelectScreen);
                Assert.Equal(TimeSpan.Zero, StopwatchComponent.Instance.GetElapsedTime());

                // The saved lfod game skips the warning.
                SelectInMenu(1);
                fixture.RunUntil(() => fixture.Top is MainMenuScreen);
                Assert.Contains("Continue Game", ProgramFixture.Texts((MainMenuScreen)fixture.Top));
                fixture.Tap(Keys.Enter);
                // Continuing must restore the same coins and pickups, and the stopwatch resumes
                // from at least the time it had at quitting.
                fixture.RunUntil(() => fixture.Top is DLCGameplayScreen);
                player = SceneManager.Instance.CurrentScene.Player;
                Assert.Equal(coins, player.Inventory.Coins);
                Assert.Equal(pickedUp, SceneManager.Instance.CurrentScene.Map.MapState.CollectedPickupPositions.Count);
                Assert.True(StopwatchComponent.Instance.GetElapsedTime() >= played);

                // The next run's save manager reads the settings from the same folder.
                var nextRun = new DLCSaveManager();
                // A separate manager initialized from disk proves the 0.9 volume was written out,
                // not just held in memory; the check allows three decimal places.
                nextRun.Initialize();
                Assert.Equal(0.9f, nextRun.UserSettings.MusicVolume, 3);
            }
            finally
            {
                // Puts the shared setting back to full volume for later tests, even when an
                // assertion fails.
                DLCSaveManager.Instance.UserSettings.MusicVolume = 1f;
            }
        }

        [Fact]
        public void ShowTimerShowsTheRunsTimeOverGameplayAndAgainWhenTheCampaignLoads()
        {
            // Other tests may have left the setting on.
            DLCSaveManager.Instance.DLCUserSettings.ShowTimer = false;
            // Both the setting and the component's Visible flag are cleared, since the test checks
            // Visible directly.
            StopwatchComponent.Instance.Visible = false;
            try
            {
                StartNewGame();
                Assert.False(StopwatchComponent.Instance.Visible);
                fixture.Tap(Keys.Escape);
                SelectInMenu(3);
                var options = Assert.IsType<OptionsScreen>(fixture.Top);
                // Four Downs in options reach Show Timer, and Right switches it to Yes, shown
                // between arrow marks.
                for (int i = 0; i < 4; i++)
                    fixture.Tap(Keys.Down);
                fixture.Tap(Keys.Right);
                Assert.Contains("<   Show Timer: Yes   >", ProgramFixture.Texts(options));
                fixture.Tap(Keys.Escape);

                fixture.RunUntil(() => fixture.Top is MainMenuScreen);
                // Three Ups undo the three Downs that chose options, so Enter picks the first
                // entry and returns to gameplay.
                for (int i = 0; i < 3; i++)
                    fixture.Tap(Keys.Up);
                fixture.Tap(Keys.Enter);
                fixture.RunUntil(() => fixture.Top is DLCGameplayScreen);
                Assert.True(StopwatchComponent.Instance.Visible);
                string shown = TimerText();
                // The text must be digits, colon, two digits, colon, three digits, as in
                // "0:05:123". Ten frames later it must differ, showing the timer runs.
                Assert.Matches(@"^\d+:\d\d:\d\d\d$", shown);
                fixture.RunFrames(10);
                Assert.NotEqual(shown, TimerText());

                // Quitting hides it; the campaign loaded again shows it as the settings say.
                fixture.Tap(Keys.Escape);
                SelectInMenu(6);
                fixture.RunUntil(() => fixture.Top is CampaignSelectScreen);
                Assert.False(StopwatchComponent.Instance.Visible);
                SelectInMenu(1);
                fixture.RunUntil(() => fixture.Top is MainMenuScreen);
                // Quitting hid the timer. Loading the campaign again shows it, because ShowTimer
                // is still Yes.
                Assert.True(StopwatchComponent.Instance.Visible);
            }
            finally
            {
                DLCSaveManager.Instance.DLCUserSettings.ShowTimer = false;
                StopwatchComponent.Instance.Visible = false;
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ErrorInAScreenShowsTheCrashScreenAndWritesErrLogBesideTheProgram(bool inDraw)
        {
            // err.log is expected beside the game's assembly. It is deleted first so the reads
            // below see only this run's log; File.Delete does not throw when the file is missing.
            string errLog = Path.Combine(Path.GetDirectoryName(typeof(global::DLCGame.DLCGame).Assembly.Location), "err.log");
            File.Delete(errLog);
            var broken = new BrokenScreen() { BreaksInDraw = inDraw };
            // Added straight to the live manager, so it runs from the next frame.
            DLCScreenManager.Instance.AddScreen(broken, PlayerIndex.One);
            try
            {
                fixture.RunFrames(5);
                // The static flag records that the game caught the exception and switched to the
                // crash screen.
                Assert.True(global::DLCGame.DLCGame.handledException);
                // Only the crash screen runs on.
                Assert.Equal(1, broken.Updates);
                // The crash screen is a private field, read by reflection. Its title names the log
                // path, and its call stack starts with the exception message.
                var crash = (CrashScreen)typeof(global::DLCGame.DLCGame).GetField("crashScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fixture.Game);
                Assert.Contains("Error log: " + errLog, crash.TitleMessage);
                Assert.StartsWith("A screen broke on purpose", crash.Callstack);
                string written = File.ReadAllText(errLog);
                Assert.Contains(crash.TitleMessage, written);
                // The method named in the log tells the two cases apart.
                Assert.Contains(inDraw ? "BrokenScreen.Draw" : "BrokenScreen.Update", written);
                // The crash screen draws on the window, not into the scene's off-screen target.
                Assert.Empty(fixture.Game.GraphicsDevice.GetRenderTargets());
            }
            finally
            {
                // Clears the screen and both exception flags, so later tests update and draw
                // normally.
                DLCScreenManager.Instance.RemoveScreen(broken);
                global::DLCGame.DLCGame.handledException = false;
                ScreenManager.Instance.HandledException = false;
                // The crash closed the log file the console wrote to.
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
                File.Delete(errLog);
            }
        }
    }
}
