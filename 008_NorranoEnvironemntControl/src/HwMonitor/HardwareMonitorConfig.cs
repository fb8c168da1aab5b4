namespace Norrano.EnvironemntControl.HwMonitor
{
    public enum HardwareMonitorSourceTypes
    {
        None = 0,
        HwRegister = 1,
        SMI = 2
    }

    public enum SensorTypes
    {
        None = 0,
        Voltage = 1,
        Frequency = 2,
        Temperature = 3,
        Fan = 4,
        Control = 5,
        Power = 6
    }
}
