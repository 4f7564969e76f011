namespace Core
{
    using System;

    /// <summary>
    /// Moves a value from a start to an end over a length of time. Pooled by
    /// InterpolatorCollection, so Reset sets every field.
    /// </summary>
    public sealed class Interpolator
    {
        private float start;
        private float end;
        private float length;
        private float elapsed;
        private InterpolatorScaleDelegate scale;
        private Action<Interpolator> step;
        private Action<Interpolator> completed;

        /// <summary>
        /// True from Reset until the end is reached or Stop is called.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// The current value, between start and end.
        /// </summary>
        public float Value { get; private set; }

        /// <summary>
        /// The linear progress, from 0 to 1.
        /// </summary>
        public float Progress { get; private set; }

        public void Reset(float start, float end, float length, InterpolatorScaleDelegate scale, Action<Interpolator> step, Action<Interpolator> completed)
        {
            this.start = start;
            this.end = end;
            this.length = length;
            this.scale = scale ?? InterpolatorScales.Linear;
            this.step = step;
            this.completed = completed;
            this.elapsed = 0f;
            this.Progress = 0f;
            this.Value = start;
            this.IsActive = true;
        }

        /// <summary>
        /// Stops without calling the completed action.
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
            // A zero length finishes on the first update.
            Progress = (length > 0f) ? Math.Min(elapsed / length, 1f) : 1f;
            Value = start + (end - start) * scale(Progress);

            if (Progress >= 1f)
                IsActive = false;

            // The last step sees the end value before completed runs.
            if (step != null)
                step(this);

            if (!IsActive && Progress >= 1f && completed != null)
                completed(this);
        }
    }
}
