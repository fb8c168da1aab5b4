/*
 * Combinable modifier flags, one bit each, so Control | Shift equals 6.
 */
namespace EasyTune
{
    using System;

    [Flags]
    public enum ModifierKeys : uint
    {
        Alt = 1,
        Control = 2,
        Shift = 4,
        Win = 8
    }
}
