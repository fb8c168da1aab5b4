namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Fan control outputs of the IT87 chips with a fixed role
    /// </summary>
    enum IT87FanControlDefine
    {
        /// <summary>
        /// FAN_CTL1 drives the CPU fan
        /// </summary>
        eCpuFanControl = 0,
    }
}
