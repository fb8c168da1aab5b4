namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// The temperature input the fan speed follows
    /// </summary>
    public enum FanTemperatureInput
    {
        Unknown = 0,
        SYSTEM = 1,
        CPU = 2,
        PCH = 3,
        SYSTEM2 = 4
    }
    /// <summary>
    /// describe the configuration mode fan speed
    /// </summary>
    public enum FanConfigMode
    {
        SmartFanMode = 0,
        RpmFixedMode = 1
    }
}
