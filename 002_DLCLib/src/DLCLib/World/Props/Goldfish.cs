/*
 * An examinable goldfish prop. SpawnGoldfish creates one at the "goldfish" locator, but only when
 * the scene has none yet, and records it on the scene. While the player touches it, a button
 * callout invites an examine. Activate, from IActivatable, opens a message box for the controlling
 * player.
 */
using DLCLib.HUD;
using DLCLib.Input;
using DLCLib.Physics;
using DLCLib.Render;
using DLCLib.Screens;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using System;
using System.Collections.Generic;

namespace DLCLib.World.Props
{
    public class Goldfish : Prop, IActivatable
    {
        protected Animation idleAnim;

        protected static Vector2 SIZE = new Vector2(0.5f);

        public Goldfish(Vector2 position)
            :base(position, SIZE)
        {
            
        }

        public override void LoadContent()
        {
            FacingRight = true;
            SpriteSheet bos = Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.BaseObjectSpriteSheet;
            // Seven frames at 0.4 each make a 2.8-unit loop.
            idleAnim = new Animation(bos.Texture, new List<Rectangle>()
            {
                bos.SourceRectangle("goldfish_0"),
                bos.SourceRectangle("goldfish_1"),
                bos.SourceRectangle("goldfish_2"),
                bos.SourceRectangle("goldfish_3"),
                bos.SourceRectangle("goldfish_4"),
                bos.SourceRectangle("goldfish_5"),
                bos.SourceRectangle("goldfish_6")
            },
            0.4f);

            animPlayer.Play(idleAnim);
        }

        public bool Activate()
        {
            MessageBoxScreen goldfishMessage = new MessageBoxScreen("It's a goldfish. \n\nYou tap the glass, but the fish is oblivious. Whatever it does, it's doing it now. \n\nDisappointing.");
            goldfishMessage.SetInputs(null,
                new MenuInput(
                    new List<Buttons>()
                    {Buttons.A, Buttons.B, Buttons.Back, },
                    new List<Keys>()
                    {Keys.Space, Keys.Enter, Keys.Escape },
                    new List<InputAction>() { InputAction.Action, InputAction.Jump },
                    "Okay...",
                    goldfishMessage.OnAccept),
                null);
            DLCScreenManager.Instance.AddScreen(goldfishMessage, DLCScreenManager.Instance.GetControllingPlayer());

            // Returns true unconditionally once the message box has been queued.
            return true;
        }

        public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            if (objB.Entity is Player)
            {
                // The callout is offset 1.5 units in Y from the goldfish's physics position. It is
                // requested again on every collision call with the player.
                Vector2 pos = objA.Position - new Vector2(0f, 1.5f);
                Core.Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(pos, Buttons.X, InputAction.Action, "Examine");
            }
            // The base result is returned, so showing the callout does not change how the
            // collision resolves.
            return base.OnCollision(objA, objB);
        }

        public static void SpawnGoldfish()
        {
            Scene scene = Core.Singleton<SceneManager>.Instance.CurrentScene;
            // This check makes repeated calls create at most one goldfish per scene.
            if (scene.Goldfish == null)
            {
                Vector2 position;
                // The boolean result is ignored; only the out position is used.
                scene.LocatorManager.GetPosition("goldfish", out position);
                Goldfish goldfish = new Goldfish(position);
                // Content is loaded before the goldfish is added to the scene, so its idle
                // animation is already playing.
                goldfish.LoadContent();
                scene.Goldfish = goldfish;
                scene.AddToScene(goldfish);
            }
        }
    }
}
