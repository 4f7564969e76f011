using System.Linq;
using System.Reflection;
using Awardments;
using AwardmentDataTypes;
using DLCLib;
using DLCLib.Character;
using DLCLib.DLC;
using DLCLib.Screens;
using DLCLib.Scripts.LFOD;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DLCGame.Tests
{
    /// <summary>
    /// The story played through the program: cutscenes, the troll and the shopkeep boss, the fake
    /// endings, the endings with their credits and the stats screen.
    /// </summary>
    [Collection("Program")]
    public class StoryTests
    {
        private readonly ProgramFixture game;

        public StoryTests(ProgramFixture game)
        {
            this.game = game;
            game.Restart();
        }

        /// <summary>
        /// Just past dlcquest's vine; further on, X would talk to the villain.
        /// </summary>
        private const float Vine = 4300;

        private static Scene Scene { get { return SceneManager.Instance.CurrentScene; } }

        private static float PlayerX { get { return Scene.Player.Position.X / Units.MetersPerPixel; } }

        private static float NpcX(string name)
        {
            return Scene.NPCManager.GetNPCByName(name).GetPhysicsObject().Position.X / Units.MetersPerPixel;
        }

        /// <summary>
        /// Steps right until the player stands a sword's reach left of the NPC, facing it.
        /// </summary>
        private void StepUpTo(string npc)
        {
            for (int i = 0; i < 60 && PlayerX > NpcX(npc) - 80; i++)
                game.Hold(Keys.Left, 4);
            for (int i = 0; i < 200 && PlayerX < NpcX(npc) - 70; i++)
            {
                game.Hold(Keys.Right, 1);
                game.RunFrames(6);
            }
        }

        /// <summary>
        /// Walks left against a forest wall's step and double jumps onto it and on over the wall,
        /// as often as a player might need to.
        /// </summary>
        private void ClimbBackOver(float wallX)
        {
            for (int i = 0; i < 8 && PlayerX > wallX; i++)
            {
                game.Hold(Keys.Left, 30);
                game.Jump(Keys.Left, true);
            }
            Assert.True(PlayerX < wallX);
        }

        /// <summary>
        /// Selects the pack in the open store with the arrow keys and buys it.
        /// </summary>
        private void Buy(string pack)
        {
            StoreScreen store = (StoreScreen)game.Top;
            int index = DLCManager.Instance.Packs.Values.Where(p => p.State == DLCPackStateEnum.Visible && !p.Data.IsBossDLC).ToList().FindIndex(p => p.Data.Name == pack);
            for (int i = 0; i < 20 && store.CurrentSelectionIndex != index; i++)
                game.Tap(store.CurrentSelectionIndex < index ? Keys.Down : Keys.Up);
            game.Tap(Keys.X);
            Assert.True(DLCManager.Instance.IsPurchased(pack, false));
        }

        private static bool Awarded(string name)
        {
            return AwardmentManager.Instance.Awardments[name].State == AwardmentState.Awarded;
        }

        private void AssertStatsShowRank()
        {
            game.RunUntil(() => game.Top is StatsScreen, null, 4000);
            game.RunFrames(10);
            Assert.Contains(ProgramFixture.Texts((StatsScreen)game.Top), text => text.Contains("Rank: "));
            // A game started new and finished in this session goes to the leaderboards.
            Assert.Contains("Score uploaded", ProgramFixture.Texts((StatsScreen)game.Top));
            Assert.Contains(DLCScreenManager.Instance.GetScreens(), screen => screen is MainMenuScreen);
        }

        [Fact]
        public void DLCQuestTrollFallsAndTheEndingIsFakeUntilTheRealOneIsBought()
        {
            game.PlayNewGame("dlcquest");

            // The sword comes from the blacksmith's grindstone; the packs that got the player past
            // the shop's block and the cave's pillar, from the store. He passed horse armor in town.
            Scene.Player.Inventory.HasSword = true;
            DLCManager.Instance.SetPackState("movement", DLCPackStateEnum.Purchased);
            DLCManager.Instance.SetPackState("doublejump", DLCPackStateEnum.Purchased);
            DLCManager.Instance.UnlockPack("horsearmor", false);
            game.TeleportTo(3960);
            NPC troll = Scene.NPCManager.GetNPCByName("troll");
            for (int i = 0; i < 30 && troll.IsAlive; i++)
            {
                StepUpTo("troll");
                game.Tap(Keys.X);
                game.RunFrames(20);
            }
            Assert.False(troll.IsAlive);

            // On past the troll, through the vine, to the end beyond the villain.
            for (int i = 0; i < 100 && !(game.Top is DialogPopup); i++)
            {
                game.Hold(Keys.Right, 8);
                if (PlayerX < Vine)
                    game.Tap(Keys.X);
            }
            game.RunUntil(() => game.Top is CreditsScreen, Keys.Space);
            game.RunUntil(() => game.Top is MainMenuScreen, null, 3000);
            Assert.Contains("Continue Game", ProgramFixture.Texts((MainMenuScreen)game.Top));
            Assert.True(Awarded("fakeending"));
            Assert.Equal(DLCPackStateEnum.Visible, DLCManager.Instance.Packs["realending"].State);

            // Back west to the store over the walls the map packs teleport past: the night forest's
            // and, once the random encounter has sent him to its west end, the forest's.
            game.Tap(Keys.Space);
            game.RunUntil(() => game.Top is DLCGameplayScreen);
            game.Hold(Keys.Left, 200);
            ClimbBackOver(3520);
            for (int i = 0; i < 60 && !Scene.NISManager.HasControl; i++)
                game.Hold(Keys.Left, 4);
            game.RunUntil(() => !Scene.NISManager.HasControl && !Scene.ConversationManager.IsActive && game.Top is DLCGameplayScreen, Keys.Space);
            ClimbBackOver(2752);

            // The cave is the way the player came. Bought at the store: the real ending, and armor
            // for the horse.
            game.TeleportTo(410);
            game.Tap(Keys.X);
            game.RunUntil(() => game.Top is StoreScreen, Keys.Space);
            Buy("realending");
            Buy("horsearmor");
            game.Tap(Keys.Escape);
            game.RunUntil(() => game.Top is DLCGameplayScreen);
            // East again, past the walls the map packs cross.
            game.TeleportTo(4600);
            for (int i = 0; i < 40 && !(game.Top is DialogPopup); i++)
                game.Hold(Keys.Right, 8);
            game.RunUntil(() => game.Top is CreditsScreen, Keys.Space);
            AssertStatsShowRank();
            Assert.True(Awarded("goodending"));
        }

        [Fact]
        public void LfodShepherdFallsToPlantsAndTheFakeEndingLosesTheConnection()
        {
            game.PlayNewGame("lfod");

            game.TeleportTo(1900);
            for (int i = 0; i < 30 && !(game.Top is DialogPopup); i++)
                game.Hold(Keys.Right, 4);
            game.RunUntil(() => game.Top is DLCGameplayScreen, Keys.Space);
            Assert.Contains(ShepherdEncounter.SHEPHERD_ENCOUNTER_TRIGGERED_STR, Scene.EventList);

            // The trial refuses the plants pack: only the full game goes on from here.
            Guide.IsTrialMode = false;
            try
            {
                game.RunFrames(2);
                DLCManager.Instance.UnlockPack("plants");
                Scene.Player.Inventory.Coins = DLCManager.Instance.Packs["plants"].Data.Cost;
                Assert.True(DLCManager.Instance.PurchasePack("plants"));
                game.RunFrames(250);
                game.TeleportTo(2130);
                for (int i = 0; i < 30 && !(game.Top is DialogPopup); i++)
                    game.Hold(Keys.Right, 4);
                game.RunUntil(() => game.Top is MessageBoxScreen, Keys.Space);
                Assert.Contains(FakeEnding.FAKE_ENDING_COMPLETE_STR, Scene.EventList);
                Assert.True(Awarded("favorite"));
                Assert.InRange(PlayerX, 96, 160);

                game.RunUntil(() => DLCManager.Instance.IsUnlocked("finishedworld"), Keys.Space, 4000);
                game.RunUntil(() => game.Top is DLCGameplayScreen);
            }
            finally
            {
                Guide.IsTrialMode = true;
                game.RunFrames(2);
            }
        }

        [Fact]
        public void LfodShopkeepBossFightEndsTheGame()
        {
            game.PlayNewGame("lfod");

            // At the arena's door, past the construction site that only the full game opens.
            Scene.Player.Inventory.Coins = BossFight.NUM_COINS_REQUIRED;
            game.TeleportTo(4420);
            game.Hold(Keys.Right, 20);
            game.RunFrames(10);
            game.RunUntil(() => !Scene.IsLoading);
            game.Hold(Keys.Right, 10);
            game.Tap(Keys.X);
            game.RunUntil(() => Scene.IsBossMode && game.Top is DLCGameplayScreen, Keys.Space);

            foreach (int bossCoins in new[] { 15, 20, 30 })
            {
                // Stands for the coins the boss throws, caught in play.
                Scene.Player.Inventory.BossCoins = bossCoins;
                game.RunUntil(() => game.Top is StoreScreen, Keys.Space);
                game.Tap(Keys.Space);
                game.Tap(Keys.Escape);
                game.RunUntil(() => game.Top is DLCGameplayScreen);
                // The new sword is shown off before the player moves again.
                game.RunFrames(250);
                StepUpTo("shopkeepboss");
                for (int i = 0; i < 10 && game.Top is DLCGameplayScreen; i++)
                {
                    game.Tap(Keys.X);
                    game.RunFrames(20);
                }
                if (bossCoins < 30)
                    game.RunUntil(() => game.Top is DLCGameplayScreen, Keys.Space);
            }

            game.RunUntil(() => game.Top is EndGameScreen);
            game.RunUntil(() => game.Top is CreditsScreen, null, 3000);
            // Once the credits leave, the ending fades to black before the menu and stats come.
            var ending = DLCScreenManager.Instance.GetScreens().OfType<EndGameScreen>().Single();
            FieldInfo fade = typeof(EndGameScreen).GetField("fadeToBlackAmount", BindingFlags.NonPublic | BindingFlags.Instance);
            game.RunUntil(() => (float)fade.GetValue(ending) > 0.9f, null, 4000);
            AssertStatsShowRank();
            Assert.True(Awarded("finishedgame"));
        }
    }
}
