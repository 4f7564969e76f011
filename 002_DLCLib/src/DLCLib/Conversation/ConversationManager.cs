/*
 * Tracks whether a conversation is showing, and maps the action codes stored in conversation data
 * to static handlers that change the game. Starting a conversation marks it active, loads the data
 * into the one reusable DialogPopup and pushes that popup onto the screen stack. The popup calls
 * EndConversation when it closes. GetAction turns ConversationActionEnum values into the delegates
 * the popup runs on the last line. The handlers work on the current scene: they unlock or spawn
 * DLC packs, grant items, and record quest progress as scene event strings that NPCs such as
 * FetchNPC read back.
 */
using System;
using Core;
using DLCDataTypes;
using DLCLib.Audio;
using DLCLib.Character;
using DLCLib.Effects;
using DLCLib.NIS;
using DLCLib.Screens;
using DLCLib.World;
using DLCLib.World.Props;
using DLCLib.DLC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Awardments;
using DLCLib.Scripts;

namespace DLCLib.Conversation
{
    public class ConversationManager
    {
        /// <summary>
        /// These are event strings added to the scene's EventList. Other code tests for them with
        /// EventList.Contains to follow quest progress.
        /// </summary>
        public static readonly string IMPORTANT_PACK_ACTIVATED_STR = "important_pack_activated";
        public static readonly string FETCH_QUEST_ACTIVATED_STR = "fetch_activated";
        public static readonly string FETCH_QUEST_COMPLETE_STR = "fetch_complete";

        protected ConversationData currentConversation = null;
        protected DialogPopup dialogPopup = null;
        protected int currentDialogIndex = 0;

        protected bool isActive;
        public bool IsActive
        {
            get { return isActive; }
        }

        public ConversationManager()
        {
            // One popup is built here and reused for every conversation. Its SetData resets the
            // line index and the completion flag each time.
            dialogPopup = new DialogPopup();
        }

        public void StartConversation( NPC npc )
        {
            // Uses whichever conversation the NPC currently has selected, for example the one
            // FetchNPC chooses in Activate.
            StartConversation( npc.CurrentConversation, false );
        }

        public void StartConversation( ConversationData data )
        {
            StartConversation( data, false );
        }

        public void StartConversation( ConversationData data, bool forceLeftDialog )
        {
            // isActive is set before the popup is shown, and only EndConversation clears it;
            // DialogPopup calls that when it closes.
            this.isActive = true;
            this.dialogPopup.SetData( data, forceLeftDialog );
            DLCScreenManager.Instance.AddScreen( dialogPopup );
        }

        internal void EndConversation()
        {
            this.isActive = false;
        }

        public static Action GetAction(ConversationActionEnum actionEnum)
        {
            // Any value without a case returns null, and DialogPopup checks for null before
            // invoking an action.
            Action action = null;

            switch (actionEnum)
            {
                case ConversationActionEnum.OpenStore:
                {
                    action = OpenStoreAndEndConversation;
                    break;
                }
                case ConversationActionEnum.UnlockDramaticCutscene:
                {
                    action = UnlockPsychologicalWarfare;
                    break;
                }
                case ConversationActionEnum.UnlockTopHat:
                {
                    action = UnlockTophat;
                    break;
                }
                case ConversationActionEnum.ActivateGrindstone:
                {
                    action = ActivateGrindstoneActivity;
                    break;
                }
                case ConversationActionEnum.GrantGun:
                {
                    action = GrantGun;
                    break;
                }
                case ConversationActionEnum.HideRandomNPC:
                {
                    action = HideRandomNPC;
                    break;
                }
                case ConversationActionEnum.SignalNISContinue:
                {
                    action = SignalNISScript;
                    break;
                }
                case ConversationActionEnum.ShopkeepIntroComplete:
                {
                    action = ShopkeepIntroComplete;
                    break;
                }
                case ConversationActionEnum.StopNISMusic:
                {
                    action = EndNISMusic;
                    break;
                }
                /* LFOD */
                case ConversationActionEnum.GrantWoodenSword:
                {
                    action = GrantWoodenSword;
                    break;
                }
                case ConversationActionEnum.SpawnColoredTextPack:
                {
                    action = SpawnColoredTextPackHandler;
                    break;
                }
                case ConversationActionEnum.FetchQuestActivated:
                {
                    action = FetchQuestActivated;
                    break;
                }
                case ConversationActionEnum.FetchQuestStart:
                {
                    action = FetchQuestStart;
                    break;
                }
                case ConversationActionEnum.FetchQuestComplete:
                {
                    action = FetchQuestComplete;
                    break;
                }
                case ConversationActionEnum.GiveMattock:
                {
                    action = GiveMattock;
                    break;
                }
                default:
                {
                    break;
                }
            }

            return action;
        }

        public static void EndNISMusic()
        {
            Singleton<MusicPlayer>.Instance.StopNISMusic( AudioStopOptions.AsAuthored );
        }

        public static void ShopkeepIntroComplete()
        {
            // Needs an NPC named shopkeep in the current scene. Its conversation is switched to
            // default before the store opens.
            NPC shopkeep = Singleton<SceneManager>.Instance.CurrentScene.NPCManager.GetNPCByName( "shopkeep" );
            shopkeep.SetCurrentConversation( "default" );

            DLCScreenManager.Instance.AddScreen( new StoreScreen( false ) );
        }

        public static void SignalNISScript()
        {
            NISScript.DialogComplete();
        }

        /* Granting pack/item related actions */
        public static void HideRandomNPC()
        {
            RandomEncounter.HideRandomNPC();
        }

        public static void GrantGun()
        {
            // The inventory flag is set before RefreshAnimations, so the refresh sees the gun.
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasGun = true;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();

            Awardments.AwardmentManager.Instance.Award("packingheat");
        }

        public static void UnlockTophat()
        {
            Singleton<DLCManager>.Instance.UnlockPack( "tophat" );
        }

        public static void OpenStoreAndEndConversation()
        {
            // Only opens the store. The popup ends the conversation itself, because after running
            // the accept action it continues past the last line.
            DLCScreenManager.Instance.AddScreen( new StoreScreen( false ) );
        }

        public static void UnlockPsychologicalWarfare()
        {
            Singleton<DLCManager>.Instance.UnlockPack( "psychological" );
        }

        public static void ActivateGrindstoneActivity()
        {
            Console.WriteLine( "You can now use the grind stone!" );
            Singleton<SceneManager>.Instance.CurrentScene.Grindstone.Enable();
        }

        /* LFOD */
        public static void GrantWoodenSword()
        {
            // Order: inventory flag, animation refresh, then the item presentation with the
            // boss_sword_0 sprite, and finally the story-progress awardment.
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasSword = true;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
            Singleton<SceneManager>.Instance.CurrentScene.Player.PerformZeldaItem( "boss_sword_0", "Sword", 2.0f );

            AwardmentUtil.AwardStoryProgressAwardment();
        }

        public static void SpawnColoredTextPackHandler()
        {
            // The event works as a once-only guard: the first call records it and spawns the pack,
            // and later calls do nothing.
            if (!Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains( IMPORTANT_PACK_ACTIVATED_STR ))
            {
                Singleton<SceneManager>.Instance.CurrentScene.AddEvent( IMPORTANT_PACK_ACTIVATED_STR );
                SpawnColoredTextPack();
            }
        }

        public static void SpawnColoredTextPack()
        {
            Console.WriteLine( "Colored Text pack spawned!" );
            Vector2 packPos = Vector2.Zero;
            // The spawn point comes from the loc_dlc_colored_text locator in the current scene.
            Singleton<SceneManager>.Instance.CurrentScene.LocatorManager.GetPosition( "loc_dlc_colored_text", out packPos );

            // The pickup spawns only while coloredtext is still locked.
            if (!Singleton<DLCManager>.Instance.IsUnlocked("coloredtext"))
            {
                DLCPackPickup packPickup = new DLCPackPickup( packPos, "coloredtext" );
                packPickup.LoadContent();
                Singleton<SceneManager>.Instance.CurrentScene.AddToScene( packPickup );
            }
        }

        public static void FetchQuestActivated()
        {
            // The check stops the same event from being added twice.
            if (!Singleton<SceneManager>.Instance.CurrentScene.EventList.Contains( FETCH_QUEST_ACTIVATED_STR ))
            {
                Singleton<SceneManager>.Instance.CurrentScene.AddEvent( FETCH_QUEST_ACTIVATED_STR );
            }
        }

        public static void FetchQuestStart()
        {
            Scene _scene = Singleton<SceneManager>.Instance.CurrentScene;

            // A pool of 15 objective names, from which eight are drawn below.
            System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>{ "A hammer", "16 Wolf Pelts", "A Shrubbery", "The red key card", "Grandfather's Sword", 
                                                                                                            "A pickaxe", "134 Masyaf Flags", "Zod", "4 rare action figures", "Cure for vampirism",
                                                                                                            "Hot cup of tea", "Ace of spades", "A dozen eggs", "Map to Atlantis", "A red herring" };
            Random rand = new Random();
            // Ordering by a random key per item shuffles the pool, and Take keeps the first 8,
            // giving 8 distinct names in random order. A new Random is created on each call.
            System.Collections.Generic.List<string> selectedObjectives = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Take(System.Linq.Enumerable.OrderBy(items, x => rand.Next()), 8));

            _scene.HUDManager.ObjectiveDisplay.SetObjectives( selectedObjectives );
            _scene.HUDManager.ObjectiveDisplay.Enabled = true;

            // The supplies pickup is placed at the loc_fetch_supplies locator.
            Vector2 pickupPos = _scene.LocatorManager.GetPosition( "loc_fetch_supplies" );
            FetchQuestPickup pickup = new FetchQuestPickup( pickupPos );
            pickup.LoadContent();
            _scene.AddToScene( pickup );

            DLCLib.Character.NPC npcBase = _scene.NPCManager.GetNPCByName("fetch");
            // The cast needs the NPC named fetch to be a FetchNPC. With the flag set, its Activate
            // picks fetchquestongoing until a later stage event appears.
            DLCLib.Character.FetchNPC fetchNpc = (FetchNPC)npcBase;
            fetchNpc.FetchQuestStarted = true;
        }

        public static void FetchQuestComplete()
        {
            Scene _scene = Singleton<SceneManager>.Instance.CurrentScene;

            // Once fetch_complete is added, FetchNPC opens fetchquestcomplete ahead of every other
            // branch. The bindle is granted and the objective list is hidden.
            _scene.AddEvent( FETCH_QUEST_COMPLETE_STR );
            _scene.Player.Inventory.HasBindle = true;
            _scene.Player.PerformZeldaItem( "bindle", "Humble Indie Bindle" );
            _scene.HUDManager.ObjectiveDisplay.Enabled = false;
        }

        public static void GiveMattock()
        {
            DLCLib.Character.GrooveNPC.GiveMattock( true );
        }
    }
}
