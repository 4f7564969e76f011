namespace DLCLib.Screens
{
    /// <summary>
    /// Menu order of the graphics menu's entries.
    /// </summary>
    public enum MenuEntryID
    {
        FullScreen,
        Resolution,
        ApplyChanges,
        Back
    }
}
