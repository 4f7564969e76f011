namespace Core
{
    /// <summary>
    /// Signature for the event delegate that signals that trial mode has been disabled.
    /// </summary>
    public delegate void TrialModeDisabledHandler(); 
}
