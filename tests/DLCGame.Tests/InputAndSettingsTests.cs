/*
 * Checks pieces that need no shared program fixture. These are the text and equality of key
 * bindings, settings saved by one SaveManager and read back by another, the fall back to defaults
 * on a broken file, and the trial manager leaving trial. TempSaveFolder points the save location
 * at a new folder through an environment variable for one test, and puts back the earlier value on
 * Dispose.
 */
using System;
using System.IO;
using Core;
using Core.Input;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DLCGame.Tests
{
    public class InputAndSettingsTests
    {
        [Fact]
        public void BindingLabelsKeysGenericModifiersAndMouse()
        {
            Assert.Equal("~", new Binding { Key = Keys.OemTilde }.ToString());
            Assert.Equal("Shift", new Binding { Key = (Keys)16 }.ToString());
            Assert.Equal("LCtrl", new Binding { Key = Keys.LeftControl }.ToString());
            Assert.Equal("Right Mouse", new Binding { RightMouse = true }.ToString());
            Assert.Equal("F5", new Binding { Key = Keys.F5 }.ToString());
            // Bindings compare by their fields: the same key is equal, and adding a mouse button
            // makes the two differ.
            Assert.Equal(new Binding { Key = Keys.A }, new Binding { Key = Keys.A });
            Assert.NotEqual(new Binding { Key = Keys.A }, new Binding { Key = Keys.A, LeftMouse = true });
        }

        [Fact]
        public void SaveManagerWritesSettingsAndReadsThemBack()
        {
            using (var folder = new TempSaveFolder())
            {
                var first = new SaveManager();
                first.Initialize();
                Assert.True(first.IsInitialLoadComplete);
                Assert.Equal(1.0f, first.UserSettings.MusicVolume);

                first.UserSettings.MusicVolume = 0.25f;
                first.UserSettings.Resolution = new Point(1920, 1080);
                first.UserSettings.ControlsMode = ControlsModeEnum.USEGAMEPAD;
                // Writes <save folder>/SaveData/UserSettings.xml, which the next lines check for
                // before a second manager reads it.
                first.SaveSettings();
                Assert.True(first.IsSavingEnabled());
                Assert.True(File.Exists(Path.Combine(folder.Path, "SaveData", "UserSettings.xml")));

                // A new manager with nothing in memory, so the values can only come from the file.
                var second = new SaveManager();
                second.Initialize();
                Assert.Equal(0.25f, second.UserSettings.MusicVolume);
                Assert.Equal(new Point(1920, 1080), second.UserSettings.Resolution);
                Assert.Equal(ControlsModeEnum.USEGAMEPAD, second.UserSettings.ControlsMode);
            }
        }

        [Fact]
        public void UnreadableSettingsFallBackToDefaults()
        {
            using (var folder = new TempSaveFolder())
            {
                Directory.CreateDirectory(Path.Combine(folder.Path, "SaveData"));
                // The file is not XML; loading it must fall back to the 1280 x 720 default
                // resolution rather than fail.
                File.WriteAllText(Path.Combine(folder.Path, "SaveData", "UserSettings.xml"), "not xml");

                var manager = new SaveManager();
                manager.Initialize();

                Assert.Equal(new Point(1280, 720), manager.UserSettings.Resolution);
            }
        }

        [Fact]
        public void TrialManagerStaysInTrialUntilTheStandInIsPaid()
        {
            var trial = new TrialManager();
            int disabled = 0;
            trial.TrialModeDisabled += () => disabled++;
            TrialManager.SimulateTrialOnWindows = false;
            trial.Initialize();
            // Showing the marketplace and updating leaves the game a trial, and the event does not
            // fire.
            trial.Update(new GameTime());
            trial.ShowMarketPlace(PlayerIndex.One);
            trial.Update(new GameTime());
            Assert.True(trial.IsTrial);
            Assert.Equal(0, disabled);

            try
            {
                // Guide's flag is static; two updates let the manager see the change, and the
                // finally puts the flag back for the tests that follow.
                Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = false;
                trial.Update(new GameTime());
                trial.Update(new GameTime());
                Assert.False(trial.IsTrial);
                Assert.Equal(1, disabled);
            }
            finally
            {
                Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = true;
            }
        }
    }

    /// <summary>
    /// Points the storage replacement at a fresh folder for one test.
    /// </summary>
    public sealed class TempSaveFolder : IDisposable
    {
        /// <summary>
        /// A folder name unique to each instance: "N" writes the GUID as 32 hex digits without
        /// hyphens.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dlcgame-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Read when the object is made, before the constructor changes the variable, so Dispose
        /// can restore it; restoring null removes the variable.
        /// </summary>
        private readonly string previous = Environment.GetEnvironmentVariable("DLCGAME_SAVE_DIR");

        public TempSaveFolder()
        {
            Environment.SetEnvironmentVariable("DLCGAME_SAVE_DIR", Path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DLCGAME_SAVE_DIR", previous);
            // Deleted with its contents, but only if a test created it.
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
    }
}
