namespace Norrano.EasyTune.Common.Overclock.Advanced
{
    /// <summary>
    /// Application ids of advanced BIOS tuning items.
    /// </summary>
    public enum AdvanceControlIDs : uint
    {
        CPUOverVcore = 0x1100,
        CPUOverVID = 0x1106,
        VRingOffset = 0x1107,
        CPUPowerManagement = 0x1202
    }
}
