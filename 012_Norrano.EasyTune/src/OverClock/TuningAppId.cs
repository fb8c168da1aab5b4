namespace Norrano.OverClock
{
    /// <summary>
    /// Application ids of BIOS tuning items.
    /// </summary>
    public enum TuningAppId : uint
    {
        App_Voltage_CPUVCoreVoltage = 0x1100,
        App_Voltage_VccSenseOffset = 0x1101,
        App_Voltage_VccTxOffset = 0x1103,
        App_Power_Vccsa = 0x1201
    }
}
