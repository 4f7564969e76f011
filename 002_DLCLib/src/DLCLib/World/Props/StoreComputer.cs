/*
 * Makes an interactive prop that opens the store screen. It stays hidden and does nothing until
 * the public IsActive flag is set, and its constructor leaves the flag false. While active,
 * touching it shows a button prompt and Activate opens the screen. While inactive, Draw,
 * DrawShadow, OnCollision prompts and Activate all do nothing.
 */
using System;
using System.Collections.Generic;
using DLCDataTypes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DLCLib.Physics;
using DLCLib.Screens;
using DLCLib.Render;
using DLCLib.Input;
using DLCLib.HUD;

namespace DLCLib.World.Props
{
    public class StoreComputer : Prop, IActivatable
    {
        protected static Vector2 SIZE = new Vector2(0.5f, 0.5f);
        protected Animation idleAnim;

        public bool IsActive;

        public StoreComputer(Vector2 position) : base(position, SIZE)
        {
            IsActive = false;
        }

        public override void LoadContent()
        {
            this.FacingRight = true;

            SpriteSheetRuntime.SpriteSheet spriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;
            // The idle loop swaps between two frames every 0.4 seconds.
            idleAnim = new Animation(spriteSheet.Texture, new List<Rectangle>() {
                                                        spriteSheet.SourceRectangle("storecomputer_0"),
                                                        spriteSheet.SourceRectangle("storecomputer_1")
                                                    }, 0.4f);

            animPlayer.Play(idleAnim);
        }

        /// <summary>
        /// Returns true only when the store screen was pushed for the controlling player. When
        /// inactive it returns false and does nothing else.
        /// </summary>
        public bool Activate()
        {
            if (IsActive)
            {
                DLCScreenManager.Instance.AddScreen(new StoreScreen(false), DLCScreenManager.Instance.GetControllingPlayer());
                return true;
            }

            return false;
        }

        public override bool OnCollision(PhysicsObject objA, PhysicsObject objB)
        {
            if (IsActive && (objB.Entity is Player))
            {
                // The prompt is placed 1.5 world units above the prop, because Y decreases upward
                // here. It is shown again on every frame of contact.
                Vector2 pos = objA.Position - new Vector2(0, 1.5f);
                SceneManager.Instance.CurrentScene.HUDManager.CalloutHUD.ShowButtonCallout(pos, Buttons.X, InputAction.Action, "Open Digital Store");
            }

            // Collision handling carries on to the base Prop whatever the active state.
            return base.OnCollision(objA, objB);
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            if (IsActive)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }

        public override void DrawShadow(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            if (IsActive)
            {
                base.DrawShadow(gameTime, spriteBatch);
            }
        }
    }
}
