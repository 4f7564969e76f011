/*
 * Hands out pooled interpolators and advances them each frame. Create takes an item from the pool,
 * resets it with its range, duration, scale and callbacks, and returns it; Update steps the pool's
 * valid items by dt and then calls the pool's CleanUp. The pool is built with a test on each
 * item's IsActive. Both paths hold a lock on the same pool, so creating and updating never
 * interleave.
 */
namespace Core
{
    using System;

    public sealed class InterpolatorCollection
    {
        // Members ...
        #region Members

        private readonly Pool<Interpolator> interpolators;
         
        #endregion

        // Constructor ...
        #region Constructors

        public InterpolatorCollection()
        {
            this.interpolators = new Pool<Interpolator>(10, delegate(Interpolator i) { return i.IsActive; });
        } 

        #endregion

        // Methods ...
        #region Public Methods

        /// <summary>
        /// This creates a new interpolator for you to use.
        /// </summary>
        public Interpolator Create(float start, float end, Action<Interpolator> step, Action<Interpolator> completed)
        {
            // Defaults the duration to 1.0 and the scale to linear.
            return this.Create(start, end, 1.0f, InterpolatorScales.Linear, step, completed);
        }

        /// <summary>
        /// This creates a new interpolator for you to use.
        /// </summary>
        public Interpolator Create(float fromValue, float toValue, float duration, Action<Interpolator> onStep, Action<Interpolator> onComplete)
        {
            // Same as the full overload with a linear scale.
            return this.Create(fromValue, toValue, duration, InterpolatorScales.Linear, onStep, onComplete);
        }

        /// <summary>
        /// This creates a new interpolator for you to use.
        /// </summary>
        public Interpolator Create(float start, float end, float length, InterpolatorScaleDelegate scale, Action<Interpolator> step, Action<Interpolator> completed)
        {
            Interpolator interp;
            lock (this.interpolators)
            {
                interp = this.interpolators.New();
                // Reset runs inside the lock so Update never steps an item whose values are only
                // partly set.
                interp.Reset(start, end, length, scale, step, completed);
            }
            return interp;
        }

        public void Update(float dt)
        {
            lock (this.interpolators)
            {
                for (int i = 0; i < this.interpolators.ValidCount; i++)
                {
                    this.interpolators[i].Update(dt);
                }

                // CleanUp runs only after every valid item has stepped for this dt.
                this.interpolators.CleanUp();
            }
        } 

        #endregion
    }
}
