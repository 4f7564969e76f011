/*
 * Loads each campaign, builds a new game through the shared fixture and checks the built content
 * against itself. For dlcquest it compares the coins ahead of each gate with the packs sold by
 * then. For both campaigns it checks locators, pack purchase events, conversation speakers and
 * cutscene steps against what the map and the NPCs hold. The campaign must be set and loaded
 * before NewGame, since the scene and the pack list come from the loaded campaign. Conversation
 * and cutscene files are found through the campaign's content manifest rather than by listing
 * folders.
 */
using System.Collections.Generic;
using System.Linq;
using DLCDataTypes;
using DLCLib;
using DLCLib.Campaigns;
using DLCLib.Character;
using DLCLib.DLC;
using Xunit;

namespace DLCGame.Tests
{
    /// <summary>
    /// Each campaign's built content as the game loads it: metadata, the map a new game builds, the
    /// packs, and the cutscenes and conversations with everything they name. Needs a window
    /// (xvfb-run) and the content beside the tests.
    /// </summary>
    [Collection("Program")]
    public class ContentTests
    {
        /// <summary>
        /// Locator names by campaign key; each must resolve in the scene of a new game, and a
        /// failure names the missing locator.
        /// </summary>
        private static readonly Dictionary<string, string[]> LocatorsTheCodeReads = new Dictionary<string, string[]>
        {
            { "dlcquest", new[] { "spawn", "grindstone", "goldfish", "map_teleport_player_dest", "nightmap_teleport_player_dest", "random_teleport_hiding", "loc_afterending_player" } },
            { "lfod", new[] { "spawn", "loc_npc_holding", "loc_dlc_colored_text", "loc_fetch_supplies", "loc_dlc_dlcman", "loc_bf_camera", "loc_bf_shopkeep_attack", "loc_bf_shopkeep_gloat", "loc_bf_target_0", "loc_bf_target_9" } },
        };

        /// <summary>
        /// dlcquest's gates in map pixels, each with the packs that go on sale on the way to it: the
        /// cave's pillar, the forest wall, the night forest's wall and the ending. The trial refuses
        /// Psychological, so it is left out.
        /// </summary>
        private static readonly (float X, string[] Packs)[] DLCQuestGates =
        {
            (1472, new[] { "pause", "movement", "animation", "audio", "checkpoint", "grindstone", "gun", "horsearmor", "tophat", "doublejump" }),
            (2752, new[] { "pet", "zombie", "map" }),
            (3520, new[] { "sexy", "nightmap" }),
            (4784, new[] { "realending" }),
        };

        /// <summary>
        /// Shared across the "Program" collection, so every test here sees the same running program
        /// and its singletons.
        /// </summary>
        private readonly ProgramFixture fixture;

        public ContentTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void DLCQuestCoinsBeforeEachGateBuyEveryPackOnSaleByThen()
        {
            CampaignManager.Instance.SetCampaign("dlcquest");
            CampaignManager.Instance.LoadCampaign();
            Scene scene = fixture.NewGame();

            // The cost adds up from gate to gate: the second gate needs coins for the 13 packs of
            // the first two gates, not just its own three.
            int cost = 0;
            foreach (var gate in DLCQuestGates)
            {
                cost += gate.Packs.Sum(pack => DLCManager.Instance.Packs[pack].Data.Cost);
                // Coin positions are in meters; dividing by MetersPerPixel turns them back into
                // the map pixels that the gate X values use.
                int coins = scene.Coins.Count(coin => coin.GetPhysicsObject().Position.X / Units.MetersPerPixel < gate.X);
                Assert.True(coins >= cost, coins + " coins before x=" + gate.X + " for " + cost + " in packs");
            }
        }

        [Theory]
        [InlineData("dlcquest")]
        [InlineData("lfod")]
        public void CampaignContentLoadsAndNamesOnlyWhatItsMapHolds(string campaign)
        {
            // The keys are compared in order, so a third campaign or a change of order fails this
            // line in both cases.
            Assert.Equal(new[] { "dlcquest", "lfod" }, CampaignManager.Instance.AvailableCampaigns.Keys);
            Assert.False(string.IsNullOrEmpty(CampaignManager.Instance.AvailableCampaigns[campaign].Name));
            CampaignManager.Instance.SetCampaign(campaign);
            CampaignManager.Instance.LoadCampaign();
            Scene scene = fixture.NewGame();

            Assert.True(scene.Map.TotalCoins > 0);
            foreach (string locator in LocatorsTheCodeReads[campaign])
            {
                Assert.True(scene.LocatorManager.GetPosition(locator, out _), locator);
            }
            Assert.NotEmpty(DLCManager.Instance.Packs);
            foreach (DLCPack pack in DLCManager.Instance.Packs.Values)
            {
                // Each pack's PurchaseEvent names a method of DLCPurchaseEventUtil; a misspelt
                // name makes GetMethod return null.
                Assert.NotNull(typeof(DLCPurchaseEventUtil).GetMethod(pack.Data.PurchaseEvent));
            }

            List<string> manifest = ContentUtils.LoadContentManifest(DLCContentManager.Instance.CampaignContentManager, "manifest");
            // Entries look like data/conversations/<npc>/<conversation>, so after splitting on '/'
            // index 2 is the NPC name and index 3 the conversation name.
            foreach (string[] path in manifest.Where(entry => entry.StartsWith("data/conversations/")).Select(entry => entry.Split('/')))
            {
                ConversationData conversation = scene.NPCManager.GetNPCByName(path[2]).GetConversation(path[3]);
                Assert.All(conversation.DialogList, line => Assert.NotNull(scene.NPCManager.GetNPCByName(line.Speaker)));
            }
            foreach (string entry in manifest.Where(entry => entry.StartsWith("data/nis/")))
            {
                foreach (NISStepData step in DLCContentManager.Instance.Load<NISScriptData>(entry).Steps)
                {
                    // A step without a target leaves target null; a Dialog step calls into target,
                    // so it throws if it has none.
                    NPC target = step.Target == null ? null : scene.NPCManager.GetNPCByName(step.Target);
                    if (step.Type == NISStepType.Dialog)
                    {
                        // A dialog that a cutscene starts must complete with SignalNISContinue.
                        Assert.Equal(ConversationActionEnum.SignalNISContinue, target.GetConversation(step.Value).OnComplete);
                    }
                    else if (step.Type == NISStepType.Camera || step.Type == NISStepType.Teleport || step.Type == NISStepType.Move)
                    {
                        // For camera, teleport and move steps, Value is a locator name, and any
                        // named target must be a known NPC.
                        Assert.True(scene.LocatorManager.GetPosition(step.Value, out _), entry + ": " + step.Value);
                        Assert.True(step.Target == null || target != null, entry + ": " + step.Target);
                    }
                }
            }
        }
    }
}
