using System.Linq;
using System.Reflection;
using DLCLib;
using DLCLib.Campaigns;
using DLCLib.Conversation;
using DLCLib.DLC;
using DLCLib.HUD;
using DLCLib.Screens;
using DLCLib.Scripts.LFOD;
using GameStateManagement;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DLCGame.Tests
{
    /// <summary>
    /// Both campaigns played with the keyboard: running, jumping, coins, dying; the store through
    /// the shopkeep and the store computer; conversations and what they do.
    /// </summary>
    [Collection("Program")]
    public class PlayTests
    {
        private readonly ProgramFixture game;

        public PlayTests(ProgramFixture game)
        {
            this.game = game;
            game.Restart();
        }

        private static Scene Scene { get { return SceneManager.Instance.CurrentScene; } }

        private static Player Player { get { return Scene.Player; } }

        private static float PlayerX { get { return Player.Position.X / Units.MetersPerPixel; } }

        /// <summary>
        /// Walks right a step at a time until the player stands at the map pixel or is stopped.
        /// </summary>
        private void WalkRightTo(float x)
        {
            for (int i = 0; i < 200 && PlayerX < x && game.Top is DLCGameplayScreen; i++)
            {
                game.Hold(Keys.Right, 2);
                game.RunFrames(2);
            }
        }

        /// <summary>
        /// X beside someone, then Space until the talk (and any cutscene) is over.
        /// </summary>
        private void TalkThrough()
        {
            game.Tap(Keys.X);
            Assert.True(Scene.ConversationManager.IsActive);
            game.RunUntil(() => !Scene.ConversationManager.IsActive && !Scene.NISManager.HasControl && !(game.Top is DialogPopup), Keys.Space);
        }

        private static string HUDCoins()
        {
            return ProgramFixture.Text((HUDText)typeof(CoinDisplay).GetField("coinCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene.HUDManager.CoinDisplay));
        }

        [Fact]
        public void LfodPlayerRunsForCoinsJumpsAndDiesOnTheSpikesBackToTheStart()
        {
            game.PlayNewGame("lfod");
            float startX = PlayerX;
            int coins = Player.Inventory.Coins;

            // Along the village row of coins and past the first flag, which offers its pack.
            WalkRightTo(260);
            Assert.True(Player.Inventory.Coins > coins);
            Assert.Equal(Player.Inventory.Coins.ToString(), HUDCoins());
            Assert.True(DLCManager.Instance.IsUnlocked("checkpoint"));
            float groundY = Player.Position.Y;
            game.Hold(Keys.Space, 10);
            Assert.True(Player.Position.Y < groundY - 1f);

            // Out in the field, just past Roy's trigger, and on into his spikes.
            game.TeleportTo(2760);
            Assert.Equal("Field", Scene.CurrentZone.Name);
            Assert.True(DLCManager.Instance.IsUnlocked("loading"));
            for (int i = 0; i < 60 && Player.IsAlive; i++)
                game.Hold(Keys.Right, 2);
            Assert.False(Player.IsAlive);
            game.RunUntil(() => Player.IsAlive && !Scene.IsLoading);
            Assert.Equal(startX, PlayerX, 0);
            Assert.Equal(Player.MaxHealth, Player.Health);
            Assert.Equal("Village", Scene.CurrentZone.Name);
        }

        [Fact]
        public void DLCQuestShopkeepSellsTheMovementPackAndThePlayerJumpsTheBlock()
        {
            game.PlayNewGame("dlcquest");

            // Without the pack the block stops him and Space does nothing.
            WalkRightTo(440);
            game.Hold(Keys.Space, 10);
            Assert.InRange(PlayerX, 420, 448);

            TalkThrough();
            Assert.IsType<StoreScreen>(game.Top);
            int coins = Player.Inventory.Coins;
            game.Tap(Keys.Down);
            game.Tap(Keys.Down);
            Assert.Contains("Movement Pack", ProgramFixture.Texts((StoreScreen)game.Top));
            game.Tap(Keys.X);
            Assert.True(DLCManager.Instance.IsPurchased("movement", false));
            Assert.Equal(coins - DLCManager.Instance.Packs["movement"].Data.Cost, Player.Inventory.Coins);
            game.Tap(Keys.Escape);
            game.RunUntil(() => game.Top is DLCGameplayScreen);

            game.Hold(Keys.Right, 2);
            game.Hold(Keys.Space, 10);
            WalkRightTo(560);
            Assert.True(PlayerX >= 560);
        }

        [Fact]
        public void LfodStoreComputerIsBackAfterTheFakeEndingAndTheTrialRefusesPlants()
        {
            // A game saved after the fake ending, with the plants pack found, continued.
            game.PlayNewGame("lfod");
            Scene.EventList.Add(FakeEnding.FAKE_ENDING_COMPLETE_STR);
            DLCManager.Instance.UnlockPack("plants", false);
            game.Tap(Keys.Escape);
            game.Tap(Keys.Up);
            game.Tap(Keys.Enter);
            game.RunUntil(() => game.Top is CampaignSelectScreen);
            game.Tap(Keys.Down);
            game.Tap(Keys.Enter);
            game.RunUntil(() => game.Top is MainMenuScreen && CampaignManager.Instance.Campaign.RootFolder == "lfod");
            game.Tap(Keys.Enter);
            game.RunUntil(() => game.Top is DLCGameplayScreen);

            WalkRightTo(432);
            game.Tap(Keys.X);
            StoreScreen store = Assert.IsType<StoreScreen>(game.Top);
            int coins = Player.Inventory.Coins;
            game.Tap(Keys.Down);
            Assert.Contains("Plants Pack", ProgramFixture.Texts(store));
            game.Tap(Keys.X);
            Assert.Contains(ProgramFixture.Texts((MessageBoxScreen)game.Top), text => text.Contains("full version"));
            game.Tap(Keys.Space);
            game.RunUntil(() => game.Top == store);
            Assert.Equal(DLCPackStateEnum.Visible, DLCManager.Instance.Packs["plants"].State);
            Assert.Equal(coins, Player.Inventory.Coins);
        }

        [Fact]
        public void DLCQuestRandomEncounterTalksOnceUnlocksThePsychologicalPackAndCanBeJumped()
        {
            game.PlayNewGame("dlcquest");
            DLCManager.Instance.SetPackState("movement", DLCPackStateEnum.Purchased);
            game.TeleportTo(2990);

            WalkRightTo(3080);
            game.RunUntil(() => Scene.ConversationManager.IsActive);
            for (int i = 0; i < 40 && Scene.ConversationManager.IsActive; i++)
            {
                Assert.Single(DLCScreenManager.Instance.GetScreens().OfType<DialogPopup>());
                game.Tap(Keys.Space);
                game.RunFrames(30);
            }
            game.RunFrames(60);
            Assert.IsType<DLCGameplayScreen>(game.Top);
            Assert.Equal(DLCPackStateEnum.Visible, DLCManager.Instance.Packs["psychological"].State);

            // It sent the player back west; the trial can't buy the pack, but a jump clears it.
            Assert.True(PlayerX < 3000);
            game.Jump(Keys.Right);
            Assert.True(PlayerX > 3120);
            Assert.False(Scene.NISManager.HasControl);
        }

        [Fact]
        public void DLCQuestCaveShowsItsSilhouettesOnTheLightBackdropByDayAndNight()
        {
            game.PlayNewGame("dlcquest");
            game.TeleportTo(1800);
            // Once the cave's shadow has faded in.
            game.RunFrames(200);
            foreach (bool day in new[] { true, false })
            {
                Scene.SetDaytime(day);
                game.RunFrames(2);
                Color[] frame = new Color[game.Game.GraphicsDevice.PresentationParameters.BackBufferWidth * game.Game.GraphicsDevice.PresentationParameters.BackBufferHeight];
                game.Game.GraphicsDevice.GetBackBufferData(frame);
                Assert.InRange(frame.Count(c => c.R + c.G + c.B > 450) * 100 / frame.Length, 30, 90);
                Assert.InRange(frame.Count(c => c.R + c.G + c.B < 60) * 100 / frame.Length, 10, 70);
            }
        }

        [Fact]
        public void LfodFetchQuestGoesFromTheChecklistToTheBindle()
        {
            game.PlayNewGame("lfod");
            game.TeleportTo(944);
            TalkThrough();
            TalkThrough();
            Assert.True(Scene.HUDManager.ObjectiveDisplay.Enabled);

            // The supplies lie in the ice cave, past the snow for season pass holders.
            game.TeleportTo(3460);
            WalkRightTo(3530);
            Assert.Contains(DLCLib.Character.FetchNPC.FETCH_COLLECTED_STR, Scene.EventList);

            game.TeleportTo(944);
            // The box is shown off before the player moves again.
            game.RunUntil(() => Scene.HUDManager.ShowHUD);
            TalkThrough();
            Assert.True(Player.Inventory.HasBindle);
            Assert.Contains(ConversationManager.FETCH_QUEST_COMPLETE_STR, Scene.EventList);
        }

        [Fact]
        public void LfodVillagersHighlightedShepherdIsDrawnOverItsWord()
        {
            game.PlayNewGame("lfod");
            DLCManager.Instance.SetPackState("coloredtext", DLCPackStateEnum.Purchased);
            game.TeleportTo(688);
            // The pack is shown off before the player moves again.
            game.RunUntil(() => Scene.HUDManager.ShowHUD);
            game.Tap(Keys.X);
            DialogDisplay dialog = Scene.HUDManager.DialogDisplay;
            HUDText line = (HUDText)typeof(DialogDisplay).GetField("dialogText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            game.RunUntil(() => ProgramFixture.Text(line).Contains("#shepherd#") && dialog.IsCurrentDialogComplete(), Keys.Space);
            // The overlay has a space for each letter not highlighted, so both must measure alike.
            string overlay = typeof(HUDText).GetField("coloredStringBuilder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(line).ToString();
            Assert.Equal(line.Font.MeasureString(ProgramFixture.Text(line).Replace("#", "")), line.Font.MeasureString(overlay));
        }
    }
}
