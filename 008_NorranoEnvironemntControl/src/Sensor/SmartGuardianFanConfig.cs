using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Linq;
using Norrano.Xml;

namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Smart guardian automatic mode register value
    /// </summary>
    internal class SmartGuardianAutomaticModeRegister
    {
        public Byte TemperatureLimitValueOfOff { get; set; }
        public Byte TemperatureLimitValueOfFanStart { get; set; }
        /// <summary>
        /// Gets or sets the byte of temperature limit value of fan full speed.
        /// </summary>
        /// <value>The byte of temperature limit value of fan full speed.</value>
        public Byte TemperatureLimitValueOfFullSpeed { get; set; }
        /// <summary>
        /// Gets or sets the start PWM.
        /// </summary>
        /// <value>The start PWM.</value>
        public Byte StartPwm { get; set; }
        /// <summary>
        /// Gets or sets the control.
        /// </summary>
        /// <value>The control.</value>
        public Byte Control { get; set; }
        /// <summary>
        /// Gets the delta temperature.
        /// </summary>
        /// <value>The delta temperature.</value>
        public Byte DeltaTemperature { get; set; }
        /// <summary>
        /// Gets the target zone.
        /// </summary>
        /// <value>The target zone.</value>
        public Byte TargetZone { get; set; }
    }


    /// <summary>
    /// Smart Guardian Config for SmartFan mode.
    /// </summary>
    public class SmartGuardianFanConfig
    {
        /// <summary>
        /// Gets or sets the temperature limit value of fan off.
        /// </summary>
        /// <value>The temperature limit value of fan off.</value>
        public Byte TemperatureLimitValueOfFanOff { get; set; }
        /// <summary>
        /// Gets or sets the temperature limit value of fan start.
        /// </summary>
        /// <value>The temperature limit value of fan start.</value>
        public Byte TemperatureLimitValueOfFanStart { get; set; }
        /// <summary>
        /// Gets or sets the temperature limit value of fan full speed.
        /// </summary>
        /// <value>The temperature limit value of fan full speed.</value>
        public Byte TemperatureLimitValueOfFanFullSpeed { get; set; }
        /// <summary>
        /// Gets or sets the start PWM.
        /// </summary>
        /// <value>The start PWM.</value>
        public Byte StartPWM { get; set; }
        /// <summary>
        /// Gets or sets the slope.
        /// </summary>
        /// <value>The slope.</value>
        public float Slope { get; set; }
        /// <summary>
        /// Gets the delta temperature.
        /// </summary>
        /// <value>The delta temperature.</value>
        public Byte DeltaTemperature { get; set; }
        /// <summary>
        /// Gets the target zone.
        /// </summary>
        /// <value>The target zone.</value>
        public Byte TargetZoneBoundary { get; set; }
        /// <summary>
        /// Get Fan speed.
        /// </summary>
        public Int32 FanSpeed { get; set; }
    }

    /// <summary>
    /// This collection use to save mapping data of fan speed for SmartFan mode.
    /// </summary>
    public class SmartGuardianFanConfigCollection : System.Collections.Generic.List<SmartGuardianFanConfig>
    {
    }

    internal class SmartGuardianFanConfigFile : XmlBaseFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartGuardianFanConfigFile"/> class.
        /// </summary>
        public SmartGuardianFanConfigFile()
        {
            FilePath = String.Empty;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartGuardianFanConfigFile"/> class.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public SmartGuardianFanConfigFile(String filePath)
        {
            FilePath = filePath;
        }
        /// <summary>
        /// Reads the specified p smart guardian fan configs.
        /// </summary>
        /// <param name="pSmartGuardianFanConfigs">The p smart guardian fan configs.</param>
        /// <exception cref="System.IO.FileNotFoundException">The file is not exist!</exception>
        public void Read(ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            if (FilePath.Length == 0)
                throw new System.IO.FileNotFoundException();
            if (System.IO.File.Exists(FilePath) == false)
                throw new System.IO.FileNotFoundException();
            if (pSmartGuardianFanConfigs.Count > 0)
                pSmartGuardianFanConfigs.Clear();

            try
            {
                XElement loadedData = XElement.Load(FilePath);
                SmartGuardianFanConfig newDataEntry;
                foreach (XElement item in loadedData.Elements())
                {
                    newDataEntry = DeSerializer(item);
                    pSmartGuardianFanConfigs.Add(newDataEntry);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes the specified p smart guardian fan configs.
        /// </summary>
        /// <param name="pSmartGuardianFanConfigs">The p smart guardian fan configs.</param>
        /// <exception cref="System.IO.FileNotFoundException">The file is not exist!</exception>
        /// <exception cref="System.ArgumentException">The collection is empty.</exception>
        public void Write(ref SmartGuardianFanConfigCollection pSmartGuardianFanConfigs)
        {
            if (FilePath.Length == 0)
                throw new System.IO.FileNotFoundException();
            if (pSmartGuardianFanConfigs.Count == 0)
                throw new System.ArgumentException();
            if (System.IO.File.Exists(FilePath))
                System.IO.File.Delete(FilePath);

            try
            {
                XElement allDatas = new XElement("SmartGuardianFanConfigs");
                XElement newDataEntry;
                foreach (SmartGuardianFanConfig item in pSmartGuardianFanConfigs)
                {
                    newDataEntry = new XElement("SmartGuardianFanConfig",
                        new XElement("TemperatureLimitValueOfFanOff", item.TemperatureLimitValueOfFanOff),
                        new XElement("TemperatureLimitValueOfFanStart", item.TemperatureLimitValueOfFanStart),
                        new XElement("TemperatureLimitValueOfFanFullSpeed", item.TemperatureLimitValueOfFanFullSpeed),
                        new XElement("StartPWM", item.StartPWM),
                        new XElement("Slope", item.Slope),
                        new XElement("DeltaTemperature", item.DeltaTemperature),
                        new XElement("TargetZoneBoundary", item.TargetZoneBoundary)
                        );
                    allDatas.Add(newDataEntry);
                }
                allDatas.Save(FilePath);
                System.IO.FileAttributes attributes = System.IO.File.GetAttributes(FilePath);
                if ((attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden)
                    System.IO.File.SetAttributes(FilePath, System.IO.File.GetAttributes(FilePath) | System.IO.FileAttributes.Hidden);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Deserializes the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        private SmartGuardianFanConfig DeSerializer(XElement element)
        {
            XmlSerializer ser = new XmlSerializer(typeof(SmartGuardianFanConfig));
            return (SmartGuardianFanConfig)ser.Deserialize(element.CreateReader());
        }
    }

    internal class SmartGuardianFanConfigFileEx : XmlBaseFile
    {
        public SmartGuardianFanConfigFileEx()
        {
            FilePath = String.Empty;
        }
        public SmartGuardianFanConfigFileEx(String filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Reads the specified p smart guardian fan configs.
        /// </summary>
        /// <param name="pSmartGuardianFanConfig">The p smart guardian fan configs.</param>
        /// <exception cref="System.IO.FileNotFoundException">The file is not exist!</exception>
        public void Read(ref SmartGuardianFanConfig pSmartGuardianFanConfig)
        {
            if (FilePath.Length == 0)
                throw new System.IO.FileNotFoundException();

            if (System.IO.File.Exists(FilePath) == false)
                throw new System.IO.FileNotFoundException();

            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SmartGuardianFanConfig));
                // A FileStream is needed to read the XML document.
                using (System.IO.Stream fs = new System.IO.FileStream(FilePath, System.IO.FileMode.Open))
                {
                    pSmartGuardianFanConfig = (SmartGuardianFanConfig)serializer.Deserialize(fs);
                    fs.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the specified file path.
        /// </summary>
        /// <param name="pSmartGuardianFanConfig">The p smart guardian fan configs.</param>
        /// <exception cref="System.IO.FileNotFoundException">The file is not exist!</exception>
        public void Write(ref SmartGuardianFanConfig pSmartGuardianFanConfig)
        {
            if (FilePath.Length == 0)
                throw new System.IO.FileNotFoundException();

            if (System.IO.File.Exists(FilePath))
                System.IO.File.Delete(FilePath);

            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SmartGuardianFanConfig));
                System.IO.TextWriter writer = new System.IO.StreamWriter(FilePath);

                serializer.Serialize(writer, pSmartGuardianFanConfig);
                writer.Close();

                System.IO.FileAttributes attributes = System.IO.File.GetAttributes(FilePath);
                if ((attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden)
                    System.IO.File.SetAttributes(FilePath, System.IO.File.GetAttributes(FilePath) | System.IO.FileAttributes.Hidden);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
