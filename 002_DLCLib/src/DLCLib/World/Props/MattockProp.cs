/*
 * Shows a pickaxe hanging on a hook and answers the player's examination of it. IsActive picks
 * both the sprite (the pickaxe or the empty hook) and the message Activate shows. Its setter plays
 * an animation at once, so it needs LoadContent to have built both animations first, and
 * LoadContent ends by setting it true. While the player touches the prop, OnCollision shows an
 * "Examine" callout, and Activate opens a message box through DLCScreenManager in either state.
 */
using System;
using Core;
using DLCLib;
using DLCLib.Physics;
using DLCLib.Render; 
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using DLCLib.Audio;
using DLCLib.Screens;
using DLCLib.Input;

namespace DLCLib.World.Props
{
    // A pickaxe on a wall. It provides the cave where all the rocks are with some pizazz.
    public class MattockProp : Prop, IActivatable
    {
        protected static Vector2 SIZE = new Vector2(2, 2);

        protected Animation idleAnim;
        protected Animation emptyAnim;

        protected bool isActive;
        /// <summary>
        /// Setting this swaps the displayed sprite immediately, so it must not be set before
        /// LoadContent.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return isActive;
            }

            set
            {
                isActive = value;

                if (isActive)
                {
                    animPlayer.Play(idleAnim);
                }
                else
                {
                    animPlayer.Play(emptyAnim);
                }
            }
        }
            
        public MattockProp(Vector2 position)
        : base(position, SIZE)
        { }

        public override void LoadContent()
        {
            FacingRight = true;

            var sheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;

            // Both animations are single frames, so their 0.4-second frame time has no visible
            // effect.
            idleAnim = new Animation(sheet.Texture, new List<Rectangle>
            {
                sheet.SourceRectangle("mattock_prop")
            }, 0.4f);
            emptyAnim = new Animation(sheet.Texture, new List<Rectangle>
            {
                sheet.SourceRectangle("mattock_prop_empty")
            }, 0.4f);

            // Starts with the pickaxe on the hook, until the rocks' note takes it away.
            IsActive = true;
        }

        /// <summary>
        /// This always returns true, because examining the hook is accepted whether or not the
        /// pickaxe is present.
        /// </summary>
        public bool Activate()
        {
            // While the pickaxe hangs here, the message only hints at it and takes nothing.
            if (IsActive)
            {
				var quote = new GameStateManagement.MessageBoxScreen("A pickaxe hangs on the wall. It would probably take care of those nearby rocks. I can't just take it though. That would be rude!\n\nMaybe later...");
				quote.SetInputs(null, new MenuInput(
					new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back },
					new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape },
					new List<InputAction> { InputAction.Action, InputAction.Jump },
					"Okay",
					quote.OnAccept),
				null);
				DLCScreenManager.Instance.AddScreen(quote,DLCScreenManager.Instance.GetControllingPlayer());
            }
            else
            {
				// Once IsActive is false, the message points the player toward finding where the
				// pickaxe went.
				var quote = new GameStateManagement.MessageBoxScreen("This hook looks like the perfect place to store a pickaxe, yet there's nothing here!\n\nI should see if anyone nearby knows where it went.");
                quote.SetInputs(new MenuInput(
                    new List<Buttons> { Buttons.A, Buttons.B, Buttons.Back },
                    new List<Keys> { Keys.Space, Keys.Enter, Keys.Escape },
                    new List<InputAction> { InputAction.Action, InputAction.Jump },
                    "Good plan self!",
                    quote.OnAccept),
                null, null);
                DLCScreenManager.Instance.AddScreen(quote, DLCScreenManager.Instance.GetControllingPlayer());
            }
            return true;
        }

        public override bool OnCollision (PhysicsObject objA, PhysicsObject objB)
		{
			// The callout appears on every collision with the player, whatever the state, 0.75
			// units above the prop.
			if (objB.Entity is Player) {
                var calloutPosition = objA.Position - new Vector2 (0, 0.75f);
				Singleton<SceneManager>.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout (calloutPosition, Buttons.X, InputAction.Action, "Examine");
			}

			return base.OnCollision (objA, objB);
		}
    }
}
