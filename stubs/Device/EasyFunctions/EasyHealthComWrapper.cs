/*
 * Stand-in for the vendor's EasyHealth COM component, the hardware monitor behind the SMI
 * interface: the sensors are the state's Sensor elements (see DeviceState). It is supported when
 * the state has any sensor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace Norrano.EasyFunctions
{
    public enum EASY_HEALTH_DEVICE_TYPE : byte
    {
        EASY_HEALTH_DEVICE_VOLTAGE_SENSOR,
        EASY_HEALTH_DEVICE_TEMPERATURE_SENSOR,
        EASY_HEALTH_DEVICE_FAN_SENSOR
    }

    public class EasyHealthAttribute
    {
        /// <summary>
        /// An EASY_HEALTH_DEVICE_TYPE.
        /// </summary>
        public Byte Classification { get; set; }
    }

    /// <summary>
    /// One sensor: its reading is CurrentValue divided by Resolution.
    /// </summary>
    public class EasyHealthDeviceDescription
    {
        public UInt16 DeviceUUID { get; set; }
        public UInt32 CurrentValue { get; set; }
        public UInt32 Resolution { get; set; }
        public EasyHealthAttribute Attribute { get; set; }
    }

    public class EasyHealthComWrapper
    {
        /// <summary>
        /// The titles come in one language here, whatever bEnableMultiLanguage asks.
        /// </summary>
        public EasyHealthComWrapper(Boolean bEnableMultiLanguage)
        {
        }

        public Boolean Supported
        {
            get { return DeviceState.Root.Elements("Sensor").Any(); }
        }

        /// <summary>
        /// Fills the list with every sensor, in the order of the state file.
        /// </summary>
        public void GetCurrentValue(ref List<EasyHealthDeviceDescription> pDeviceDescriptions)
        {
            pDeviceDescriptions = DeviceState.Root.Elements("Sensor").Select(s => new EasyHealthDeviceDescription
            {
                DeviceUUID = (UInt16)DeviceState.Number(s, "DeviceUUID"),
                CurrentValue = (UInt32)DeviceState.Number(s, "Value"),
                Resolution = (UInt32)DeviceState.Number(s, "Resolution"),
                Attribute = new EasyHealthAttribute
                {
                    Classification = (Byte)Enum.Parse(typeof(EASY_HEALTH_DEVICE_TYPE), "EASY_HEALTH_DEVICE_" + DeviceState.Text(s, "Type") + "_SENSOR", true)
                }
            }).ToList();
        }

        /// <summary>
        /// The title of the sensor; unchanged when there is no such sensor.
        /// </summary>
        public void GetTitle(UInt16 deviceUUID, ref String pTitle)
        {
            XElement sensor = DeviceState.Root.Elements("Sensor").FirstOrDefault(s => DeviceState.Number(s, "DeviceUUID") == deviceUUID);
            if (sensor != null)
            {
                pTitle = DeviceState.Text(sensor, "Title");
            }
        }
    }
}
