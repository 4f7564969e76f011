/*
 * Manages a reusable pool of Timer objects, which the pool judges by IsActive. Create hands out a
 * reset timer, and Update advances every valid one, then calls CleanUp. Both methods lock the
 * pool.
 */
using Microsoft.Xna.Framework;
using System;

namespace Core
{
    public sealed class TimerCollection
    {
        private readonly Pool<Timer> timers = new Pool<Timer>(10, (t) => t.IsActive);

        public Timer Create(float tickLength, bool repeats, Action<Timer> tick)
        {
            // Bad arguments fail here, before any timer is taken from the pool.
            if (tickLength <= 0)
                throw new ArgumentException("tickLength must be greater than zero.");

            if (tick == null)
                throw new ArgumentNullException("tick");

            lock (timers)
            {
                var timer = timers.New();
                timer.Reset(tickLength, repeats, tick);
                return timer;
            }

        }

        public void Update(float dt)
        {
            int i;
            lock (timers)
            {
                for (i = 0; i < timers.ValidCount; i++)
                    timers[i].Update(dt);

                // CleanUp runs only after every valid timer has been updated in this pass.
                timers.CleanUp();
            }
        }
    }
};
