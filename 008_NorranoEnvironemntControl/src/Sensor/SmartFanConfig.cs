/*
 * Holds one fan control's smart-fan settings and stores them as XML through SmartFanConfigFile.
 * The file object keeps the path given at construction; Read deserializes a whole config from it,
 * and Write serializes to a .tmp sibling, moves that into place and marks the file hidden.
 */
using System;
using System.Xml.Serialization;
using Norrano.Xml;

namespace Norrano.EnvironemntControl.Sensor
{
    public class SmartFanConfig
    {
        public String Title { get; set; }
        public FanTemperatureInput TemperatureInput { get; set; }
        public FanConfigMode Mode { get; set; }
        public Boolean SwHardwareMonitor { get; set; }
        public SmartGuardianFanConfig FixedModeConfig { get; set; }
        public SmartGuardianFanConfigCollection SmartModeConfig { get; set; }
    }

    internal class SmartFanConfigFile : XmlBaseFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartFanConfigFile"/> class.
        /// </summary>
        public SmartFanConfigFile()
        {
            // With an empty path, Read and Write both throw FileNotFoundException.
            FilePath = String.Empty;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartFanConfigFile"/> class.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public SmartFanConfigFile(String filePath)
        {
            FilePath = filePath;
        }

        public void Read(ref SmartFanConfig pFanConfig)
        {
            // A missing file is reported with the same exception as an empty path.
            if (FilePath.Length == 0)
                throw new System.IO.FileNotFoundException();
            if (System.IO.File.Exists(FilePath) == false)
                throw new System.IO.FileNotFoundException();

            try
            {
                // The ref argument is replaced by a newly deserialized object, not filled in.
                pFanConfig = XmlGenerater.SerializeObjectFromXML<SmartFanConfig>(FilePath);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Write(ref SmartFanConfig pFanConfig)
        {
            if (FilePath.Length == 0)
                throw new System.IO.FileNotFoundException();

            try
            {
                // Serializing to a .tmp file first leaves an existing config intact if writing
                // fails; File.Replace needs the destination to exist, hence Move for a first
                // write.
                string tempPath = FilePath + ".tmp";
                XmlGenerater.SerializeObjectToXML<SmartFanConfig>(pFanConfig, tempPath);
                if (System.IO.File.Exists(FilePath))
                    System.IO.File.Replace(tempPath, FilePath, null);
                else
                    System.IO.File.Move(tempPath, FilePath);
                System.IO.FileAttributes attributes = System.IO.File.GetAttributes(FilePath);
                // Hidden is added only when missing, and the file's other attributes are kept.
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
