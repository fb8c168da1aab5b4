namespace Norrano.EnvironemntControl.OCPanel
{
    public enum OCPanelApplicationID
    {
        /// <summary>
        /// Unknown Application
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// AP id 001h           
        /// </summary>
        CpuVcore = 0x01,
        /// <summary>
        /// AP id 002h
        /// </summary>
        VppChannelABCtrl = 0x02,
        /// <summary>
        /// AP id 003h
        /// </summary>
        VppChannelCDCtrl = 0x03,
        /// <summary>
        /// AP id 004h
        /// </summary>
        DdrChanelABCtrl = 0x04,
        /// <summary>
        /// AP id 005h
        /// </summary>
        DdrChanelCDCtrl = 0x05,
        /// <summary>
        /// AP id F1h
        /// </summary>
        CpuRatio = 0xF1,
        /// <summary>
        /// AP id F2h
        /// </summary>
        CpuBclk = 0xF2,
        /// <summary>
        /// AP id F3h
        /// </summary>
        CpuFrequency4HardwareMonitor = 0xF3,
        /// <summary>
        /// AP id F4h
        /// </summary>
        CpuRatio4HardwareMonitor = 0xF4,
        /// <summary>
        /// AP id FFh
        /// </summary>
        Port80 = 0xFF
    }

    public enum OCPanelControlType
    {
        /// <summary>
        /// Frequency type.
        /// </summary>
        Frequency = 0x00,
        /// <summary>
        /// Voltage type.
        /// </summary>
        Voltage = 0x01,
        /// <summary>
        /// Others type.
        /// </summary>
        Others = 0x02,
    }
}
