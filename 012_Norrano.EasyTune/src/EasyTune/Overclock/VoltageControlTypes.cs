namespace Norrano.EasyTune.Overclock
{
    /// <summary>
    /// The power groups of BIOS tuning items, numbered as PowerProtectionTypes.
    /// </summary>
    public enum VoltageControlTypes
    {
        Frequency = 0x41,
        Phase = 0x42,
        Voltage = 0x43,
        PowerControl = 0x44
    }
}
