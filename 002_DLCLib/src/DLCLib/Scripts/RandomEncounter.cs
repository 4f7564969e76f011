/*
 * Static script for the "random" NPC encounter. A trigger volume calls TriggerRandomEncounter,
 * which respawns the NPC if dead, picks its conversation and plays the "random" NIS with
 * StartRandomEncounterConversation as the callback. The volume is kept in a static field so that
 * callback can re-enable it. HideRandomNPC runs as a conversation action and teleports the NPC
 * away in a puff of smoke.
 */
using Core;
using DLCLib.Audio;
using DLCLib.Character;
using DLCLib.DLC;
using DLCLib.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace DLCLib.Scripts
{
    public class RandomEncounter
    {
        #region Protected 

        /// <summary>
        /// Shared between the trigger and the later NIS callback; only the most recent volume is
        /// kept.
        /// </summary>
        protected static TriggerVolume Volume;

        #endregion
        
        public static void TriggerRandomEncounter(TriggerVolume volume)
        {
            Volume = volume;
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;

            NPC random = scene.NPCManager.GetNPCByName("random");
            // With the psychological pack, the defeat encounter plays once, because
            // HasDefeatedRandom is set right after the NIS starts. Without the pack, the
            // "hadEncounter" version plays on every trigger.
            if (Singleton<DLCManager>.Instance.IsPurchased("psychological", false))
            {
                if (!scene.Player.Inventory.HasDefeatedRandom)
                {
                    if (!random.IsAlive)
                    {
                        random.Respawn(random.GetSpawnPosition());
                    }
                    random.SetCurrentConversation("defeatRandom");
                    scene.NISManager.Play("random", StartRandomEncounterConversation);
                    scene.Player.Inventory.HasDefeatedRandom = true;
                }
            }
            else
            {
                if (!random.IsAlive)
                {
                    random.Respawn(random.GetSpawnPosition());
                }
                random.SetCurrentConversation("hadEncounter");
                scene.NISManager.Play("random", StartRandomEncounterConversation);
            }
        }

        public static void StartRandomEncounterConversation()
        {
            // The stored volume is re-enabled here, once the NIS hands over to the conversation.
            Volume.Enabled = true;
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
            NPC random = scene.NPCManager.GetNPCByName("random");
            scene.ConversationManager.StartConversation(random);
            // StartConversation has already read the current conversation, so switching to
            // "default" affects only later talks, not this one.
            if (scene.Player.Inventory.HasDefeatedRandom)
            {
                random.SetCurrentConversation("default");
            }
        }

        public static void HideRandomNPC()
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
            NPC random = scene.NPCManager.GetNPCByName("random");
            // The position is read before teleporting so the smoke appears where the NPC stood.
            Vector2 currentLocation = random.GetPhysicsObject().Position;

            Vector2 hidingSpotLocation;
            scene.LocatorManager.GetPosition("random_teleport_hiding", out hidingSpotLocation);
            random.Teleport(hidingSpotLocation);

            scene.EffectsManager.AddTeleportSmoke(currentLocation, Vector2.Zero, Units.MetersPerPixel);

            MusicPlayer.Instance.StopNISMusic(AudioStopOptions.AsAuthored);
        }
    }
}
