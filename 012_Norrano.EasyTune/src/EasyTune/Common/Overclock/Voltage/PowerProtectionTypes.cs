namespace Norrano.EasyTune.Common.Overclock.Voltage
{
    /// <summary>
    /// The groups of BIOS tuning items that PowerProtectionControl reads; the value is the group
    /// number the BIOS gives the items, the same as VoltageControlTypes for the same group.
    /// </summary>
    public enum PowerProtectionTypes
    {
        Frequency = 0x41,
        TYPE_FREQUENCY = Frequency,
        Phase = 0x42,
        TYPE_PHASE = Phase,
        Voltage = 0x43,
        TYPE_VOLTAGE = Voltage,
        ProcessorPowerControl = 0x44,
        VRDDC = 0x45,
        All_In_One = 0x46
    }
}
