namespace DLCLib.Screens
{
    /// <summary>
    /// Menu order indices for entries placed by screen corner.
    /// </summary>
    public static class MenuEntryBounds
    {
        public const int BottomLeft = 0;
    }
}
