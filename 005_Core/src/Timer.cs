namespace Core
{
    using System;

    /// <summary>
    /// Calls an action after a length of time, once or repeatedly. Pooled by TimerCollection,
    /// so Reset sets every field.
    /// </summary>
    public sealed class Timer
    {
        private float tickLength;
        private float elapsed;
        private bool repeats;
        private Action<Timer> tick;

        public bool IsActive { get; private set; }

        public void Reset(float tickLength, bool repeats, Action<Timer> tick)
        {
            this.tickLength = tickLength;
            this.repeats = repeats;
            this.tick = tick;
            this.elapsed = 0f;
            this.IsActive = true;
        }

        /// <summary>
        /// Stops without another tick.
        /// </summary>
        public void Stop()
        {
            IsActive = false;
        }

        public void Update(float dt)
        {
            if (!IsActive)
                return;

            elapsed += dt;
            if (elapsed >= tickLength)
            {
                elapsed -= tickLength;
                // A one-shot timer is done before its action runs, so the action may start others.
                if (!repeats)
                    IsActive = false;
                tick(this);
            }
        }
    }
}
