namespace Norrano.EasyTune.Common.Overclock
{
    /// <summary>
    /// The groups of BIOS tuning items that OverclockAdvancedControl reads; the value is the group
    /// number the BIOS gives the items.
    /// </summary>
    public enum OverClockControlTypes
    {
        OVERCLOCK_CPUFREQUENCY = 0x01,
        VOLT_SETUP = 0x02,
        OVERCLOCK_DRAMFREQUENCY = 0x03,
        Advanced = OVERCLOCK_DRAMFREQUENCY,
        OVERCLOCK_AWP = 0x04,
        VOLT_DRAM_VOLTAGE = 0x05,
        VOLT_MEM_SAFETY_VOLT = 0x06,
        RatioControl = 0x08,
        BCLKControl = 0x09,
        MEMControl = 0x0A,
        VoltageControl = 0x0B,
        AdvanceControl = 0x0C,
        VoltageRatio = 0x0D,
        VoltageMode = 0x0E,
        AdvanceVoltage = 0x0F,
        AdvanceCore = 0x10,
        Overclock = 0x11,
        OverClockSetting = 0x12
    }
}
