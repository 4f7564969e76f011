/*
 * Easing curves for interpolators mapping progress to a scaled value; at 0.5 Linear, Quadratic,
 * Cubic and Quartic give 0.5, 0.25, 0.125 and 0.0625.
 */
namespace Core
{
    public delegate float InterpolatorScaleDelegate(float progress);

    /// <summary>
    /// Common scales: each maps 0 to 0 and 1 to 1.
    /// </summary>
    public static class InterpolatorScales
    {
        public static readonly InterpolatorScaleDelegate Linear = p => p;
        public static readonly InterpolatorScaleDelegate Quadratic = p => p * p;
        public static readonly InterpolatorScaleDelegate Cubic = p => p * p * p;
        public static readonly InterpolatorScaleDelegate Quartic = p => p * p * p * p;
    }
}
