/*
 * Maps conversation action enum values to static handlers and starts conversations by handing data
 * to a reused dialog popup. DialogPopup calls GetAction on the last card of a conversation, and
 * runs the returned delegates on accept, decline or completion. Each handler reaches the current
 * scene through the SceneManager singleton to grant items, unlock packs, open the store or record
 * scene events. StartConversation sets isActive and pushes the popup onto the screen manager. The
 * popup later calls the internal EndConversation to clear isActive. Event-name strings stored in
 * the scene's event list keep some effects from running more than once.
 */
using System;
using Core;
using Core.Text;
using DLCDataTypes;
using DLCLib.Audio;
using DLCLib.Character;
using DLCLib.DLC;
using DLCLib.HUD;
using DLCLib.NIS;
using DLCLib.Render;
using DLCLib.Screens;
using DLCLib.Scripts;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using GameStateManagement;
using DLCLib.Store;
using System.Collections.Generic;
using Awardments;
using System.Linq;
using DLCLib.World.Props;

namespace DLCLib.Conversation
{
    public class ConversationManager
    {
        #region Constants

        /// <summary>
        /// Names written into the scene's event list. The activation names are checked with
        /// Contains before being added, so their effects happen only once.
        /// </summary>
        public static readonly String IMPORTANT_PACK_ACTIVATED_STR = "important_pack_activated";
        public static readonly String FETCH_QUEST_ACTIVATED_STR = "fetch_activated";
        public static readonly String FETCH_QUEST_COMPLETE_STR = "fetch_complete";

        #endregion

        #region Enumerators

        /// <summary>
        /// Returns null for None and for any enum value without a case, so every caller must
        /// null-check the result before invoking it, as DialogPopup does.
        /// </summary>
        public static Action GetAction(ConversationActionEnum actionEnum)
        {
            Action action = null;

            switch (actionEnum)
            {
                case ConversationActionEnum.OpenStore:
                    action = OpenStoreAndEndConversation;
                    break;

                case ConversationActionEnum.UnlockWarfare:
                    action = UnlockPsychologicalWarfare;
                    break;

                case ConversationActionEnum.UnlockTophat:
                    action = UnlockTophat;
                    break;

                case ConversationActionEnum.ActivateGrindstone:
                    action = ActivateGrindstoneActivity;
                    break;

                case ConversationActionEnum.GrantGun:
                    action = GrantGun;
                    break;

                case ConversationActionEnum.HideRandom:
                    action = HideRandomNPC;
                    break;

                case ConversationActionEnum.NISSignalNextStep:
                    action = SignalNISScript;
                    break;

                case ConversationActionEnum.ShopkeepIntroComplete:
                    action = ShopkeepIntroComplete;
                    break;

                case ConversationActionEnum.StopNISMusic:
                    action = EndNISMusic;
                    break;

                case ConversationActionEnum.GrantWoodenSword:
                    action = GrantWoodenSword;
                    break;

                case ConversationActionEnum.SpawnColoredText:
                    action = SpawnColoredTextPackHandler;
                    break;

                case ConversationActionEnum.FetchActivated:
                    action = FetchQuestActivated;
                    break;

                case ConversationActionEnum.FetchStart:
                    action = FetchQuestStart;
                    break;

                case ConversationActionEnum.FetchComplete:
                    action = FetchQuestComplete;
                    break;

                case ConversationActionEnum.GiveMattock:
                    action = GiveMattock;
                    break;

                case ConversationActionEnum.None:
                    break;
            }
            return action;
        }

        #endregion

        protected ConversationData currentConversation;
        /// <summary>
        /// Created once in the constructor and reused for every conversation; SetData resets its
        /// index and actions each time.
        /// </summary>
        protected DialogPopup dialogPopup;
        protected int currentDialogIndex;
        protected bool isActive;
        public bool IsActive { get { return isActive; } }

        public ConversationManager()
        {
            dialogPopup = new DialogPopup();
        }

        /// <summary>
        /// Reads the NPC's CurrentConversation at call time, so SetCurrentConversation must be
        /// called before this to choose what is said.
        /// </summary>
        public void StartConversation(NPC npc)
        {
            StartConversation(npc.CurrentConversation, false);
        }

        public void StartConversation(ConversationData data)
        {
            StartConversation(data, false);
        }

        /// <summary>
        /// forceLeftDialog affects only the first card; the popup passes false for every later
        /// card.
        /// </summary>
        public void StartConversation(ConversationData data, bool forceLeftDialog)
        {
            isActive = true;
            dialogPopup.SetData(data, forceLeftDialog);
            DLCScreenManager.Instance.AddScreen(dialogPopup);
        }

        /// <summary>
        /// Called by DialogPopup.EndConversation before it runs OnComplete, so a completion action
        /// that starts another conversation sees IsActive already false.
        /// </summary>
        internal void EndConversation()
        {
            isActive = false;
        }

        public static void EndNISMusic()
        {
            MusicPlayer.Instance.StopNISMusic(AudioStopOptions.AsAuthored);
        }

        /// <summary>
        /// Switching the shopkeep to "default" keeps the intro from playing again the next time the
        /// player talks to them. The store then opens. The lookup result is used without a null
        /// check, so an NPC named "shopkeep" must exist in the current scene.
        /// </summary>
        public static void ShopkeepIntroComplete()
        {
            NPC npc = Singleton<SceneManager>.Instance.CurrentScene.NPCManager.GetNPCByName("shopkeep");

            npc.SetCurrentConversation("default");
            DLCScreenManager.Instance.AddScreen(new StoreScreen(false));
        }

        /// <summary>
        /// Lets a running NIS script move past the step that was waiting for this dialog to finish.
        /// </summary>
        public static void SignalNISScript()
        {
            NISScript.DialogComplete();
        }

        public static void HideRandomNPC()
        {
            RandomEncounter.HideRandomNPC();
        }

        /// <summary>
        /// RefreshAnimations runs after the inventory flag changes, so the player's animation set
        /// is rebuilt with the gun included.
        /// </summary>
        public static void GrantGun()
        {
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasGun = true;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
            AwardmentManager.Instance.Award("packingheat");
        }

        public static void UnlockTophat()
        {
            Singleton<DLCManager>.Instance.UnlockPack("tophat");
        }

        /// <summary>
        /// Only pushes a StoreScreen; the conversation itself finishes through the popup's normal
        /// flow.
        /// </summary>
        public static void OpenStoreAndEndConversation()
        {
            DLCScreenManager.Instance.AddScreen(new StoreScreen(false));
        }

        public static void UnlockPsychologicalWarfare()
        {
            Singleton<DLCManager>.Instance.UnlockPack("psychological");
        }

        public static void ActivateGrindstoneActivity()
        {
            Console.WriteLine("You can now use the grind stone!");
            // The grindstone in the current scene is enabled here; before this action it is not
            // enabled by any code in this class.
            Singleton<SceneManager>.Instance.CurrentScene.Grindstone.Enable();
        }

        /// <summary>
        /// Sets the sword flag, then refreshes animations so the sword shows. It then plays the
        /// item-get presentation and awards story progress.
        /// </summary>
        public static void GrantWoodenSword()
        {
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasSword = true;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
            Singleton<SceneManager>.Instance.CurrentScene.Player.PerformZeldaItem("boss_sword_0", "Sword", 2.0f);
            AwardmentUtil.AwardStoryProgressAwardment();
        }

        #region Colored Text

        /// <summary>
        /// The event check means repeated runs of this action spawn the pack only the first time
        /// for this scene's event list.
        /// </summary>
        public static void SpawnColoredTextPackHandler()
        {
            //Important Pack Text has been acquired, spawn the colored text pack
            if (!Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(IMPORTANT_PACK_ACTIVATED_STR))
            {
                Singleton<SceneManager>.Instance.CurrentScene.AddEvent(IMPORTANT_PACK_ACTIVATED_STR);
                SpawnColoredTextPack();
            }
        }

        /// <summary>
        /// Callable without the event guard. It still adds no pickup when the "coloredtext" pack is
        /// already unlocked, so an owned pack is not offered twice.
        /// </summary>
        public static void SpawnColoredTextPack()
        {
            Console.WriteLine("Colored Text pack spawned!");
            Vector2 position = Vector2.Zero;
            Singleton<SceneManager>.Instance.CurrentScene.LocatorManager.GetPosition("loc_dlc_colored_text", out position);

            if (!Singleton<DLCManager>.Instance.IsUnlocked("coloredtext"))
            {
                DLCPackPickup pickup = new DLCPackPickup(position, "coloredtext");
                pickup.LoadContent();
                Singleton<SceneManager>.Instance.CurrentScene.AddToScene(pickup);
            }
        }

        #endregion

        #region Fetch Quest

        /// <summary>
        /// Only records the event, at most once; no other state changes here.
        /// </summary>
        public static void FetchQuestActivated()
        {
            if (!Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains(FETCH_QUEST_ACTIVATED_STR)) {
                Singleton<SceneManager>.Instance.CurrentScene.AddEvent(FETCH_QUEST_ACTIVATED_STR);
            }
        }

        /// <summary>
        /// Starts the fetch quest. It shows a random set of objectives in the HUD, places the
        /// supplies pickup at its locator, and marks the fetch NPC as started. The cast throws
        /// InvalidCastException if the NPC named "fetch" is not a FetchNPC.
        /// </summary>
        public static void FetchQuestStart()
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;

            List<String> startingObjectives = new List<String>()
            {
                "A hammer", "16 Wolf Pelts", "A Shrubbery", "The red key card", "Grandfather's Sword", "A pickaxe",
                "134 Masyaf Flags", "Zod", "4 rare action figures", "Cure for vampirism", "Hot cup of tea",
                "Ace of spades", "A dozen eggs", "Map to Atlantis", "A red herring"
            };

            Random rand = new Random();
            // Ordering by a random key shuffles the 15 strings, and Take(8) keeps the first 8. The
            // result is always 8 distinct entries. A new Random is created on each call.
            List<String> objectives = startingObjectives.OrderBy(x => rand.Next()).Take(8).ToList();

            scene.HUDManager.ObjectiveDisplay.SetObjectives(objectives);
            scene.HUDManager.ObjectiveDisplay.Enabled = true;

            Vector2 position = scene.LocatorManager.GetPosition("loc_fetch_supplies");
            FetchQuestPickup pickup = new FetchQuestPickup(position);
            pickup.LoadContent();
            scene.AddToScene(pickup);

            NPC npc = scene.NPCManager.GetNPCByName("fetch");
            FetchNPC fetchNpc = (FetchNPC) npc;
            fetchNpc.FetchQuestStarted = true;
        }

        /// <summary>
        /// Ends the quest: records the event, grants the bindle with its item presentation, and
        /// hides the objective display that FetchQuestStart enabled. The event is added without a
        /// Contains check.
        /// </summary>
        public static void FetchQuestComplete()
        {
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;
            scene.AddEvent(FETCH_QUEST_COMPLETE_STR);
            scene.Player.Inventory.HasBindle = true;
            scene.Player.PerformZeldaItem("bindle", "Humble Indie Bindle");
            scene.HUDManager.ObjectiveDisplay.Enabled = false;
        }

        #endregion

        public static void GiveMattock()
        {
            GrooveNPC.GiveMattock( true );
        }
    }
}
