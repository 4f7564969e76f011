/*
 * Names the two control modes, keyboard and gamepad, with fixed values 0 and 1.
 */
namespace Core.Input
{
    public enum ControlsModeEnum
    {
        USEKEYBOARD = 0,
        USEGAMEPAD = 1
    }
}
