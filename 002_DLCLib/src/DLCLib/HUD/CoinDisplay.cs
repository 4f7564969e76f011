using Core;
using DLCLib.Audio;
using HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;

namespace DLCLib.HUD
{
    /// <summary>
    /// HUD counter showing a coin icon and a number; the number pulses bigger when it changes.
    /// </summary>
    public class CoinDisplay : HUDComponent
    {
        protected static Vector2 DEFAULT_SIZE = new Vector2(250, 64);

        protected SpriteFont font;
        protected HUDIcon coinIcon;
        protected HUDText coinCount;
        protected Interpolator currentInterpolator;

        public CoinDisplay(HUDManager hudManager) 
            : base(hudManager, DEFAULT_SIZE, false)
        {
            // Replaces the base layout manager with a stacking one over the same client area, so
            // the icon and count line up left to right.
            layoutManager = new StackLayoutManager(layoutManager.ClientArea);
        }

        public override void LoadContent()
        {
            font = Singleton<DLCContentManager>.Instance.Load<SpriteFont>(Path.Combine("font", "coinDisplayFont"));

            coinIcon = new HUDIcon(new Vector2(64, 64));
            coinIcon.Texture = hudManager.SpriteSheet.Texture;
            coinIcon.SourceRectangle = hudManager.SpriteSheet.SourceRectangle("hud_coin");

            // Four-character capacity for the count.
            coinCount = new HUDText(font, 4);
            coinCount.Tint = ColorUtil.CoinText;
            coinCount.TextDropShadowColor = ColorUtil.CoinTextShadow;
            coinCount.HasTextDropShadow = true;
            
            AddElement(coinIcon, new AlignmentConstraints { AlignmentType = Alignment.Center });
            AddElement(coinCount, new AlignmentConstraints { AlignmentType = Alignment.Center, HorizontalPad = 15 });
        }

        public void SetCoinTint(Color color)
        {
            coinIcon.Tint = color;
        }

        /// <summary>
        /// Will not draw this component if the NISManager doesn't want to show it
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Only draw if the controls are available and the NIS isn't taking over
            if (!Singleton<SceneManager>.Instance.CurrentScene.NISManager.HasControl || Singleton<SceneManager>.Instance.CurrentScene.NISManager.ShowCoinDisplay)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// Start an animation that drains the number of coins being tracked in our coin display
        /// This does NOT modify the players coin count at all
        /// Purely for visual affect
        /// </summary>
        /// <param name="startNumCoins"></param>
        public void AnimateCoinDrain(int startNumCoins)
        {
            // Interval for a coin drip
            float coinDripInterval = 0.05f;

            // How many coins to drip at a time
            int coinsPerTick = 3;

            // Create another timer to drip coins out
            Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(coinDripInterval, false, (removeCoin) =>
                {
                    // Clamped at 0, so a start below 3 goes straight to 0 and the drain stops.
                    int numCoins = Math.Max(0, startNumCoins - coinsPerTick);
                    HandleCoinChanged(numCoins);

                    DLCAudioManager.Instance.PlaySound("coin_pickup");

                    // Check for final animation iteration
                    if (numCoins > 0)
                    {
                        // Each tick schedules the next one, so 10 coins show 7, 4, 1, 0 across
                        // four ticks, 0.05s apart, with one sound each.
                        AnimateCoinDrain(numCoins);
                    }
                });
        }

        /// <summary>
        /// Called each time the player's Coins have been updated
        /// Handles all animations/changes to the CoinDisplay
        /// </summary>
        /// <param name="numCoins"></param>
        public void HandleCoinChanged(int numCoins)
        {
            coinCount.ClearString();
            coinCount.AppendLong(numCoins);

            // Only one pulse runs at a time; changes during a pulse update the number without
            // restarting the pulse.
            if (currentInterpolator == null)
            {
                // Scale goes 1 to 1.65 over 0.25s, then back to 1 over 0.5s; clearing
                // currentInterpolator only in the last callback lets the next change start a new
                // pulse.
                currentInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(1, 1.65f, 0.25f, InterpolatorScales.Cubic, (expand) =>
                    {
                        coinCount.Scale = new Vector2(expand.Value);
                    }, (expandComplete) =>
                    {
                        Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(1.65f, 1, 0.5f, InterpolatorScales.Cubic,
                            (contract) =>
                            {
                                coinCount.Scale = new Vector2(contract.Value);
                            }, (complete) =>
                            {
                                currentInterpolator = null;
                            });
                    });
            }
        }
    }
}
