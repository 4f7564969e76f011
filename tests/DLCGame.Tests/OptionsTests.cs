/*
 * Drives the running program through the shared fixture, restarted before each test, by tapping
 * keys and waiting on the top screen. The tests check both what the screens show and what lands in
 * the save folder's files. Open<T> taps keys and waits until a screen of type T is on top, and
 * Saved reads a file from the fixture's SaveData folder. Screens that read keys from the window's
 * own events, such as the key prompt, are fed raw SDL keyboard events through P/Invoke into SDL2.
 * Tests that change shared settings put them back in a finally block, since the singletons and the
 * saved files carry over to the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using Awardments;
using AwardmentDataTypes;
using Core.Render;
using DLCLib;
using DLCLib.Input;
using DLCLib.Save;
using DLCLib.Screens;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Notifications;
using Tweaker;
using Xunit;

namespace DLCGame.Tests
{
    /// <summary>
    /// Options, awardments, leaderboards and the tweaker overlay, played from the main menu of the
    /// program ProgramFixture runs (needs xvfb).
    /// </summary>
    [Collection("Program")]
    public class OptionsTests
    {
        private readonly ProgramFixture game;

        public OptionsTests(ProgramFixture game)
        {
            this.game = game;
            game.Restart();
        }

        /// <summary>
        /// Bound to SDL2 by its Linux library file name, so these calls work only where that
        /// library loads.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_PushEvent(byte[] sdlEvent);

        [DllImport("libSDL2-2.0.so.0")]
        private static extern uint SDL_GetWindowID(IntPtr window);

        /// <summary>
        /// A key event as SDL's own keyboard would put it in the queue (SDL_KeyboardEvent).
        /// </summary>
        private void PushKey(uint type, int scancode, int keycode)
        {
            // 56 bytes, the size of SDL2's SDL_Event union; bytes that are not written, such as
            // the timestamp and the modifiers, stay zero.
            byte[] sdlEvent = new byte[56];
            BitConverter.GetBytes(type).CopyTo(sdlEvent, 0);
            // The event carries the game window's ID so that it is delivered to that window.
            BitConverter.GetBytes(SDL_GetWindowID(game.Game.Window.Handle)).CopyTo(sdlEvent, 8);
            // State byte: pressed for SDL_KEYDOWN (0x300), released otherwise.
            sdlEvent[12] = (byte)(type == 0x300 ? 1 : 0);
            // The keysym's scancode goes at offset 16 and its keycode at offset 20.
            BitConverter.GetBytes(scancode).CopyTo(sdlEvent, 16);
            BitConverter.GetBytes(keycode).CopyTo(sdlEvent, 20);
            SDL_PushEvent(sdlEvent);
        }

        private void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
                game.Tap(key);
        }

        private T Open<T>(params Keys[] keys) where T : GameScreen
        {
            Press(keys);
            game.RunUntil(() => game.Top is T);
            return (T)game.Top;
        }

        private string Saved(string file)
        {
            string path = Path.Combine(game.Folder.Path, "SaveData", file);
            // A missing file reads as an empty string, which lets a test assert that a file was
            // removed.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        [Fact]
        public void OptionsChangeVolumesAndTimerSaveThemOnBackAndClearTheSavedGame()
        {
            // Saves a game first, so that the entry to clear saved data is there to use.
            DLCSaveManager.Instance.SaveGameData();
            // Volumes at 100% and the timer hidden, so one step down gives 90% and one step on
            // shows the timer.
            Defaults();
            // Three Downs from the top of the main menu reach Options.
            OptionsScreen options = Open<OptionsScreen>(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            try
            {
                // The asserts below expect these taps to lower the music and SFX volumes by one
                // step each and to turn the timer on.
                Press(Keys.Down, Keys.Down, Keys.Left, Keys.Down, Keys.Left, Keys.Down, Keys.Right);
                List<string> shown = ProgramFixture.Texts(options);
                Assert.Contains("<   Music Volume: 90%   >", shown);
                Assert.Contains("<   SFX Volume: 90%   >", shown);
                Assert.Contains("<   Show Timer: Yes   >", shown);
                Assert.True(StopwatchComponent.Instance.Visible);

                // Down and Enter ask to clear the saved data; Space confirms.
                Open<MessageBoxScreen>(Keys.Down, Keys.Enter);
                game.Tap(Keys.Space);
                game.RunUntil(() => game.Top is OptionsScreen);
                Assert.False(DLCSaveManager.Instance.HasSavedGame);
                // The campaign's save file is gone, and the entry to clear it no longer shows.
                Assert.Equal("", Saved("lfodSaveData.xml"));
                Assert.DoesNotContain("Clear Saved Data", ProgramFixture.Texts(options));

                // Leaving the options screen is what writes both settings files.
                game.Tap(Keys.Escape);
                Assert.Contains("<MusicVolume>0.9</MusicVolume>", Saved("UserSettings.xml"));
                Assert.Contains("<SfxVolume>0.9</SfxVolume>", Saved("UserSettings.xml"));
                Assert.Contains("<ShowTimer>true</ShowTimer>", Saved("DLCUserSettings.xml"));
            }
            finally
            {
                // Restores the shared singletons whether or not the asserts passed.
                Defaults();
            }
        }

        private static void Defaults()
        {
            DLCSaveManager.Instance.UserSettings.MusicVolume = DLCSaveManager.Instance.UserSettings.SfxVolume = 1f;
            DLCSaveManager.Instance.DLCUserSettings.ShowTimer = StopwatchComponent.Instance.Visible = false;
        }

        [Fact]
        public void GraphicsMenuAppliesAndSavesFullscreenAndResolution()
        {
            Open<OptionsScreen>(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            GraphicsMenuScreen graphics = Open<GraphicsMenuScreen>(Keys.Enter);
            try
            {
                Press(Keys.Right, Keys.Down, Keys.Right, Keys.Down, Keys.Enter);
                Point applied = RenderManager.Instance.GetCurrentResolution();
                // The finally sets 1024 x 576, so an applied resolution that differs from it shows
                // the menu changed it.
                Assert.NotEqual(new Point(1024, 576), applied);
                Assert.Contains("< Resolution: " + applied.X + " x " + applied.Y + " >", ProgramFixture.Texts(graphics));
                Assert.True(RenderManager.Instance.GraphicsDeviceManager.IsFullScreen);
                Assert.Contains("<FullScreen>true</FullScreen>", Saved("UserSettings.xml"));
                Assert.Contains("<X>" + applied.X + "</X>", Saved("UserSettings.xml"));
            }
            finally
            {
                // Puts windowed 1024 x 576 back and applies it, so later tests run with that
                // window.
                DLCSaveManager.Instance.UserSettings.FullScreen = false;
                DLCSaveManager.Instance.UserSettings.Resolution = new Point(1024, 576);
                RenderManager.Instance.ApplyNewSettings(DLCSaveManager.Instance.UserSettings);
            }
        }

        [Fact]
        public void ControlsMenuCapturesAKeyResetsTheBindingsAndShowsThePadControls()
        {
            Open<OptionsScreen>(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            ControlsMenuScreen controls = Open<ControlsMenuScreen>(Keys.Down, Keys.Enter);
            KeybindMenuScreen bindings = Open<KeybindMenuScreen>(Keys.Down, Keys.Enter);
            // The fifth row of the bindings list, which the asserts below show is Jump.
            Open<BindKeyPromptScreen>(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            // Z: scancode 29, keycode 'z'; the key goes up again so the game sees no press.
            PushKey(0x300, 29, 'z');
            PushKey(0x301, 29, 'z');
            // Once the key is taken the prompt closes, leaving the bindings list on top.
            game.RunUntil(() => game.Top is KeybindMenuScreen);
            game.RunFrames(2);
            Assert.Equal(Keys.Z, DLCInputManager.Instance.GetBinding(InputAction.Jump).Key);
            Assert.Contains("Z", ProgramFixture.Texts(bindings));
            // Escaping back to the controls screen saves the bindings to DLCUserSettings.xml.
            Open<ControlsMenuScreen>(Keys.Escape);
            Assert.Contains("<Key>Z</Key>", Saved("DLCUserSettings.xml"));

            Open<KeybindMenuScreen>(Keys.Enter);
            // Two rows up and Enter reset the bindings: Jump is Space again, and the saved Z is
            // gone.
            Press(Keys.Up, Keys.Up, Keys.Enter);
            Assert.Equal(Keys.Space, DLCInputManager.Instance.GetBinding(InputAction.Jump).Key);
            Open<ControlsMenuScreen>(Keys.Escape);
            Assert.DoesNotContain("<Key>Z</Key>", Saved("DLCUserSettings.xml"));

            // Up and Right switch the input to gamepad, after which the Xbox controls view is one
            // row down.
            Press(Keys.Up, Keys.Right);
            Assert.Contains("< Input: Gamepad >", ProgramFixture.Texts(controls));
            Open<ViewXboxControlsMenuScreen>(Keys.Down, Keys.Enter);
            Open<ControlsMenuScreen>(Keys.Escape);
            // Right again returns the input to keyboard, and Escape saves it.
            Press(Keys.Up, Keys.Right, Keys.Escape);
            Assert.Contains("<ControlsMode>USEKEYBOARD</ControlsMode>", Saved("UserSettings.xml"));
        }

        [Fact]
        public void EscapeAtTheKeyPromptCancelsAndKeepsTheBinding()
        {
            // Read before the prompt, so the binding can be compared after Escape.
            Keys jump = DLCInputManager.Instance.GetBinding(InputAction.Jump).Key;
            Open<OptionsScreen>(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            Open<ControlsMenuScreen>(Keys.Down, Keys.Enter);
            Open<KeybindMenuScreen>(Keys.Down, Keys.Enter);
            Open<BindKeyPromptScreen>(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
            // Escape as the window's event watch gets it (scancode 41, keycode 27), then as the
            // game polls it.
            PushKey(0x300, 41, 27);
            PushKey(0x301, 41, 27);
            // Escape is also tapped through the fixture, so both the event watch and the polled
            // keyboard see it; the prompt must close without binding it.
            game.Tap(Keys.Escape);
            game.RunUntil(() => game.Top is KeybindMenuScreen);
            Assert.Equal(jump, DLCInputManager.Instance.GetBinding(InputAction.Jump).Key);
        }

        [Fact]
        public void CoinCollectorIsAwardedInPlayWithAToastAndShownOnTheAwardmentScreen()
        {
            Scene scene = game.NewGame();
            Awardment collector = AwardmentManager.Instance.Awardments["coincollector"];
            Assert.NotEqual(AwardmentState.Awarded, collector.State);
            // One short of the award, so holding Right until it fires needs just one more coin
            // collected in play.
            scene.Player.Inventory.TotalCoinsCollected = AwardmentUtil.CoinCollectorCoins - 1;
            game.RunUntil(() => collector.State == AwardmentState.Awarded, Keys.Right);

            // The toast queue is private, so reflection reads NotificationManager's notifications
            // field; renaming that field breaks this line.
            var toasts = (Queue<Notification>)typeof(NotificationManager).GetField("notifications", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NotificationManager.Instance);
            Assert.Contains(toasts, t => t.Title == "Awardment Unlocked!" && t.Description == collector.Data.DisplayName);

            // Escape brings the main menu over the game, and from there Down and Enter open the
            // awardment screen.
            Open<MainMenuScreen>(Keys.Escape);
            AwardmentScreen awardments = Open<AwardmentScreen>(Keys.Down, Keys.Enter);
            // One Right for each awardment before coincollector in the manager's key order, which
            // lands on it.
            Press(Enumerable.Repeat(Keys.Right, AwardmentManager.Instance.Awardments.Keys.ToList().IndexOf("coincollector")).ToArray());
            List<string> shown = ProgramFixture.Texts(awardments);
            Assert.Contains(collector.Data.DisplayName, shown);
            Assert.Contains(collector.Data.UnlockedDescription, shown);
        }

        [Fact]
        public void LeaderboardFilterShowsTheTopTenTheRanksAroundTheUserOrTheUserAlone()
        {
            string me = Steam.SteamClient.UserName;
            // Twelve entries scored 1000 to 12000; the user's own entry is the twelfth and last.
            var board = Enumerable.Range(1, 12).Select(i => new Steam.LeaderboardEntry { Name = i == 12 ? me : "Player" + i, Score = i * 1000, Details = new int[3] });
            Directory.CreateDirectory(Path.Combine(game.Folder.Path, "Steam"));
            // Written as Steam/stats.json under the fixture's folder, with only the completion
            // time board, for the leaderboard screen to read.
            File.WriteAllText(Path.Combine(game.Folder.Path, "Steam", "stats.json"), JsonSerializer.Serialize(new { Leaderboards = new Dictionary<string, object> { { "LB_LFOD_COMPLETION_TIME", board } } }));

            LeaderboardScreen leaderboard = Open<LeaderboardScreen>(Keys.Down, Keys.Down, Keys.Enter);
            game.RunFrames(5);
            List<string> shown = ProgramFixture.Texts(leaderboard);
            // The top ten shows Player10 but not the twelfth entry, the user's.
            Assert.Contains("Player10", shown);
            Assert.DoesNotContain(me, shown);

            // Switches the filter to the ranks around the user: 10, 11 and 12, with the user's
            // 12000 shown as 00:00:12.000, so scores read as milliseconds.
            Press(Keys.Down, Keys.Down, Keys.Right);
            game.RunFrames(5);
            shown = ProgramFixture.Texts(leaderboard);
            Assert.Contains("Your Time", shown);
            Assert.Equal(new[] { "10.", "11.", "12." }, shown.Where(s => s.EndsWith(".")).ToArray());
            Assert.Contains("00:00:12.000", shown);

            // The next filter lists friends; only the user's own rank 12 is left, and browsing is
            // not offered.
            Press(Keys.Right);
            game.RunFrames(5);
            shown = ProgramFixture.Texts(leaderboard);
            Assert.Contains("Top 10 Friends", shown);
            Assert.Equal(new[] { "12." }, shown.Where(s => s.EndsWith(".")).ToArray());
            Assert.DoesNotContain("<  Browse Entries  >", shown);
        }

        [Fact]
        public void TweakerOpensInPlayStepsAValueAndClosesOnEscapeWithoutPausing()
        {
            game.NewGame();
            // Space is tapped while waiting, to get past anything before play, until gameplay is
            // on top and active.
            game.RunUntil(() => game.Top is DLCGameplayScreen && game.Top.IsActive, Keys.Space);
            // Tilde opens the overlay, the same key the binding test labels "~".
            game.Tap(Keys.OemTilde);
            TweakerScreen tweaker = TweakMan.Instance.Screen;
            Assert.True(tweaker.Visible);
            Assert.Contains(tweaker.MenuEntries, e => e.Text.StartsWith("DLCLib.Player.JUMP_LAUNCH_VELOCITY: "));

            string[] before = tweaker.MenuEntries.Select(e => e.Text).ToArray();
            Press(Keys.Down, Keys.Right);
            // The only entry whose text changed is the one Right stepped; it is kept to check that
            // Left changes it again.
            TweakerMenuEntry stepped = tweaker.MenuEntries.Single(e => !before.Contains(e.Text));
            string up = stepped.Text;
            Press(Keys.Left);
            Assert.NotEqual(up, stepped.Text);

            // Escape closes the overlay and leaves gameplay on top rather than opening the pause
            // menu.
            game.Tap(Keys.Escape);
            game.RunFrames(5);
            Assert.False(tweaker.Visible);
            Assert.IsType<DLCGameplayScreen>(game.Top);
        }
    }
}
