namespace Core
{
    /// <summary>
    /// Maps linear progress to a scaled progress value.
    /// </summary>
    public delegate float InterpolatorScaleDelegate(float progress);
}
