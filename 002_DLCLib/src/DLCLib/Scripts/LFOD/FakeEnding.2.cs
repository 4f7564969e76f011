/*
 * Stages a fake connection failure once the fake ending finishes. OnFakeEndingComplete records the
 * completion event, pauses the music, sends the player back to spawn with the checkpoint cleared,
 * applies the world changes and opens the first dialog. Each dialog's Accepted handler builds and
 * pushes the next one in this order: lost-connection box, reconnect countdown, timeout box, second
 * countdown, queue-position countdown, connected box. Accepting the last box fades the world back
 * in, unlocks the finishedworld pack and restarts the music. SuppressMusicChanges stays true for
 * the whole chain and is cleared only at its end.
 */
using DLCLib.Screens;
using GameStateManagement;
using DLCLib.Input;
using System.Collections.Generic;

namespace DLCLib.Scripts.LFOD
{
    public class FakeEnding
    {
        /// <summary>
        /// Event name added to the scene when the fake ending finishes.
        /// </summary>
        public static readonly string FAKE_ENDING_COMPLETE_STR = "fake_ending_complete";

        /// <summary>
        /// Holds only the world changes: the shopkeep moves to a holding locator, and the store
        /// computers and billboards are switched on. They are kept apart from the dialog chain, so
        /// this can be called on its own.
        /// </summary>
        public static void SetupAfterFakeEnding()
        {
            Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;

            Character.NPC shopkeep = scene.NPCManager.GetNPCByName("shopkeep");
            shopkeep.Teleport(scene.LocatorManager.GetPosition("loc_npc_holding"));

            scene.ActivateStoreComputers();
            scene.ActivateBillboards();
        }

        public static void OnFakeEndingComplete()
        {
            // The event is recorded before any other step.
            Core.Singleton<SceneManager>.Instance.CurrentScene.AddEvent(FAKE_ENDING_COMPLETE_STR);

            Core.Singleton<Audio.MusicPlayer>.Instance.PauseMusic();

            // Blocks scene music changes until msgBox3_Accepted clears the flag and resumes
            // playback.
            Core.Singleton<SceneManager>.Instance.CurrentScene.SuppressMusicChanges = true;

            Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;
            scene.Player.Teleport(scene.LocatorManager.GetPosition("spawn"));

            // Cleared after the teleport to spawn, leaving no saved checkpoint.
            scene.CheckpointManager.ClearCheckpoint();

            scene.ActivateBanWalls();

            SetupAfterFakeEnding();

            MessageBoxScreen msgBox = new MessageBoxScreen("Error 3007: Lost Connection To Server.");
            // Only the middle input slot is filled. A, X or Start on a pad, Space, Enter or Escape
            // on a keyboard, or the Action or Jump actions all choose "Retry", which calls the
            // box's own OnAccept.
            msgBox.SetInputs(
                null,
                new MenuInput(
                    new List<Microsoft.Xna.Framework.Input.Buttons>() { Microsoft.Xna.Framework.Input.Buttons.A, Microsoft.Xna.Framework.Input.Buttons.X, Microsoft.Xna.Framework.Input.Buttons.Start },
                    new List<Microsoft.Xna.Framework.Input.Keys>() { Microsoft.Xna.Framework.Input.Keys.Space, Microsoft.Xna.Framework.Input.Keys.Enter, Microsoft.Xna.Framework.Input.Keys.Escape },
                    new List<InputAction>() { InputAction.Action, InputAction.Jump },
                    "Retry",
                    msgBox.OnAccept
                ),
                null
            );
            // This subscription is what moves the chain forward; without it the lost-connection
            // box would be the last screen.
            msgBox.Accepted += new System.EventHandler<PlayerIndexEventArgs>(msgBox_Accepted);
            DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
        }

        /// <summary>
        /// First retry: a reconnect countdown built with 10, with all three input slots null. It
        /// leads on only through its Accepted event.
        /// </summary>
        static void msgBox_Accepted(object sender, PlayerIndexEventArgs e)
        {
            ReconnectingScreen reconnectingScreen = new ReconnectingScreen("Reconnecting to server... ", 10);
            reconnectingScreen.SetInputs(null, null, null);
            reconnectingScreen.Accepted += new System.EventHandler<PlayerIndexEventArgs>(reconnectingScreen_Accepted);
            // Supplies the text for each tick. For example, tick 3 shows "Reconnecting to
            // server... 3".
            reconnectingScreen.OnTick += new ReconnectingScreen.GetMessageForTick((int ticknum) =>
            {
                return "Reconnecting to server... " + ticknum;               
            });
            DLCScreenManager.Instance.AddScreen(reconnectingScreen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        /// <summary>
        /// Reached when the first countdown accepts. It shows a timeout box whose "RETRY" choice
        /// uses the same buttons, keys and actions as the first box.
        /// </summary>
        static void reconnectingScreen_Accepted(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen msgBox = new MessageBoxScreen("No response from server. \n(ERR_TIMEOUT)");
            msgBox.SetInputs(
                null,
                new MenuInput(
                    new List<Microsoft.Xna.Framework.Input.Buttons>() { Microsoft.Xna.Framework.Input.Buttons.A, Microsoft.Xna.Framework.Input.Buttons.X, Microsoft.Xna.Framework.Input.Buttons.Start },
                    new List<Microsoft.Xna.Framework.Input.Keys>() { Microsoft.Xna.Framework.Input.Keys.Space, Microsoft.Xna.Framework.Input.Keys.Enter, Microsoft.Xna.Framework.Input.Keys.Escape },
                    new List<InputAction>() { InputAction.Action, InputAction.Jump },
                    "RETRY",
                    msgBox.OnAccept
                ),
                null
            );
            msgBox.Accepted += new System.EventHandler<PlayerIndexEventArgs>(msgBox2_Accepted);
            DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
        }

        /// <summary>
        /// Second countdown, the same as the first except for "again..." in its text. Its Accepted
        /// handler opens the queue screen.
        /// </summary>
        static void msgBox2_Accepted(object sender, PlayerIndexEventArgs e)
        {
            ReconnectingScreen reconnectingScreen = new ReconnectingScreen("Reconnecting to server... again... ", 10);
            reconnectingScreen.SetInputs(null, null, null);
            reconnectingScreen.Accepted += new System.EventHandler<PlayerIndexEventArgs>(reconnectingScreen2_Accepted);
            reconnectingScreen.OnTick += new ReconnectingScreen.GetMessageForTick((int ticknum) =>
            {
                return "Reconnecting to server... again... " + ticknum;
            });
            DLCScreenManager.Instance.AddScreen(reconnectingScreen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        /// <summary>
        /// Third countdown, built with 20 and with TotalTime set to 15. Its tick text reports a
        /// queue position computed from the tick number.
        /// </summary>
        static void reconnectingScreen2_Accepted(object sender, PlayerIndexEventArgs e)
        {
            ReconnectingScreen reconnectingScreen = new ReconnectingScreen("Waiting for available slot. Position in queue: ", 20);
            reconnectingScreen.TotalTime = 15;
            reconnectingScreen.SetInputs(null, null, null);
            reconnectingScreen.Accepted += new System.EventHandler<PlayerIndexEventArgs>(reconnectingScreen3_Accepted);
            reconnectingScreen.OnTick += new ReconnectingScreen.GetMessageForTick((int ticknum) =>
            {
                // The position is 1.2 raised to a tick-dependent power, truncated, minus 7. It
                // rises, falls, holds and then grows: tick 0 gives 1.2^12≈8.9, so 8−7=1; tick 6
                // gives 1.2^18≈26.6, so 19; tick 7 gives 1.2^17≈22.2, so 15; ticks 10 to 14 give
                // 1.2^14≈12.8, so 5; tick 15 gives 1.2^15≈15.4, so 8.
                int positionInQueue = 0;
                if (ticknum > 14)
                {
                    positionInQueue = (int)System.Math.Pow(1.2, ticknum);
                }
                else if (ticknum > 10)
                {
                    positionInQueue = (int)System.Math.Pow(1.2, 14);
                }
                else if (ticknum > 6)
                {
                    positionInQueue = (int)System.Math.Pow(1.2, 14 + (10-ticknum));
                }
                else
                {
                    positionInQueue = (int)System.Math.Pow(1.2, ticknum + 12);
                }
                positionInQueue -= 7;
                return "Waiting for available slot. Position in queue: " + positionInQueue;
            });
            DLCScreenManager.Instance.AddScreen(reconnectingScreen, DLCScreenManager.Instance.GetControllingPlayer());
        }

        /// <summary>
        /// Last box of the chain. Unlike the earlier boxes, its accept input sits in the first
        /// slot, labelled "about bloody time!".
        /// </summary>
        static void reconnectingScreen3_Accepted(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen msgBox = new MessageBoxScreen("Connected to server!");
            msgBox.SetInputs(
                new MenuInput(
                    new List<Microsoft.Xna.Framework.Input.Buttons>() { Microsoft.Xna.Framework.Input.Buttons.A, Microsoft.Xna.Framework.Input.Buttons.X, Microsoft.Xna.Framework.Input.Buttons.Start },
                    new List<Microsoft.Xna.Framework.Input.Keys>() { Microsoft.Xna.Framework.Input.Keys.Space, Microsoft.Xna.Framework.Input.Keys.Enter, Microsoft.Xna.Framework.Input.Keys.Escape },
                    new List<InputAction>() { InputAction.Action, InputAction.Jump },
                    "about bloody time!",
                    msgBox.OnAccept
                ),
                null,
                null
            );
            msgBox.Accepted += new System.EventHandler<PlayerIndexEventArgs>(msgBox3_Accepted);
            DLCScreenManager.Instance.AddScreen(msgBox, DLCScreenManager.Instance.GetControllingPlayer());
        }

        static void msgBox3_Accepted(object sender, PlayerIndexEventArgs e)
        {
            // Fades from black to transparent over 3 seconds to show the world again.
            Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.FadeScreen(Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Color.Transparent, 3.0f);

            // The check skips UnlockPack when the pack is already unlocked.
            if (!Core.Singleton<DLC.DLCManager>.Instance.IsUnlocked("finishedworld"))
            {
                Core.Singleton<DLC.DLCManager>.Instance.UnlockPack("finishedworld");
            }

            System.GC.Collect();
            // Lifts the suppression set in OnFakeEndingComplete. Then the General track is chosen
            // and the music paused there is resumed.
            Core.Singleton<SceneManager>.Instance.CurrentScene.SuppressMusicChanges = false;

            Core.Singleton<Audio.MusicPlayer>.Instance.PlayNormalMusic(Audio.MusicPlayer.MusicTypeEnum.General);
            Core.Singleton<Audio.MusicPlayer>.Instance.ResumeMusic();
        }
    }
}
