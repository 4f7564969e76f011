namespace DLCLib.Audio
{
    /// <summary>
    /// Sound cues named in code; ToString() gives the cue name.
    /// </summary>
    public enum Sounds
    {
        menu_back,
        menu_negative,
        dlc_pack_buy,
        toast_up
    }
}
