/*
 * Defines monitor source and sensor type enums; the aliases Invalid, WMI, Volt and Clock share
 * their values with None, SMI, Voltage and Frequency.
 */
namespace Norrano.EnvironemntControl.HwMonitor
{
    public enum HardwareMonitorSourceTypes
    {
        None = 0,
        Invalid = None,
        HwRegister = 1,
        SMI = 2,
        WMI = SMI
    }

    public enum SensorTypes
    {
        None = 0,
        Unknown = None,
        Voltage = 1,
        Volt = Voltage,
        Frequency = 2,
        Clock = Frequency,
        Temperature = 3,
        Fan = 4,
        Control = 5,
        Power = 6
    }
}
