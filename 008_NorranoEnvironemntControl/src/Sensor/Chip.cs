namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Chip define
    /// </summary>
    enum Chip : ushort
    {
        Unknown = 0x0000,
        /// <summary>
        /// Chip ID for ITE8620E
        /// </summary>
        IT8620E = 0x8620,
        /// <summary>
        /// Chip ID for ITE8728F
        /// </summary>
        IT8728F = 0x8728,
        /// <summary>
        /// Chip ID for ITE8790E
        /// </summary>
        IT8790F = 0x8790,
        /// <summary>
        /// Chip ID for ITE8791E
        /// </summary>
        IT8791E = 0x8733,
    }
}
