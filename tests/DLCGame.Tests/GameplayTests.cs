/*
 * Plays dlcquest's rules directly on a fresh scene from the shared fixture: movement locked behind
 * a pack, buying a pack with coins, the trial's refusals, conversation actions and checkpoint
 * respawns. xUnit makes a new instance for each test, so the constructor sets and loads the
 * campaign before every test, and each test starts its own new game. Updates are run by calling
 * the player, interpolators and timers directly with fixed time steps, not through frames.
 */
using System;
using System.Linq;
using DLCDataTypes;
using DLCLib;
using DLCLib.Campaigns;
using DLCLib.Conversation;
using DLCLib.DLC;
using DLCLib.Save;
using DLCLib.Screens;
using DLCLib.World;
using DLCLib.World.Props;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace DLCGame.Tests
{
    [Collection("Program")]
    public class GameplayTests
    {
        private readonly ProgramFixture fixture;

        public GameplayTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
            // The campaign is a singleton shared with the other classes of the collection, so it
            // is set again here rather than assumed.
            CampaignManager.Instance.SetCampaign("dlcquest");
            CampaignManager.Instance.LoadCampaign();
        }

        /// <summary>
        /// One update of a player holding jump and left; returns whether he jumped and went left.
        /// </summary>
        private static (bool jumped, bool wentLeft) HoldJumpAndLeft(Player player)
        {
            player.Teleport(player.Position);
            player.PlayerInput = new PlayerInput { Jump = true, MovementVector = new Vector2(-1f, 0f) };
            // One frame at 60 frames per second; only the pre-physics step runs, so no physics
            // moves the player between the input and the checks.
            player.PrePhysicsUpdate(1f / 60f);
            // A negative Y velocity counts as a jump, and a negative X acceleration as a push to
            // the left.
            return (player.GetPhysicsObject().Velocity.Y < 0f, player.GetPhysicsObject().Acceleration.X < 0f);
        }

        [Fact]
        public void PlayerNeedsTheMovementPackToJumpOrGoLeft()
        {
            Scene scene = fixture.NewGame();

            Assert.Equal((false, false), HoldJumpAndLeft(scene.Player));

            DLCManager.Instance.SetPackState("movement", DLCPackStateEnum.Purchased);
            Assert.Equal((true, true), HoldJumpAndLeft(scene.Player));
        }

        [Fact]
        public void PackIsBoughtWithCoinsAndRunsItsPurchaseEvent()
        {
            Inventory inventory = fixture.NewGame().Player.Inventory;
            DLCPack pack = DLCManager.Instance.Packs["movement"];
            // Set beforehand, so a later false can only come from the purchase event.
            TriggerUtil.JumpCueCleared = true;

            // One coin short: the purchase is refused, and neither the pack state nor the coins
            // change.
            inventory.Coins = pack.Data.Cost - 1;
            Assert.False(DLCManager.Instance.PurchasePack("movement"));
            Assert.Equal(DLCPackStateEnum.Visible, pack.State);
            Assert.Equal(pack.Data.Cost - 1, inventory.Coins);
            Assert.True(TriggerUtil.JumpCueCleared);

            // Two coins over: the pack's cost is taken, leaving exactly 2.
            inventory.Coins = pack.Data.Cost + 2;
            Assert.True(DLCManager.Instance.PurchasePack("movement"));
            Assert.Equal(DLCPackStateEnum.Purchased, pack.State);
            Assert.Equal(2, inventory.Coins);
            // PurchaseMovement shows the jump cue again.
            Assert.False(TriggerUtil.JumpCueCleared);

            // A pack that is already bought cannot be bought again, and no coins are taken.
            Assert.False(DLCManager.Instance.PurchasePack("movement"));
            Assert.Equal(2, inventory.Coins);
        }

        [Fact]
        public void TrialRefusesPsychologicalAndPlantsPacks()
        {
            Inventory inventory = fixture.NewGame().Player.Inventory;
            Assert.True(Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode);

            foreach (string name in new[] { "psychological", "plants" })
            {
                // Unlocks the pack and gives ample coins, so only the trial is left to refuse it.
                DLCManager.Instance.UnlockPack(name, false);
                inventory.Coins = 1000;

                Assert.False(DLCManager.Instance.PurchasePack(name));
                Assert.False(DLCManager.Instance.IsPurchased(name, false));
                Assert.Equal(1000, inventory.Coins);
                // The offer to buy the full game is shown instead.
                Assert.IsType<MessageBoxScreen>(DLCScreenManager.Instance.GetScreens().Last());
            }
        }

        [Fact]
        public void ConversationActionsDoWhatTheyName()
        {
            Scene scene = fixture.NewGame();

            ConversationManager.GetAction(ConversationActionEnum.GrantGun)();
            Assert.True(scene.Player.Inventory.HasGun);

            ConversationManager.GetAction(ConversationActionEnum.OpenStore)();
            Assert.True(DLCScreenManager.Instance.IsStoreScreenOnTop());

            Assert.Null(ConversationManager.GetAction(ConversationActionEnum.None));
        }

        /// <summary>
        /// Kills the player away from everything and runs the death sequence to its end.
        /// </summary>
        private static Vector2 DieAndRespawn(Scene scene)
        {
            scene.Player.Teleport(new Vector2(-100f, -100f));
            scene.Player.Die(null);
            // Steps the scene's interpolators and timers by hand; the asserts below then require
            // the death sequence to have ended with the player alive at full health.
            scene.Interpolators.Update(0.3f);
            scene.Timers.Update(1.1f);
            Assert.True(scene.Player.IsAlive);
            Assert.Equal(scene.Player.MaxHealth, scene.Player.Health);
            return scene.Player.Position;
        }

        [Fact]
        public void PlayerRespawnsAtTheCheckpointOnlyWithTheCheckpointPack()
        {
            Scene scene = fixture.NewGame();
            Vector2 spawn = scene.LocatorManager.GetPosition("spawn");
            // A checkpoint five units right of spawn, so a respawn there can be told apart from a
            // respawn at spawn.
            CheckpointProp prop = new CheckpointProp(spawn + new Vector2(5f, 0f));
            prop.LoadContent();
            prop.Checkpoint = scene.CheckpointManager.CreateCheckpoint(prop);

            // Without the checkpoint pack this checkpoint is not used, and the player comes back
            // at spawn.
            scene.CheckpointManager.SetCheckpoint(prop);
            Assert.Equal(spawn, DieAndRespawn(scene));

            DLCManager.Instance.SetPackState("checkpoint", DLCPackStateEnum.Purchased);
            // Set again after buying, since the earlier call, made without the pack, did not take.
            scene.CheckpointManager.SetCheckpoint(prop);
            Assert.Equal(prop.GetPhysicsObject().Position, DieAndRespawn(scene));
        }
    }
}
