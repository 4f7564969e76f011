/*
 * Static trigger handlers that run gameplay reactions against SceneManager.Instance.CurrentScene,
 * each taking the TriggerVolume that fired it. Paired Callout and Activate or Examine handlers
 * show an on-screen prompt and then do the action. Most actions check DLC pack state first, then
 * either play a cutscene, teleport, or open a MessageBoxScreen whose Accepted or Cancelled
 * handlers carry the flow on, such as unlocking a pack or starting the boss fight. Progress is
 * kept as named strings in the scene's EventList, so the ban wall, then the rocks, open in order.
 * Static fields hold state that spans calls: the jump cue flag and the boss door volume recorded
 * by its callout for the later fight start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tweaker;
using Core;
using DLCLib.Audio;
using DLCLib.DLC;
using DLCLib.Save;
using DLCLib.Scripts;
using DLCLib.Scripts.LFOD;
using DLCLib.Screens;
using DLCLib.Input;
using Awardments;
using PlayerIndexEventArgs = GameStateManagement.PlayerIndexEventArgs;

namespace DLCLib.World
{
    public class TriggerUtil
    {
        /// <summary>
        /// ShowJumpCue draws nothing while this is true, and this class only ever sets it to true,
        /// so the jump prompt appears only after code elsewhere sets it to false.
        /// </summary>
        public static bool JumpCueCleared = true;
        /// <summary>
        /// Scene event recorded once the ban wall is opened; it also gates the rocks callout and
        /// examine.
        /// </summary>
        public static readonly string BANWALL_COMPLETE_STR = "banwall_complete";
        /// <summary>
        /// Scene event added when the rocks are first examined.
        /// </summary>
        public static readonly string ROCKS_DISCOVERED_STR = "rocks_discovered";

        /// <summary>
        /// Largest leftward speed taken from the player per call at the deep end of a snow volume;
        /// the attribute exposes it to Tweaker within 0 to 10.
        /// </summary>
        [TweakFloat(0.0f, 10.0f)]
        public static float SNOW_REJECTION_SPEED = .5f;
        /// <summary>
        /// Scene event that keeps the Roy spikes cutscene to one showing.
        /// </summary>
        public static readonly string ROY_TRIGGERED_STR = "roy_triggered";

        /// <summary>
        /// Boss door volume saved by CalloutBossDoor and disabled when the fight starts; it stays
        /// null until that callout has run.
        /// </summary>
        public static TriggerVolume BossTriggerVolume;
        /// <summary>
        /// With the "map" pack purchased, teleports the player to the "map_teleport_player_dest"
        /// locator with a fade and late-game music. Without it, shows a notice whose Accepted and
        /// Cancelled events both unlock the pack, so any way of dismissing it counts.
        /// </summary>
        public static void ActivateForest(TriggerVolume volume)
        {
            Scene scene = SceneManager.Instance.CurrentScene;
            Vector2 dest;
            if (DLCManager.Instance.IsPurchased("map", false))
            {
                scene.LocatorManager.GetPosition("map_teleport_player_dest", out dest);

                MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.LateGame);
                FadeOutAndInTeleport(dest, volume);
            }
            else
            {
                MessageBoxScreen msgBox = new MessageBoxScreen(
                    "You require DLC. \n\nThe forest is very dense. You will need a map to access the other side!");
                msgBox.Accepted += new EventHandler<PlayerIndexEventArgs>(mapPackMsgBox_Accepted);
                msgBox.Cancelled += new EventHandler<PlayerIndexEventArgs>(mapPackMsgBox_Accepted);
                msgBox.SetInputs(
                    null,
                    new MenuInput(
                        new List<Buttons>() { Buttons.A, Buttons.X, Buttons.Start },
                        new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape },
                        new List<InputAction>() { InputAction.Action, InputAction.Jump },
                        "Okay",
                        msgBox.OnAccept),
                    null);

                DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
            }
        }
        /// <summary>
        /// Fades to black over 0.5 s. A timer of 0.5 s then starts a second 0.5 s timer, so the
        /// teleport happens about 1.0 s after the call, once the screen has been fully black for
        /// about 0.5 s. The fade back in starts at that same moment. The volume is disabled for the
        /// whole sequence so it can't fire again mid-fade. It is re-enabled only after the player
        /// has moved away from it. The daytime flag is applied last: false by default, true from
        /// the night forest.
        /// </summary>
        private static void FadeOutAndInTeleport(Vector2 destination, TriggerVolume volume, bool swithToDayTime = false)
        {
            volume.Enabled = false;

            Scene scene = SceneManager.Instance.CurrentScene;
            scene.EffectsManager.FadeScreen(Color.Transparent, Color.Black, 0.5f);
            scene.Timers.Create(0.5f, false,
                        delay =>
                        {
                            scene.Timers.Create(0.5f, false, fadeIn =>
                            {
                                scene.Player.Teleport(destination);
                                scene.EffectsManager.FadeScreen(Color.Black, Color.Transparent, 0.5f);
                                volume.Enabled = true;
                                scene.SetDaytime(swithToDayTime);
                            });
                        });
        }
        /// <summary>
        /// Handler for both closing events of the forest notice; it unlocks the "map" pack.
        /// </summary>
        static void mapPackMsgBox_Accepted(object sender, PlayerIndexEventArgs e)
        {
            DLCManager.Instance.UnlockPack("map");
        }
        /// <summary>
        /// Disables the volume first so the ending starts only once. The choice goes: with
        /// "realending" purchased, "horsearmor" picks the good ending over the bad one; without
        /// "realending", the fake ending plays. Each cutscene calls its matching EndGame completion
        /// method when it finishes.
        /// </summary>
        public static void EndGame(TriggerVolume volume)
        {
            bool end_the_game = false;

            Scene scene = SceneManager.Instance.CurrentScene;
            volume.Enabled = false;
            Console.WriteLine("End game!");
            if (DLCManager.Instance.IsPurchased("realending", false))
            {
                Console.WriteLine("Player has Real Ending pack, play an ending");
                if (DLCManager.Instance.IsPurchased("horsearmor", false))
                {
                    // Play the good ending
                    if (end_the_game)
                        DLCLib.Scripts.EndGame.OnGoodEndingComplete();
                    else
                        scene.NISManager.Play("good_ending", DLCLib.Scripts.EndGame.OnGoodEndingComplete);
                }
                else
                {
                    // Play the bad ending
                    if (end_the_game)
                        DLCLib.Scripts.EndGame.OnBadEndingComplete();
                    else
                        scene.NISManager.Play("bad_ending", DLCLib.Scripts.EndGame.OnBadEndingComplete);
                }
            }
            else
            {
                Console.WriteLine("Player does not have Real Ending pack, play fake ending");

                // Play the fake ending
                scene.NISManager.Play("fake_ending", DLCLib.Scripts.EndGame.OnFakeEndingComplete);
            }
        }

        /// <summary>
        /// Night version of ActivateForest. It needs the "nightmap" pack, uses the
        /// "nightmap_teleport_player_dest" locator and general music, and passes true to set
        /// daytime after the teleport.
        /// </summary>
        public static void ActivateNightForest(TriggerVolume volume)
        {
            Scene scene = SceneManager.Instance.CurrentScene;
            Vector2 dest;
            if (DLCManager.Instance.IsPurchased("nightmap", false))
            {
                scene.LocatorManager.GetPosition("nightmap_teleport_player_dest", out dest);

                MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.General);
                FadeOutAndInTeleport(dest, volume, true);
            }
            else
            {
                MessageBoxScreen msgBox = new MessageBoxScreen(
                    "You require DLC. \n\nIt's now night time in the forest. You will need to buy the night version of the map to access the other side!");
                msgBox.Accepted += new EventHandler<PlayerIndexEventArgs>(nightMapMsgBox_Accepted);
                msgBox.Cancelled += new EventHandler<PlayerIndexEventArgs>(nightMapMsgBox_Accepted);
                msgBox.SetInputs(
                    null,
                    new MenuInput(
                        new List<Buttons>() { Buttons.A, Buttons.X, Buttons.Start },
                        new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape },
                        new List<InputAction>() { InputAction.Action, InputAction.Jump },
                        "Okay",
                        msgBox.OnAccept),
                    null);

                DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
            }
        }

        /// <summary>
        /// Handler for both closing events of the night forest notice; it unlocks "nightmap".
        /// </summary>
        static void nightMapMsgBox_Accepted(object sender, PlayerIndexEventArgs e)
        {
            DLCManager.Instance.UnlockPack("nightmap");
        }

        /// <summary>
        /// Only writes a console message; nothing in the game changes.
        /// </summary>
        public static void ActivateBush(TriggerVolume volume)
        {
            Console.WriteLine("You'll need a sword to cut through this bush. Check with the town's blacksmith");
        }

        public static void UnlockDoubleJumpPack(TriggerVolume volume)
        {
            DLCManager.Instance.UnlockPack("doublejump");
        }

        public static void AwardHidden(TriggerVolume volume)
        {
            AwardmentManager.Instance.Award("hidden");
        }

        /// <summary>
        /// Disables the volume before handing off, so the same volume can't start a second
        /// encounter while this one runs.
        /// </summary>
        public static void TriggerRandomEncounter(TriggerVolume volume)
        {
            volume.Enabled = false;
            RandomEncounter.TriggerRandomEncounter(volume);
        }

        public static void TriggerMusicCave(TriggerVolume volume)
        {
            MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.Cave);
        }
        public static void TriggerMusicGeneral(TriggerVolume volume)
        {
            MusicPlayer.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.General);
        }

        /// <summary>
        /// Shows the X / Action "Examine" prompt at the volume's position, the same prompt as
        /// CalloutNightForest and CalloutBush.
        /// </summary>
        public static void CalloutForest(TriggerVolume volume)
        {
            SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(
                volume.GetPhysicsObject().Position, Buttons.X, InputAction.Action, "Examine");
        }

        public static void CalloutNightForest(TriggerVolume volume)
        {
            SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(
                volume.GetPhysicsObject().Position, Buttons.X, InputAction.Action, "Examine");
        }
        public static void CalloutBush(TriggerVolume volume)
        {
            SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(
                volume.GetPhysicsObject().Position, Buttons.X, InputAction.Action, "Examine");
        }

        /// <summary>
        /// Sets the flag that hides the jump prompt.
        /// </summary>
        public static void ClearJumpCue(TriggerVolume volume)
        {
            JumpCueCleared = true;
        }

        /// <summary>
        /// Shows the A / Jump prompt only if the cue has not been cleared and the "movement" pack
        /// reports as purchased.
        /// </summary>
        public static void ShowJumpCue(TriggerVolume volume)
        {
            if (!JumpCueCleared && DLCManager.Instance.IsPurchased("movement", true))
            {
                SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.
                ShowButtonCallout(volume.GetPhysicsObject().Position, Buttons.A, InputAction.Jump, "Jump");
            }
        }

        /// <summary>
        /// The volume is disabled, and the EventList check also guards the cutscene, so
        /// "roy_spikes" plays once even if the volume is enabled again. The event is added before
        /// the cutscene starts.
        /// </summary>
        public static void TriggerRoy(TriggerVolume volume)
        {
            volume.Enabled = false;
            if (!SceneManager.Instance.CurrentScene.EventList.Contains(ROY_TRIGGERED_STR))
            {
                SceneManager.Instance.CurrentScene.AddEvent(ROY_TRIGGERED_STR);
                SceneManager.Instance.CurrentScene.NISManager.Play("roy_spikes", null);
            }
        }

        public static void UnlockWallJumpPack(TriggerVolume volume)
        {
            DLCManager.Instance.UnlockPack("walljump");
        }

        /// <summary>
        /// Switches the scene zone only when the player's whole AABB lies inside the zone's box. A
        /// player only partly overlapping the zone keeps the current zone.
        /// </summary>
        public static void ZoneCollide(AABB zoneABB, string zoneName)
        {
            if (zoneABB.Contains(SceneManager.Instance.CurrentScene.Player.GetPhysicsObject().AABB))
            {
                SceneManager.Instance.CurrentScene.SetZone(zoneName);
            }
        }

        /// <summary>
        /// Runs only while "plants" is not unlocked. It disables the volume and plays the shepherd
        /// cutscene, which starts sheep spawning through ShepherdEncounter.SpawnZombieSheep when it
        /// ends. Once "plants" is unlocked, the trigger does nothing.
        /// </summary>
        public static void TriggerShepherdEncounter(TriggerVolume volume)
        {
            if (!DLCManager.Instance.IsUnlocked("plants"))
            {
                volume.Enabled = false;
                SceneManager.Instance.CurrentScene.NISManager.
                Play("shepherd_encounter", ShepherdEncounter.SpawnZombieSheep);
            }
        }
        /// <summary>
        /// Needs "plants" purchased. Sheep spawning is stopped before the defeat cutscene plays,
        /// and AfterShepherdDefeat runs when it ends.
        /// </summary>
        public static void TriggerShepherdDefeat(TriggerVolume volume)
        {
            if (DLCManager.Instance.IsPurchased("plants", false))
            {
                volume.Enabled = false;

                ShepherdEncounter.EndSpawnZombieSheep();

                SceneManager.Instance.CurrentScene.NISManager.
                Play("shepherd_defeat", ShepherdEncounter.AfterShepherdDefeat);
            }

        }

        /// <summary>
        /// Its condition matches ExamineBanWall: the fake ending is done and the ban wall is not
        /// yet cleared. Keep both in step so the prompt shows only when examining will do
        /// something.
        /// </summary>
        public static void CalloutBanWall(TriggerVolume volume)
        {
            if (SceneManager.Instance.CurrentScene.EventList.Contains(FakeEnding.FAKE_ENDING_COMPLETE_STR) &&
                !SceneManager.Instance.CurrentScene.EventList.Contains(BANWALL_COMPLETE_STR))
            {
                SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(
                    volume.GetPhysicsObject().Position, Buttons.X, InputAction.Action, "Examine");
            }
        }
        /// <summary>
        /// Returns true when it opened a message box, false when the ban wall isn't relevant yet or
        /// is already cleared. With "namechange" purchased, the volume is disabled and the welcome
        /// message uses DLCPurchaseEventUtil.PLAYER_NEW_NAME. Otherwise the ban notice shows and
        /// the volume stays enabled, so the player can examine again after buying.
        /// </summary>
        public static bool ExamineBanWall(TriggerVolume volume)
        {
            if (SceneManager.Instance.CurrentScene.EventList.Contains(FakeEnding.FAKE_ENDING_COMPLETE_STR) &&
                !SceneManager.Instance.CurrentScene.EventList.Contains(BANWALL_COMPLETE_STR))
            {
                Scene scene = SceneManager.Instance.CurrentScene;
                if (DLCManager.Instance.IsPurchased("namechange", false))
                {
                    volume.Enabled = false;
                    MessageBoxScreen msgBox = new MessageBoxScreen(
                        "Name: #" + DLCPurchaseEventUtil.PLAYER_NEW_NAME + "#\n" +
                        "Status: #NEW PLAYER#\n\n" +
                        "Welcome, #" + DLCPurchaseEventUtil.PLAYER_NEW_NAME + "#!\n");

                    msgBox.SetInputs(null,
                    new MenuInput(
                        new List<Buttons>() { Buttons.A, Buttons.X, Buttons.Start },
                        new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape },
                        new List<InputAction>() { InputAction.Action, InputAction.Jump },
                        "Okay",
                        msgBox.OnAccept),
                    null);

                    // Only Accepted is hooked here, so a cancel closes the box without clearing
                    // the walls or recording the event, and the volume stays disabled.
                    msgBox.Accepted += new EventHandler<PlayerIndexEventArgs>(msgBox_AcceptedDeactivateBanWall);
                    DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
                }
                else
                {
                    MessageBoxScreen msgBox = new MessageBoxScreen(
                            "Applies To: #Player#\n" +
                            "Status: #BANNED#\n" +
                            "Reason: Let's see you buy your way out of this one! \n\n- Shopkeep\n\n" + 
                            "Time until ban is lifted: #Never#");
                    msgBox.SetInputs(null,
                    new MenuInput(
                        new List<Buttons>() { Buttons.A, Buttons.X, Buttons.Start },
                        new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape },
                        new List<InputAction>() { InputAction.Action, InputAction.Jump },
                        "Okay",
                        msgBox.OnAccept),
                    null);
                    // Accepting the ban notice unlocks the name change pack; cancelling does
                    // nothing.
                    msgBox.Accepted += new EventHandler<PlayerIndexEventArgs>(msgBox_AcceptedUnlockNameChangePack);
                    DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The IsUnlocked check keeps repeated examines from unlocking the same pack again.
        /// </summary>
        static void msgBox_AcceptedUnlockNameChangePack(object sender, PlayerIndexEventArgs e)
        {
            if (!DLCManager.Instance.IsUnlocked("namechange"))
            {
                DLCManager.Instance.UnlockPack("namechange");
            }
        }

        /// <summary>
        /// Removes the ban walls and records BANWALL_COMPLETE_STR. That turns off the ban wall
        /// prompt and examine and turns on the rocks prompt and examine.
        /// </summary>
        static void msgBox_AcceptedDeactivateBanWall(object sender, PlayerIndexEventArgs e)
        {
            SceneManager.Instance.CurrentScene.DeactivateBanWalls();
            SceneManager.Instance.CurrentScene.AddEvent(BANWALL_COMPLETE_STR);
        }

        /// <summary>
        /// Shows the prompt after the ban wall is cleared, and only while the player has no
        /// mattock.
        /// </summary>
        public static void CalloutRocks(TriggerVolume volume)
        {
            if (SceneManager.Instance.CurrentScene.EventList.Contains(BANWALL_COMPLETE_STR) &&
                !SceneManager.Instance.CurrentScene.Player.Inventory.HasMattock)
            {
                SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(
                    volume.GetPhysicsObject().Position, Buttons.X, InputAction.Action, "Examine");
            }
        }
        /// <summary>
        /// Returns true when the note was shown. The rocks event is recorded and the scene's
        /// MattockProp is deactivated as soon as the box is added, not when it is dismissed. The
        /// MenuInput goes in the first slot of SetInputs here, not the second as in the other
        /// notices.
        /// </summary>
        public static bool ExamineRocks(TriggerVolume volume)
        {
            if (SceneManager.Instance.CurrentScene.EventList.Contains(BANWALL_COMPLETE_STR)
                && !SceneManager.Instance.CurrentScene.Player.Inventory.HasMattock)
            {
                MessageBoxScreen msgBox = new MessageBoxScreen(
                    "A note is taped to the rocks:\n\n" +
                    "I've blocked the way forward! And this time I'm not selling you the DLC to help you!\n\n" +
                    "- Shopkeep\n\n" + 
                    "PS: Don't even think of looking for a pickaxe in the caves."
                );
                msgBox.SetInputs(
                    new MenuInput(
                        new List<Buttons>() { Buttons.A, Buttons.X, Buttons.Start },
                        new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape },
                        new List<InputAction>() { InputAction.Action, InputAction.Jump },
                        "Grumble grumble...",
                        msgBox.OnAccept),
                    null,
                    null);

                DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
                SceneManager.Instance.CurrentScene.AddEvent(ROCKS_DISCOVERED_STR);
                SceneManager.Instance.CurrentScene.MattockProp.IsActive = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pushes a player without "seasonpass" back out of the snow volume, harder the deeper they
        /// go.
        /// </summary>
        public static void SnowRejection(TriggerVolume volume)
        {
            if (!DLCManager.Instance.IsPurchased("seasonpass", false))
            {
                Player p = SceneManager.Instance.CurrentScene.Player;
                // Depth is the player's X minus the volume's left edge, so the push grows from the
                // left edge toward the right.
                float distanceInside = p.GetPhysicsObject().Position.X - volume.GetPhysicsObject().AABB.TopLeft.X;

                // 5 is magic number for IceCave, AABB trigger volume length
                float v = MathHelper.Lerp(0.0f, SNOW_REJECTION_SPEED, distanceInside / 5.0f);
                // The result is subtracted from velocity on every call, so the push adds up while
                // the player stays inside. For example, 2.5 units in gives 2.5 / 5 = 0.5, and Lerp
                // gives 0.25 at the default speed of 0.5. Lerp does not clamp, so depths past 5
                // give more than SNOW_REJECTION_SPEED.
                SceneManager.Instance.CurrentScene.Player.GetPhysicsObject().Velocity -=
                    new Vector2(v, 0f);
            }
        }

        /// <summary>
        /// Records the volume in BossTriggerVolume before showing the "Open" prompt.
        /// msgBox_AcceptedStartBossFight relies on this having run.
        /// </summary>
        public static void CalloutBossDoor(TriggerVolume volume)
        {
            BossTriggerVolume = volume;
            SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(
                    volume.GetPhysicsObject().Position, Buttons.X, InputAction.Action, "Open");
        }
        /// <summary>
        /// A player with coins equal to BossFight.NUM_COINS_REQUIRED or more gets a choice.
        /// "Righto" on A, Space or Enter leads to the coin-taking message, and "Not Yet" on X,
        /// Start or Escape cancels with nothing else hooked. A player with fewer coins gets the
        /// same text with one dismiss option and no follow-up.
        /// </summary>
        public static void ActivateBossDoor(TriggerVolume volume)
        {
            int numCoinsRequired = BossFight.NUM_COINS_REQUIRED;
            if (SceneManager.Instance.CurrentScene.Player.Inventory.Coins >= numCoinsRequired)
            {
                MessageBoxScreen msgBox = new MessageBoxScreen(
                "It will cost you at least, oh let's say, #" + numCoinsRequired + " coins# to face me!\n" +
                "- Shopkeep");
                msgBox.SetInputs(
                    new MenuInput(
                        new List<Buttons>() { Buttons.A },
                        new List<Keys>() { Keys.Space, Keys.Enter },
                        new List<InputAction>() { InputAction.Action, InputAction.Jump },
                        "Righto",
                        msgBox.OnAccept),
                    null,
                    new MenuInput(
                        new List<Buttons>() { Buttons.X, Buttons.Start },
                        new List<Keys>() { Keys.Escape },
                        new List<InputAction>() { },
                        "Not Yet",
                        msgBox.OnCancel));
                msgBox.Accepted += new EventHandler<PlayerIndexEventArgs>(msgBox_AcceptedTakeCoins);
                DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
            }
            else
            {
                MessageBoxScreen msgBox = new MessageBoxScreen(
                "It will cost you at least, oh let's say, #" + numCoinsRequired + " coins# to face me!\n" +
                "- Shopkeep");
                msgBox.SetInputs(
                    new MenuInput(
                        new List<Buttons>() { Buttons.A, Buttons.X, Buttons.Start },
                        new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape },
                        new List<InputAction>() { InputAction.Action, InputAction.Jump },
                        "Gah! Fine.",
                        msgBox.OnAccept),
                    null,
                    null);
                DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
            }
        }
        /// <summary>
        /// Second step of the boss door. Accept and Cancel both start the fight, so the player
        /// can't back out once past the first box.
        /// </summary>
        static void msgBox_AcceptedTakeCoins(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen msgBox = new MessageBoxScreen(
                "Perfect! I'll just take those coins now...\n" +
                "Oh, and I think I'll take that pickaxe and your wall jump DLC too. Just to be safe.\n\n" +
                "- Shopkeep");
            msgBox.SetInputs(
                    new MenuInput(
                        new List<Buttons>() { Buttons.A, Buttons.X, Buttons.Start },
                        new List<Keys>() { Keys.Space, Keys.Enter, Keys.Escape },
                        new List<InputAction>() { InputAction.Action, InputAction.Jump },
                        "Let's Do This!",
                        msgBox.OnAccept),
                    null,
                    null);
            msgBox.Accepted += new EventHandler<PlayerIndexEventArgs>(msgBox_AcceptedStartBossFight);
            msgBox.Cancelled += new EventHandler<PlayerIndexEventArgs>(msgBox_AcceptedStartBossFight);
            DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
        }

        /// <summary>
        /// Disables the boss door volume saved by CalloutBossDoor. The game data is saved before
        /// the door locks and the coin drain animation for the player's full coin count. The first
        /// fight plays the full intro and later attempts play the quick one; both end in
        /// BossFight.StartBossFight.
        /// </summary>
        static void msgBox_AcceptedStartBossFight(object sender, PlayerIndexEventArgs e)
        {
            BossTriggerVolume.Enabled = false;
            Scene scene = SceneManager.Instance.CurrentScene;

            // Save
            DLCSaveManager.Instance.SaveGameData();
            
            // Lock the doors
            scene.SetAllDoorLocks(false);

            scene.HUDManager.CoinDisplay.AnimateCoinDrain(scene.Player.Inventory.Coins);

            // Start the fight
            if (!BossFight.StartedBossFightOnce)
            {
                scene.NISManager.Play("boss_fight_start", BossFight.StartBossFight);
            }
            else
            {
                scene.NISManager.Play("boss_fight_start_quick", BossFight.StartBossFight);
            }
        }

        /// <summary>
        /// Passes straight to AwardmentUtil for the died-in-pit awardment.
        /// </summary>
        public static void AwardDiedInPit(TriggerVolume volume)
        {
            AwardmentUtil.AwardDiedInPitAwardment();
        }

    }
}
