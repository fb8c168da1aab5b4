namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Motherboard Health Identification
    /// </summary>
    public enum MotherboardHealthIdentification
    {
        MHID_Unknown = 0,
        /// <summary>
        /// The motherboard health identification A001.
        /// </summary>
        MHID_A001 = 0xA001,
        MHID_A002 = 0xA002,
        MHID_B001 = 0xB001,
        MHID_B002 = 0xB002,
        MHID_B003 = 0xB003,
        MHID_C001 = 0xC001,
        MHID_C002 = 0xC002,
        MHID_C003 = 0xC003,
        MHID_D001 = 0xD001,
        MHID_A003 = 0xA003
    }
}
