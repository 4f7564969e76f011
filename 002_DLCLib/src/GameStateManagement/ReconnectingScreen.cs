/*
 * A message box that changes its text on a timer and accepts itself when the timer ends.
 * LoadContent creates an interpolator from numTicks, the span 0 to TotalTime, a per-step callback
 * and an end callback. On each step, the OnTick subscribers supply the new text for that step's
 * tick number and the layout is redone. When the interpolator ends, OnAccept runs as if the player
 * had accepted. Update advances the interpolators by frame time after the base update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Core;
using Tweaker;
using  DLCLib; 

namespace GameStateManagement
{
    public class ReconnectingScreen : MessageBoxScreen
    {
        protected InterpolatorCollection interpolators;

        /// <summary>
        /// With several subscribers, the multicast call returns the result of the last handler
        /// invoked.
        /// </summary>
        public delegate string GetMessageForTick( int tickNum );
        GetMessageForTick tickHandlers;
        public event GetMessageForTick OnTick
        {

            add
            {
                // Retries until no other thread has changed tickHandlers between the read and the
                // swap, so concurrent subscribers are never lost.
                GetMessageForTick current, changed;
                do
                {
                    current = tickHandlers;
                    changed = (GetMessageForTick)Delegate.Combine(current, value);
                } while (System.Threading.Interlocked.CompareExchange<GetMessageForTick>(ref (tickHandlers), changed, current) != current);
            }

            remove
            {
                GetMessageForTick current, changed;
                do
                {
                    current = tickHandlers;
                    changed = (GetMessageForTick)Delegate.Remove(current, value);
                } while (System.Threading.Interlocked.CompareExchange<GetMessageForTick>(ref (tickHandlers), changed, current) != current);
            }
        }


        /// <summary>
        /// Length of the countdown in seconds. It is read once in LoadContent, so it must be set
        /// before then to take effect.
        /// </summary>
        public float TotalTime = 10.0f;
        protected int numTicks;

        public ReconnectingScreen(string message, int numTicks ) : base(message)
        {
            interpolators = new InterpolatorCollection();
            this.numTicks = numTicks;
            // Transition-off time is a single 60 Hz frame, so the box disappears almost
            // immediately after accepting.
            TransitionOffTime = TimeSpan.FromSeconds(1 / 60.0 );
        }

        public override void LoadContent()
        {
            base.LoadContent();

            inputPanel.Visible = false;

            interpolators.Create(numTicks, 0.0f, TotalTime, (step) =>
                {
                    // With no subscriber, the text stays as given but the layout is still
                    // refreshed. step.Value is truncated to an int to give the tick number.
                    if (tickHandlers != null)
                        SetData( tickHandlers((int)step.Value) );
                    container.Layout();
                },
                (end) =>
                {
                    // Accepts for the screen's controlling player, falling back to the manager's
                    // controlling player and then PlayerIndex.One.
                    OnAccept(ControllingPlayer ?? ScreenManager.Instance.GetControllingPlayer() ?? PlayerIndex.One);
                });
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            interpolators.Update(dt);
        }
    }
}
