/*
 * Shows health as a row of heart icons anchored to the right, one icon per point of the player's
 * max health. ReconstructHUD builds the row from the current scene's player and must run before
 * HandleHealthChanged, which works on the list it creates. HandleMaxHealthChanged simply rebuilds
 * the row. Drawing is skipped while the NIS manager has control, unless it asks for the coin
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HUD;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Core;

namespace DLCLib.HUD
{
    public class HealthDisplay : HUDComponent
    {
        protected static Vector2 DEFAULT_SIZE = new Vector2(400, 64);
        
        protected List<HUDIcon> heartIcons;

        protected Interpolator currentInterpolator;

        public HealthDisplay(HUDManager hudManager)
            : base(hudManager, DEFAULT_SIZE, false)
        {
            // Create our own layout manager because we need to size things uniquely.
            layoutManager = new AlignmentLayoutManager(layoutManager.ClientArea);
        }

        public override void LoadContent()
        {
        }

        public void ReconstructHUD()
        {
            ClearElements();

            heartIcons = new List<HUDIcon>();

            for (int i = 0; i < SceneManager.Instance.CurrentScene.Player.MaxHealth; i++)
            {
                HUDIcon heartIcon = new HUDIcon(new Vector2(64)); // 64 because that's the pixel size of our graphic asset
                heartIcon.Texture = hudManager.SpriteSheet.Texture;
                heartIcon.SourceRectangle = hudManager.SpriteSheet.SourceRectangle("hud_heart");
                // Each heart sits 80 px further left than the one before it, so 64 px icons leave
                // a 16 px gap. For example, heart 2 gets a HorizontalPad of -160.
                AddElement(heartIcon, new AlignmentConstraints() { AlignmentType = Alignment.CenterRight, HorizontalPad = -1*80*i, AllowOutsideSafeArea = true });
                heartIcons.Add(heartIcon);
            }
            
            Layout();
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            if (!SceneManager.Instance.CurrentScene.NISManager.HasControl || SceneManager.Instance.CurrentScene.NISManager.ShowCoinDisplay)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }

        public void HandleMaxHealthChanged(int maxHealth)
        {
            ReconstructHUD();
        }

        public void HandleHealthChanged(int health)
        {
            for (int i = 0; i < heartIcons.Count; ++i)
            {
                // Indices at or past health are dimmed. With 5 hearts and health 3, hearts 3 and 4
                // get the dark translucent tint.
                if (i >= health)
                {
                    heartIcons[i].Tint = new Color(50, 50, 50) * 0.6f;
                }
                else
                {
                    heartIcons[i].Tint = Color.White;
                }
            }

            // A health of 0, or one above the heart count, still updates the tints but skips the
            // pulse. Otherwise the pulsed heart is index health-1, the last one still lit.
            if (health > 0 && health <= heartIcons.Count)
            {
                var icon = heartIcons[health - 1];
                // A pulse that is still running is stopped and every heart's scale is reset, so no
                // heart stays enlarged halfway through a pulse.
                if (currentInterpolator != null)
                {
                    currentInterpolator.Stop();
                    for (int i = 0; i < heartIcons.Count; ++i)
                    {
                        heartIcons[i].ScaleModifier = 1.0f;
                    }
                }
                // The pulse scales the heart from 1.0 to 1.65 over 0.25 s. A second interpolator,
                // started on completion, shrinks it back over 0.5 s. currentInterpolator is
                // reassigned to that second stage so a later change can stop it, and it is set to
                // null at the end.
                currentInterpolator = SceneManager.Instance.CurrentScene.Interpolators.Create(1.0f, 1.65f, 0.25f, InterpolatorScales.Cubic, 
                    (expand) =>
                    {
                        icon.ScaleModifier = expand.Value;
                    },
                    (expandComplete) =>
                    {
                        currentInterpolator = SceneManager.Instance.CurrentScene.Interpolators.Create(1.65f, 1.0f, 0.5f, InterpolatorScales.Cubic, 
                            (contract) =>
                            {
                                icon.ScaleModifier = contract.Value;
                            }, 
                            (complete) =>
                            {
                                currentInterpolator = null;
                            });
                    });
            }
        }
    }
}
