/*
 * Mouse buttons as bit flags that combine with bitwise OR; left plus right is 3.
 */
namespace Core.Input
{
    using System;

    [Flags]
    public enum MouseButtons
    {
        LeftMouse       =  1,
        RightMouse      =  2,
        MiddleMouse     =  4,
        Mouse4          =  8,
        Mouse5          = 16
    }
}
