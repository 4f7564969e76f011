/*
 * A staged fake server failure played after the fake ending, built as a chain of screens where
 * each screen's Accepted handler pushes the next one. OnFakeEndingComplete records the completion
 * event, pauses music, sends the player back to spawn, raises the ban walls, resets the shopkeeper
 * and store, and shows an error box. The chain then goes: error box, first reconnect countdown,
 * timeout box, second countdown, queue countdown, connected box. The last handler fades in,
 * unlocks the finishedworld pack and restores the music that was paused at the start.
 */
using System;
using System.Collections.Generic;
using Core;
using DLCLib.DLC;
using GameStateManagement;
using DLCLib.Audio;
using DLCLib.Character;
using DLCLib.Screens;
using DLCLib.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DLCLib.Scripts.LFOD
{
    public class FakeEnding
    {
        /// <summary>
        /// Added to the scene's event list by OnFakeEndingComplete so that other code can check
        /// whether the fake ending has finished.
        /// </summary>
        public static readonly string FAKE_ENDING_COMPLETE_STR = "fake_ending_complete";

        public FakeEnding() { }

        // moves the shopkeeper to his holding spot and restores the store
        public static void SetupAfterFakeEnding()
        {
            Scene s = Singleton<SceneManager>.Instance.CurrentScene;
            NPC shopkeep = s.NPCManager.GetNPCByName("shopkeep");
            shopkeep.Teleport(s.LocatorManager.GetPosition("loc_npc_holding"));

            // restore computers
            s.ActivateStoreComputers();

            // restore billboards
            s.ActivateBillboards();
        }


        public static void OnFakeEndingComplete()
        {
            // The event is recorded before anything else in the sequence.
            Singleton<SceneManager>.Instance.CurrentScene.AddEvent(FAKE_ENDING_COMPLETE_STR);
            Singleton<MusicPlayer>.Instance.PauseMusic();
            // Music changes stay suppressed for the whole chain until msgBox3_Accepted clears this
            // flag.
            Singleton<SceneManager>.Instance.CurrentScene.SuppressMusicChanges = true;
            Scene scene = Singleton<SceneManager>.Instance.CurrentScene;

            // teleport player to the beginning.
            scene.Player.Teleport(scene.LocatorManager.GetPosition("spawn"));
            // The checkpoint is cleared after the teleport to spawn.
            scene.CheckpointManager.ClearCheckpoint();

            // kick everyone out of the store
            scene.ActivateBanWalls();

            // move the shopkeeper to his holding spot.
            SetupAfterFakeEnding();


            // show a fake connection error
            MessageBoxScreen msgBox = new MessageBoxScreen(
                  @"Error 3007: Lost Connection To Server.");

            // Only the middle slot is set. B, Back and Escape also call OnAccept, so every input
            // moves the chain forward and none of them cancels.
            msgBox.SetInputs(
                null,
                new MenuInput(new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back, },
                              new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape },
                              new List<InputAction> { InputAction.Action, InputAction.Jump },
                              "Retry", msgBox.OnAccept),
                null
             );

            // The Accepted event is the only link to the next step.
            msgBox.Accepted += msgBox_Accepted;

            DLCScreenManager.Instance.AddScreen(
                msgBox, DLCScreenManager.Instance.GetControllingPlayer());
        }





        private static void msgBox_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // retry starts a fake reconnect countdown
            ReconnectingScreen reconnectingScreen = new ReconnectingScreen(
                    "Reconnecting to server... ", 10);

            // thus no controls.
            reconnectingScreen.SetInputs(null,null,null);

            // Because the screen has no inputs, its Accepted event is the only way the chain
            // continues.
            reconnectingScreen.Accepted += new System.EventHandler<PlayerIndexEventArgs>(reconnectingScreen_Accepted);

            // The delegate receives the tick number and returns the full text shown for that tick.
            reconnectingScreen.OnTick += new ReconnectingScreen.GetMessageForTick((int ticknum) =>
            { return string.Format("Reconnecting to server... {0}", ticknum); });

            DLCScreenManager.Instance.AddScreen(reconnectingScreen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        private static void reconnectingScreen_Accepted(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen msgBox = new MessageBoxScreen(
                  @"No response from server. " + '\n' + @"(ERR_TIMEOUT)");

            // Same input setup as the first box: every listed button and key accepts.
            msgBox.SetInputs(
                null,
                new MenuInput(new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back, },
                              new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape },
                              new List<InputAction> { InputAction.Action, InputAction.Jump },
                              "RETRY", msgBox.OnAccept),
                null
             );

            msgBox.Accepted += msgBox2_Accepted;

            DLCScreenManager.Instance.AddScreen(
                msgBox, DLCScreenManager.Instance.GetControllingPlayer());
        }






        private static void msgBox2_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // second fake reconnect countdown
            ReconnectingScreen reconnectingScreen = new ReconnectingScreen(
                    "Reconnecting to server... again... ", 10);

            // Same input setup as the first countdown: there are no controls, so only Accepted
            // moves on.
            reconnectingScreen.SetInputs(null, null, null);

            reconnectingScreen.Accepted += new System.EventHandler<PlayerIndexEventArgs>(reconnectingScreen2_Accepted);

            reconnectingScreen.OnTick += new ReconnectingScreen.GetMessageForTick((int ticknum) =>
            { return string.Format("Reconnecting to server... again... {0}", ticknum); });

            DLCScreenManager.Instance.AddScreen(reconnectingScreen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        private static void reconnectingScreen2_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // fake queue: the tick number is turned into a queue position
            ReconnectingScreen reconnectingScreen = new ReconnectingScreen(
                    "Waiting for available slot. Position in queue: ", 20);

            // TotalTime is set explicitly to 15 for this countdown only.
            reconnectingScreen.TotalTime = 15f;

            reconnectingScreen.SetInputs(null, null, null);

            reconnectingScreen.Accepted += new System.EventHandler<PlayerIndexEventArgs>(reconnectingScreen3_Accepted);

            reconnectingScreen.OnTick += new ReconnectingScreen.GetMessageForTick((int ticknum) => 
            {

                // Piecewise powers of 1.2, cast to int by truncation. Ticks 0 to 6 use
                // 1.2^(tick+12), ticks 7 to 10 use 1.2^(24-tick), ticks 11 to 14 use 1.2^14, and
                // ticks above 14 use 1.2^tick.
                int queuePosition = 0;
                if (ticknum > 14)
                {
                    queuePosition = (int)Math.Pow(1.2, ticknum);
                }
                else if (ticknum > 10)
                {
                    queuePosition = (int)Math.Pow(1.2, 14);
                }
                else if (ticknum > 6)
                {
                    queuePosition = (int)Math.Pow(1.2, 14 + (10 - ticknum));
                }
                else
                {
                    queuePosition = (int)Math.Pow(1.2, ticknum+12);
                }

               
               // After the subtraction: tick 0 gives 8-7=1, tick 6 gives 26-7=19, tick 10 and
               // ticks 11 to 14 give 12-7=5, tick 15 gives 8 and tick 20 gives 31.
               queuePosition = queuePosition - 7;

                return string.Format("Waiting for available slot. Position in queue: {0}", queuePosition); }
            );

            DLCScreenManager.Instance.AddScreen(reconnectingScreen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        private static void reconnectingScreen3_Accepted(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen msgBox = new MessageBoxScreen(
                  @"Connected to server!");

            // Unlike the earlier boxes, the accept input sits in the first slot and the other two
            // slots are null.
            msgBox.SetInputs(
                new MenuInput(new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back, },
                              new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape },
                              new List<InputAction> { InputAction.Action, InputAction.Jump },
                              "about bloody time!", msgBox.OnAccept)
                , null,
                null
             );

            msgBox.Accepted += msgBox3_Accepted;

            DLCScreenManager.Instance.AddScreen(
                msgBox, DLCScreenManager.Instance.GetControllingPlayer());

        }

        private static void msgBox3_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // unlocks the pack and transitions to it.
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.FadeScreen(Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Color.Transparent, 3.0f);

            // The check skips the unlock if the pack is already unlocked, so replaying the
            // sequence does not unlock it twice.
            if (!Singleton<DLCManager>.Instance.IsUnlocked("finishedworld"))
            {
                Singleton<DLCManager>.Instance.UnlockPack("finishedworld");
            }

            // Forces a garbage collection after the unlock.
            GC.Collect();

            // Suppression is lifted first, then General music is chosen and the pause set in
            // OnFakeEndingComplete is lifted.
            Singleton<SceneManager>.Instance.CurrentScene.SuppressMusicChanges = false;
            Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.General);
            Singleton<MusicPlayer>.Instance.ResumeMusic();
        }
    }
}
