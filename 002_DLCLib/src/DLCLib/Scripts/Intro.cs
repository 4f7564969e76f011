/*
 * Callback for the end of the intro sequence. It queues a welcome message box for the controlling
 * player, whose single "Okay" choice closes it through OnAccept. It then sets the shopkeep's
 * conversation to "intro" and starts the general music track.
 */
using DLCLib.Audio;
using DLCLib.Character;
using DLCLib.Input;
using DLCLib.Screens;
using GameStateManagement;
using System;
using System.Collections.Generic;

namespace DLCLib.Scripts
{
    public class Intro
    {
        public static void OnIntroNISComplete()
        {
            MessageBoxScreen welcomeMessage = new MessageBoxScreen("Welcome to DLC Quest! You might notice some missing features, like animation, sound, and moving to the left.\n \nNothing a little DLC can't solve! Talk to the shopkeep!");
            // The choice is passed as the middle argument with null on both sides. Its inputs
            // include A, B, Back, Escape and the Action and Jump actions, so confirm and cancel
            // presses both dismiss the box.
            welcomeMessage.SetInputs(null,
                new MenuInput(
                    new List<Microsoft.Xna.Framework.Input.Buttons>()
                    {Microsoft.Xna.Framework.Input.Buttons.A, Microsoft.Xna.Framework.Input.Buttons.B, Microsoft.Xna.Framework.Input.Buttons.Back, },
                    new List<Microsoft.Xna.Framework.Input.Keys>()
                    {Microsoft.Xna.Framework.Input.Keys.Space, Microsoft.Xna.Framework.Input.Keys.Enter, Microsoft.Xna.Framework.Input.Keys.Escape },
                    new List<InputAction>(){InputAction.Action, InputAction.Jump},
                    "Okay",
                    welcomeMessage.OnAccept),
                    null);
            DLCScreenManager.Instance.AddScreen(welcomeMessage, DLCScreenManager.Instance.GetControllingPlayer());

            // The current scene must contain an NPC named "shopkeep", since the result is used
            // directly.
            NPC shopkeep = Core.Singleton<SceneManager>.Instance.CurrentScene.NPCManager.GetNPCByName("shopkeep");
            shopkeep.SetCurrentConversation("intro");
            Core.Singleton<MusicPlayer>.Instance.PlayNormalMusic(MusicPlayer.MusicTypeEnum.General);
        }
    }
}
