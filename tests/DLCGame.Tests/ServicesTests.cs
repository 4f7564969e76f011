/*
 * Runs saving, key bindings and awardments inside the one game that ProgramFixture starts. Each
 * test first builds the campaign, its save and its scene through Load, in the order the game
 * itself uses. The constructor selects the campaign and clears its saved game, so no test sees
 * coins, kills or awards left by an earlier one.
 */
using Awardments;
using AwardmentDataTypes;
using Core;
using Core.Input;
using DLCLib;
using DLCLib.Campaigns;
using DLCLib.DLC;
using DLCLib.Input;
using DLCLib.Save;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DLCGame.Tests
{
    /// <summary>
    /// Saving, key bindings and awardments in the game ProgramFixture runs (needs xvfb).
    /// </summary>
    [Collection("Program")]
    public class ServicesTests
    {
        /// <summary>
        /// The fixture parameter is never used here; asking for it is what makes the game exist
        /// before these tests run.
        /// </summary>
        public ServicesTests(ProgramFixture fixture)
        {
            CampaignManager.Instance.SetCampaign("dlcquest");
            DLCSaveManager.Instance.ClearSaveGameData();
        }

        /// <summary>
        /// Loads the campaign and its saved game, as the campaign menu and the gameplay screen do.
        /// </summary>
        private static Scene Load(string campaign)
        {
            // Order matters: the campaign is chosen and loaded before its save is read. The packs
            // and then the scene are built last, so the scene they build reflects the save.
            CampaignManager.Instance.SetCampaign(campaign);
            CampaignManager.Instance.LoadCampaign();
            DLCSaveManager.Instance.LoadGameData();
            Singleton<DLCManager>.Instance.LoadContent();
            Singleton<SceneManager>.Instance.LoadScene();
            return Singleton<SceneManager>.Instance.CurrentScene;
        }

        [Fact]
        public void SettingsAndGamesAreSavedPerCampaignAndCleared()
        {
            Load("dlcquest");
            DLCSaveManager saves = DLCSaveManager.Instance;
            Assert.False(saves.HasSavedGame);

            saves.UserSettings.SfxVolume = 0.25f;
            saves.DLCUserSettings.ShowTimer = true;
            saves.SaveSettings();
            // The volume is changed in memory before loading, so 0.25 coming back proves
            // LoadSettings read it from the saved settings.
            saves.UserSettings.SfxVolume = 1f;
            saves.LoadSettings();
            Assert.Equal(0.25f, saves.UserSettings.SfxVolume);
            Assert.True(saves.DLCUserSettings.ShowTimer);

            SceneManager.Instance.CurrentScene.Player.Inventory.Coins = 7;
            saves.SaveGameData();
            Assert.True(saves.HasSavedGame);
            Assert.True(saves.DoesSaveDataExist("dlcquest"));
            Assert.False(saves.DoesSaveDataExist("lfod"));

            // Switching to lfod finds no save, which shows games are kept per campaign.
            Load("lfod");
            Assert.False(saves.HasSavedGame);
            Assert.Null(saves.SaveData);

            Assert.Equal(7, Load("dlcquest").Player.Inventory.Coins);
            Assert.True(saves.HasSavedGame);

            saves.ClearSaveGameData();
            Assert.False(saves.DoesSaveDataExist("dlcquest"));
            // After clearing, a fresh load also finds no game, so the save is gone from storage as
            // well as from memory.
            saves.LoadGameData();
            Assert.False(saves.HasSavedGame);
        }

        [Fact]
        public void ReboundKeyIsSavedAndResetToDefaults()
        {
            Load("dlcquest");
            DLCInputManager input = DLCInputManager.Instance;
            Keys jumpKey = input.GetBinding(InputAction.Jump).Key;

            // Taking the jump key leaves jump unbound.
            input.BindAction(InputAction.Action, new Binding { Key = jumpKey }, false);
            // Binding a key to one action takes it away from any action that held it, leaving
            // Keys.None.
            Assert.Equal(Keys.None, input.GetBinding(InputAction.Jump).Key);

            InputState state = new InputState();
            state.CurrentKeyboardStates[0] = new KeyboardState(jumpKey);
            // With true, the action counts only when the key was just pressed. Once the last state
            // holds the key as well, the same check gives false.
            Assert.True(input.CheckAction(InputAction.Action, state, true));
            Assert.False(input.CheckAction(InputAction.Jump, state, false));
            state.LastKeyboardStates[0] = state.CurrentKeyboardStates[0];
            Assert.False(input.CheckAction(InputAction.Action, state, true));

            // As the key binding screen does on Back.
            DLCSaveManager.Instance.DLCUserSettings.Bindings = input.Bindings;
            DLCSaveManager.Instance.SaveSettings();
            input.ResetBindings();
            DLCSaveManager.Instance.LoadSettings();
            // The bindings come back from the saved settings, including the unbound jump, not from
            // the defaults.
            Assert.Equal(jumpKey, input.GetBinding(InputAction.Action).Key);
            Assert.Equal(Keys.None, input.GetBinding(InputAction.Jump).Key);

            input.ResetBindings();
            Assert.Equal(jumpKey, input.GetBinding(InputAction.Jump).Key);
            Assert.NotEqual(jumpKey, input.GetBinding(InputAction.Action).Key);
        }

        [Fact]
        public void AwardmentIsAwardedOnceSavedAndSetOnSteam()
        {
            Load("dlcquest");
            Awardment gun = AwardmentManager.Instance.Awardments["packingheat"];
            Assert.NotEqual(AwardmentState.Awarded, gun.State);

            AwardmentManager.Instance.Award("packingheat");
            Assert.Equal(AwardmentState.Awarded, gun.State);
            // The award is passed on to Steam under its achievement name.
            Assert.True(Steam.SteamClient.IsAchieved("ACH_DLCQ_PACKINGHEAT"));

            // A second award changes nothing, so the cleared achievement stays cleared.
            SteamUtil.ClearAchievement("ACH_DLCQ_PACKINGHEAT");
            // The achievement is cleared on Steam and the award is given again. It stays cleared,
            // so an awardment already Awarded is not sent to Steam a second time.
            AwardmentManager.Instance.Award("packingheat");
            Assert.False(Steam.SteamClient.IsAchieved("ACH_DLCQ_PACKINGHEAT"));

            DLCSaveManager.Instance.SaveGameData();
            Load("dlcquest");
            Assert.Equal(AwardmentState.Awarded, AwardmentManager.Instance.Awardments["packingheat"].State);
            // The awarded state is stored in the save data as well as being restored on load.
            Assert.Contains(DLCSaveManager.Instance.SaveData.Awardments, a => a.Name == "packingheat" && a.State == AwardmentState.Awarded);
        }

        [Fact]
        public void ShearMadnessComesWhenTheLastSheepIsKilledNotWhenTheMapReloadsAKill()
        {
            // The horse's kill is saved, then loaded back in, and loading it must not grant the
            // achievement.
            Load("dlcquest").NPCManager.GetNPCByName("horse").Die(true);
            DLCSaveManager.Instance.SaveGameData();
            Scene scene = Load("dlcquest");
            Assert.False(Steam.SteamClient.IsAchieved("ACH_DLCQ_MURDERER"));

            // The loop walks a copy of the list, so it still works if a death takes a sheep off
            // the list.
            foreach (var sheep in scene.SheepList.ToArray())
                sheep.Die(true);
            Assert.True(Steam.SteamClient.IsAchieved("ACH_DLCQ_MURDERER"));
        }
    }
}
