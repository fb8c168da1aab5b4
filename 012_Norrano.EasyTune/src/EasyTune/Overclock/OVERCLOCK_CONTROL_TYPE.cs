namespace Norrano.EasyTune.Overclock
{
    /// <summary>
    /// The groups of BIOS tuning items that OverclockControl reads and exports, in profile order;
    /// the value is the group number the BIOS gives the items.
    /// </summary>
    public enum OVERCLOCK_CONTROL_TYPE
    {
        OVERCLOCK_CONTROL_TYPE_FREQUENCY = 0x21,
        FREQUENCY = OVERCLOCK_CONTROL_TYPE_FREQUENCY,
        MEMORY = 0x22,
        OVERCLOCK_CONTROL_TYPE_VOLTAGE = 0x23,
        MULTIPLIER_CONTROL = 0x24,
        OVERCLOCK_CONTROL_TYPE_GRAPHICS = 0x25,
        OVERCLOCK_CONTROL_TYPE_POWER = 0x26
    }
}
