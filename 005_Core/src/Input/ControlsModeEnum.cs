namespace Core.Input
{
    /// <summary>
    /// Which device the player is using for controls.
    /// </summary>
    public enum ControlsModeEnum
    {
        Keyboard = 0,
        Gamepad = 1
    }
}
