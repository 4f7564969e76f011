/*
 * Shows one of three single-frame advertisement images from the campaign sprite sheet as a prop.
 * LoadContent builds the three animations and picks one from the player's purchase state.
 * SetAdMode plays the chosen one through the inherited animation player, and Draw and DrawShadow
 * render only while IsActive is set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using DLCLib.Render;
using SpriteSheetRuntime;
using Core.Input;
using DLCLib.DLC;
using Microsoft.Xna.Framework.Graphics;

namespace DLCLib.World.Props {
    public class Billboard : Prop {

        public enum AdMode { Studio, Pop, Soda }

        protected Animation goingLoudAnim;
        protected Animation popAnim;
        protected Animation sodaAnim;

        protected static Vector2 SIZE = new Vector2(1, 1);

        /// <summary>
        /// Defaults to false, so a new billboard draws neither sprite nor shadow until something
        /// sets this to true.
        /// </summary>
        public Boolean IsActive;

        /// <summary>
        /// The given position has 0.25 subtracted from its Y before it reaches Prop, e.g. (3, 2)
        /// becomes (3, 1.75).
        /// </summary>
        public Billboard(Vector2 position)
            : base(position - new Vector2(0, 0.25f), SIZE) {
        }

        public override void LoadContent() {
            FacingRight = true;

            SpriteSheet campaignObjectSpriteSheet = SceneManager.Instance.CurrentScene.AssetManager.CampaignObjectSpriteSheet;

            goingLoudAnim = new Animation(
                campaignObjectSpriteSheet.Texture,
                new List<Rectangle> {
                                        campaignObjectSpriteSheet.SourceRectangle("billboard_goingloud_0"),
                },
                1f);

            popAnim = new Animation(
                campaignObjectSpriteSheet.Texture,
                new List<Rectangle> {
                                        campaignObjectSpriteSheet.SourceRectangle("billboard_pop_0"),
                },
                1f);

            sodaAnim = new Animation(
                campaignObjectSpriteSheet.Texture,
                new List<Rectangle> {
                                        campaignObjectSpriteSheet.SourceRectangle("billboard_soda_0"),
                },
                1f);

            // Purchases are checked in order: removeads takes precedence over canadian, and with
            // neither the soda ad is shown.
            if (DLCManager.Instance.IsPurchased("removeads", false)) {
                SetAdMode(AdMode.Studio);
            } else if (DLCManager.Instance.IsPurchased("canadian", false)) {
                SetAdMode(AdMode.Pop);
            } else {
                SetAdMode(AdMode.Soda);
            }
        }

        /// <summary>
        /// Plays animations that are only built in LoadContent, so this should only be called after
        /// LoadContent has run.
        /// </summary>
        public void SetAdMode(AdMode mode) {
            switch (mode) {
                case(AdMode.Studio):
                    animPlayer.Play(goingLoudAnim);
                    break;

                case (AdMode.Pop):
                    animPlayer.Play(popAnim);
                    break;

                case (AdMode.Soda):
                    animPlayer.Play(sodaAnim);
                    break;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            if (IsActive) {
                base.Draw(gameTime, spriteBatch);
            }
        }

        public override void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch) {
            if (IsActive) {
                base.DrawShadow(gameTime, spriteBatch);
            }
        }
    }
}
