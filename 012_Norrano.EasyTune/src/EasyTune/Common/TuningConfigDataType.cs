namespace Norrano.EasyTune.Common
{
    /// <summary>
    /// The kind of a tuning item, as the BIOS reports it.
    /// </summary>
    public enum TuningConfigDataType
    {
        Range = 0,
        RangeValueList = 1,
        Ratio = 2,
        CpuRatio = Ratio,
        CPUVoltage = 3
    }
}
