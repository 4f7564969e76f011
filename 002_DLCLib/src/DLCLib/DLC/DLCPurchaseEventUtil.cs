/*
 * Static handlers, one per DLC pack, each write a purchase line to the console and then apply that
 * pack's immediate effect to the running game. The effects reach the live world through the
 * current scene of the SceneManager singleton, and also through the MusicPlayer, the campaign,
 * TriggerUtil or the Goldfish class. Several handlers only log. Name change is the one multi-step
 * purchase. It opens a chain of four screens through DLCScreenManager, and each screen's Accepted
 * handler builds and adds the next one. Each of the first three screens shows a candidate name
 * being erased one character per tick, and the last shows a welcome message.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameStateManagement;
using Core;
using DLCLib.Audio;
using DLCLib.Campaigns;
using DLCLib.Character;
using DLCLib.Input;
using DLCLib.Input.Sequence;
using DLCLib.Screens;
using DLCLib.World;
using DLCLib.World.Props;
#endregion

namespace DLCLib.DLC
{
    /// <summary>
    /// Holds no instance state, and every member is static. The static name fields are read only by
    /// the name-change chain of handlers.
    /// </summary>
    public class DLCPurchaseEventUtil
    {
        public static void PurchaseAnimation()
        {
            // This handler, like the other log-only handlers here, writes the message and changes
            // no game state.
            System.Console.WriteLine("Animation Pack purchased!");
        }

        public static void PurchaseGrindstone()
        {
            System.Console.WriteLine("Time is Money Pack purchased!");
        }

        public static void PurchaseAudio()
        {
            System.Console.WriteLine("Audio Pack purchased!");

            // The branch depends on what is playing now. Over the main menu track it switches to
            // General music; otherwise it asks for a new song, passing false.
            if (Singleton<MusicPlayer>.Instance.CurrentMusicType == MusicPlayer.MusicTypeEnum.MainMenu)
            {
                Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.General);
            }
            else
            {
                Singleton<MusicPlayer>.Instance.PlayNewSong(false);
            }
        }

        public static void PurchaseDoubleJump()
        {
            System.Console.WriteLine("Double Jump Pack purchased!");
        }

        public static void PurchaseGun()
        {
            System.Console.WriteLine("Gun Pack purchased!");
            // The current scene must contain an NPC named "gunsmith", because the result is used
            // without a null check.
            NPC gunsmith = Singleton<SceneManager>.Instance.CurrentScene.NPCManager.GetNPCByName("gunsmith");
            gunsmith.SetCurrentConversation("hasGunPack");
        }

        public static void PurchaseHorseArmor()
        {
            System.Console.WriteLine("Horse Armor Pack purchased!");
            // The cast requires the NPC named "horse" to be a HorseNPC, otherwise it throws
            // InvalidCastException.
            HorseNPC horse = (HorseNPC)Singleton<SceneManager>.Instance.CurrentScene.NPCManager.GetNPCByName("horse");
            horse.SetArmor(true);
        }

        public static void PurchaseMap()
        {
            System.Console.WriteLine("Map Pack purchased!");
        }

        public static void PurchaseMovement()
        {
            System.Console.WriteLine("Movement Pack purchased!");
            // Sets the static TriggerUtil.JumpCueCleared flag back to false, so any later reader
            // of it sees the jump cue as not cleared.
            TriggerUtil.JumpCueCleared = false;
        }
    
        public static void PurchaseNightMap()
        {
            System.Console.WriteLine("Night Map Pack purchased!");
        }

        public static void PurchasePause()
        {
            System.Console.WriteLine("Pause Pack purchased!");
        }

        public static void PurchasePet()
        {
            System.Console.WriteLine("Pet Pack purchased!");
            // The goldfish is spawned at once through a static call and does not wait for a scene
            // reload.
            Goldfish.SpawnGoldfish();
        }

        public static void PurchasePsychological()
        {
            System.Console.WriteLine("Psychological Pack purchased!");
        }

        public static void PurchaseRealEnding()
        {
            System.Console.WriteLine("Real Ending Pack purchased!");
        }

        public static void PurchaseSexy()
        {
            System.Console.WriteLine("Sexy Outfit Pack purchased!");
            // Asks the current scene's NPC manager to refresh NPC animations immediately.
            Singleton<SceneManager>.Instance.CurrentScene.NPCManager.RefreshNPCAnimations();
        }

        public static void PurchaseTopHat()
        {
            System.Console.WriteLine("TopHat Pack purchased!");
            // Player animations are rebuilt right away after the purchase.
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
        }

        public static void PurchaseZombie()
        {
            System.Console.WriteLine("Zombie Pack purchased!");
            Singleton<SceneManager>.Instance.CurrentScene.SpawnZombies();
        }

        public static void PurchaseCanadian()
        {
            System.Console.WriteLine("Canadian Dialog Pack purchased!");
            // Billboards switch to AdMode.Pop here, while PurchaseRemoveAds sets AdMode.Studio, so
            // whichever of the two runs last sets the mode.
            Singleton<SceneManager>.Instance.CurrentScene.SetBillboardMode(Billboard.AdMode.Pop);
        }

        public static void PurchaseColoredText()
        {
            System.Console.WriteLine("Colored Text Pack purchased!");
            // Shows the "important_pack" item presentation through the player's PerformZeldaItem.
            Singleton<SceneManager>.Instance.CurrentScene.Player.PerformZeldaItem("important_pack", "Incredibly Important Pack");
        }

        public static void PurchaseCheckpoint()
        {
            System.Console.WriteLine("Checkpoint Pack purchased!");
        }

        public static void PurchaseHDBrown()
        {
            System.Console.WriteLine("HD Brown Pack purchased!");
            // The campaign must be an LFODCampaign for this cast. EnablePostFX only stores the
            // effect and marks it purchased; the effect is active only while the player's
            // inventory also has ArePostFXDesired set.
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.EnablePostFX(((LFODCampaign)Singleton<CampaignManager>.Instance.Campaign).HDBrownEffect);
        }

        public static void PurchaseLoading()
        {
            System.Console.WriteLine("Loading Pack purchased!");
        }

        public static void PurchaseWallJump()
        {
            System.Console.WriteLine("Wall Jump Pack purchased!");
            Singleton<SceneManager>.Instance.CurrentScene.ToggleWalljumpSigns(true);
        }

        public static void PurchaseFinishedWorld()
        {
            System.Console.WriteLine("Finished World Pack purchased!");
            // Collision from the finished world is added before its objects.
            Singleton<SceneManager>.Instance.CurrentScene.Map.AddCollisionFromFinishedWorld();
            Singleton<SceneManager>.Instance.CurrentScene.Map.AddObjectsFromFinishedWorld();
        }

        public static void PurchasePlants()
        {
            System.Console.WriteLine("Plants Pack purchased!");
            Singleton<SceneManager>.Instance.CurrentScene.Player.PerformZeldaItem("plant", "Harmless Plants");
        }


        /// <summary>
        /// NEW_NAME_1 is offered on the first name screen and reported as taken on the second.
        /// NEW_NAME_2 is offered on the second and reported as taken on the third. PLAYER_NEW_NAME
        /// is offered on the third and shown in the final welcome box.
        /// </summary>
        protected static string NEW_NAME_1 = "Player 2";
        protected static string NEW_NAME_2 = "Justin Bailey";
        public static string PLAYER_NEW_NAME = "xXx~P14y3R[69]SN1PA{117}~xXx";

        /// <summary>
        /// Starts the four-screen chain: first screen, then nameChangeFailed_Accepted, then
        /// nameChangeFailed2_Accepted, then reconnectingScreen_Accepted. Each link runs only when
        /// the previous screen raises Accepted.
        /// </summary>
        public static void PurchaseNameChange()
        {
            System.Console.WriteLine("Name Change Pack purchased!");
            // If the player cannot perform an item presentation right now, the purchase is logged
            // but no screen opens.
            if ((Singleton<SceneManager>.Instance.CurrentScene.Player.AllowPerformZeldaItem))
            {
                // Local copy captured by the OnTick lambda below.
                string newName = NEW_NAME_1;
                var reconnectingScreen = new ReconnectingScreen("Name Change purchased!\nPlease enter a new name:\n", (newName.Length + 16));

                reconnectingScreen.SetInputs(null, null, null);

                // Accepting this screen opens the next one in the chain.
                reconnectingScreen.Accepted += nameChangeFailed_Accepted;
                reconnectingScreen.TotalTime = 6;
                // Erases the name one character per tick. For NEW_NAME_1 (8 characters): ticks 0
                // to 8 show the whole name between # marks. Tick 9 shows 8 + 8 − 9 = 7 characters,
                // and each later tick shows one fewer. Tick 16 shows "##". From tick 17 (8 + 9)
                // the name line is dropped.
                reconnectingScreen.OnTick += (ticknum) =>
                {
                    return ticknum >= (newName.Length + 9) ? "Name Change purchased!\nPlease enter a new name:\n" :
                    ticknum >= 9 ? String.Format("Name Change purchased!\nPlease enter a new name:\n#{0}#", newName.Substring(0, newName.Length - ticknum + 8)) :
                    String.Format("Name Change purchased!\nPlease enter a new name:\n#{0}#", newName);
                };

                DLCScreenManager.Instance.AddScreen(reconnectingScreen, DLCScreenManager.Instance.GetControllingPlayer());
            }
        }

        static void nameChangeFailed_Accepted(object sender, PlayerIndexEventArgs e)
        {
            string newName = NEW_NAME_2;
            // Second link: reports NEW_NAME_1 as taken and offers NEW_NAME_2, using the same
            // tick-erase rule with NEW_NAME_2's length.
            var nameChangeFailedScreen = new ReconnectingScreen(NEW_NAME_1 + " is already taken!" + "\nPlease enter a new name:\n", (newName.Length + 16));

            nameChangeFailedScreen.SetInputs(null, null, null);

            // Accepting this screen moves on to the third name screen.
            nameChangeFailedScreen.Accepted += nameChangeFailed2_Accepted;
            nameChangeFailedScreen.TotalTime = 6;
            nameChangeFailedScreen.OnTick += (ticknum) =>
            {
                return ticknum >= (newName.Length + 9) ? NEW_NAME_1 + " is already taken!" + "\nPlease enter a new name:\n" :
                ticknum >= 9 ? String.Format(NEW_NAME_1 + " is already taken!" + "\nPlease enter a new name:\n#{0}#", newName.Substring(0, newName.Length - ticknum + 8)) :
                String.Format(NEW_NAME_1 + " is already taken!" + "\nPlease enter a new name:\n#{0}#", newName);
            };

            DLCScreenManager.Instance.AddScreen(nameChangeFailedScreen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        static void nameChangeFailed2_Accepted(object sender, PlayerIndexEventArgs e)
        {
            string newName = PLAYER_NEW_NAME;
            // Third link: reports NEW_NAME_2 as taken and offers PLAYER_NEW_NAME. The erase
            // thresholds follow that string's length, so this screen's name takes longer to vanish
            // than the shorter ones.
            var nameChangeFailed2Screen = new ReconnectingScreen(NEW_NAME_2 + " is already taken!" + "\nPlease enter a new name:\n", (newName.Length + 16));

            nameChangeFailed2Screen.SetInputs(null, null, null);

            // Accepting this screen opens the final message box, which ends the chain.
            nameChangeFailed2Screen.Accepted += reconnectingScreen_Accepted;
            nameChangeFailed2Screen.TotalTime = 6;
            nameChangeFailed2Screen.OnTick += (ticknum) =>
            {
                return ticknum >= (newName.Length + 9) ? NEW_NAME_2 + " is already taken!" + "\nPlease enter a new name:\n" :
                ticknum >= 9 ? String.Format(NEW_NAME_2 + " is already taken!" + "\nPlease enter a new name:\n#{0}#", newName.Substring(0, newName.Length - ticknum + 8)) :
                String.Format(NEW_NAME_2 + " is already taken!" + "\nPlease enter a new name:\n#{0}#", newName);
            };

            DLCScreenManager.Instance.AddScreen(nameChangeFailed2Screen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        static void reconnectingScreen_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // The final screen has no Accepted handler attached here, so the chain stops after it.
            var messageBoxScreen = new MessageBoxScreen(
                "Name change accepted!" +
                "\n\nWelcome #" + PLAYER_NEW_NAME + "#\n"
            );
            // Every listed button, key and input action maps to a single "Fine" option that calls
            // the box's own OnAccept.
            messageBoxScreen.SetInputs(null, new MenuInput(
                    new List<Buttons>(){
                        Buttons.A,
                        Buttons.B,
                        Buttons.Back
                    },
                    new List<Keys>(){
                        Keys.Space,
                        Keys.Enter,
                        Keys.Escape
                    },
                new List<InputAction>()
                {
                    InputAction.Action,
                    InputAction.Jump
                }, "Fine", messageBoxScreen.OnAccept), null);
            DLCScreenManager.Instance.AddScreen(messageBoxScreen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        public static void PurchaseSeasonPass()
        {
            System.Console.WriteLine("Season Pass Pack purchased!");
        }

        public static void PurchaseBossWeaponOne()
        {
            System.Console.WriteLine("BossWeaponOne Pack purchased!");
            // Each boss weapon handler follows the same order: set its inventory flag, refresh
            // animations, attach the "boss_sword_0" sprite, then present the item.
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword1 = true;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
            Singleton<SceneManager>.Instance.CurrentScene.Player.AttachedWeapon = new AttachedWeapon(Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet, "boss_sword_0", 2.0f);
            Singleton<SceneManager>.Instance.CurrentScene.Player.PerformZeldaItem("boss_sword_1_icon", "Big Sword", 2.0f);
        }

        public static void PurchaseBossWeaponTwo()
        {
            System.Console.WriteLine("BossWeaponTwo Pack purchased!");
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword2 = true;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
            // Differs from the first weapon only in its inventory flag, the AttachedWeapon
            // argument (5.0 instead of 2.0), the icon and the title, and it passes no third
            // argument to PerformZeldaItem.
            Singleton<SceneManager>.Instance.CurrentScene.Player.AttachedWeapon = new AttachedWeapon(Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet, "boss_sword_0", 5.0f);
            Singleton<SceneManager>.Instance.CurrentScene.Player.PerformZeldaItem("boss_sword_2_icon", "A Really, Really\n    Big Sword");
        }


        public static void PurchaseBossWeaponThree()
        {
            System.Console.WriteLine("BossWeaponThree Pack purchased!");
            Singleton<SceneManager>.Instance.CurrentScene.Player.Inventory.HasBossSword3 = true;
            Singleton<SceneManager>.Instance.CurrentScene.Player.RefreshAnimations();
            // Same pattern with AttachedWeapon argument 30.0.
            Singleton<SceneManager>.Instance.CurrentScene.Player.AttachedWeapon = new AttachedWeapon(Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet, "boss_sword_0", 30.0f);
            Singleton<SceneManager>.Instance.CurrentScene.Player.PerformZeldaItem("boss_sword_3_icon", "     Sword of \nUnfathomable Power");
        }


        public static void PurchaseHealthDisplay()
        {
            System.Console.WriteLine("Health Display Pack purchased!");
            // Only makes the existing HUD health display visible; health values are not changed.
            Singleton<SceneManager>.Instance.CurrentScene.HUDManager.HealthDisplay.Visible = true;
        }

        public static void PurchaseKillComedian()
        {
            System.Console.WriteLine("Death of Comedy Pack purchased!");
            NPC comedian = Singleton<SceneManager>.Instance.CurrentScene.NPCManager.GetNPCByName("comedian");
            // Kills the NPC named "comedian", which must exist in the current scene, passing true
            // to Die.
            comedian.Die(true);
        }

        public static void PurchaseMaxHealth()
        {
            System.Console.WriteLine("Max Health Pack purchased!");
            // Assigns a fixed value of 5 rather than adding to the current maximum, so buying it
            // again changes nothing.
            Singleton<SceneManager>.Instance.CurrentScene.Player.MaxHealth = 5;
        }

        public static void PurchaseDLCMan()
        {
            System.Console.WriteLine("DLCMan Pack purchased!");
            NPC dlcman = Singleton<SceneManager>.Instance.CurrentScene.NPCManager.GetNPCByName("dlcman");
            // Facing is set before the teleport to the "loc_dlc_dlcman" locator position.
            dlcman.FacingRight = true;
            dlcman.Teleport(Singleton<SceneManager>.Instance.CurrentScene.LocatorManager.GetPosition("loc_dlc_dlcman"));
        }

        public static void PurchaseRemoveAds()
        {
            System.Console.WriteLine("Remove Ads Pack purchased!");
            Singleton<SceneManager>.Instance.CurrentScene.SetBillboardMode(Billboard.AdMode.Studio);
        }

        public static void PurchaseParticles()
        {
            System.Console.WriteLine("Particles Pack purchased!");
            // EffectsManager checks this flag before drawing either particle layer; particles keep
            // updating either way.
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.ParticlesEnabled = true;
        }

        public static void PurchaseParallax()
        {
            System.Console.WriteLine("Parallax Pack purchased!");
            // Turns on parallax for the current scene's map.
            Singleton<SceneManager>.Instance.CurrentScene.Map.ParallaxEnabled = true;
        }
    }
}
