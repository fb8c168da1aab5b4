/*
 * Moves HardwareMonitoredDataCollection to and from XML, either as a file or as a string. Writing
 * builds one child element per reading with XElement. Reading loads the XML through reader
 * settings that reject DTDs, then turns each child of the root into a HardwareMonitoredData with
 * XmlSerializer. The string form names its children differently from the file form, so
 * ConvertXmlToCollection renames each child before deserializing it. FilePath, inherited from
 * XmlBaseFile, is empty for the string-only constructor, and Read and Write then throw
 * FileNotFoundException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using Norrano.Xml;

namespace Norrano.EnvironemntControl.HwMonitor
{
    /// <summary>
    /// HardwareMonitoredDataFile class
    /// </summary>
    internal class HardwareMonitoredDataFile : XmlBaseFile
    {
        public HardwareMonitoredDataFile()
        {
             FilePath = string.Empty;
        }
        public HardwareMonitoredDataFile(string filePath)
        {
            FilePath = filePath;
        }

        public void Read(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            // Both checks run before Clear, so a bad path leaves the caller's collection
            // untouched. A parse failure later leaves it cleared or partly filled.
            if (FilePath.Length == 0) { throw new FileNotFoundException(); }
            if(!File.Exists(FilePath)) { throw new FileNotFoundException(); }
            if (pHwMonitoredDatas.Count > 0) { pHwMonitoredDatas.Clear(); }

            try
            { 
                XElement rootElement;
                using (XmlReader reader = XmlReader.Create(FilePath, CreateSafeReaderSettings()))
                {
                    rootElement = XElement.Load(reader);
                }

                HardwareMonitoredData hwMonitoredData;
                // Every direct child of the root is deserialized whatever its name. A child not
                // named HardwareMonitoredData makes XmlSerializer throw.
                foreach (XElement child in rootElement.Elements())
                {
                    hwMonitoredData = DeSerializer(child);
                    pHwMonitoredDatas.Add(hwMonitoredData);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Refuses an empty collection with ArgumentException. It then deletes any old file before
        /// saving the new one.
        /// </summary>
        public void Write(ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        { 

            if (FilePath.Length == 0) { throw new FileNotFoundException(); }

            if (pHwMonitoredDatas.Count == 0) { throw new ArgumentException(); }

            if (File.Exists(FilePath)) { File.Delete(FilePath); }

            try
            {
                XElement rootElement = new XElement("HardwareMonitoredDatas");

                XElement element;
                foreach (HardwareMonitoredData hwMonitoredDataElement in pHwMonitoredDatas)
                {
                    // Enum values are written by name and XElement formats the float and DateTime
                    // values, which XmlSerializer can read back through Read.
                    element = new XElement("HardwareMonitoredData",
                                            new XElement("Type", hwMonitoredDataElement.Type),
                                            new XElement("Title", hwMonitoredDataElement.Title),
                                            new XElement("Value", hwMonitoredDataElement.Value),
                                            new XElement("Unit", hwMonitoredDataElement.Unit),
                                            new XElement("DetectionTime", hwMonitoredDataElement.DetectionTime),
                                            new XElement("DeviceUUID", hwMonitoredDataElement.DeviceUUID),
                                            new XElement("DisplayItem", hwMonitoredDataElement.DisplayItem)
                                           );
                    rootElement.Add(element);
                }
                rootElement.Save(FilePath);

                //set to hidden again...
                FileAttributes objFileAttr = File.GetAttributes(FilePath);
                if( (objFileAttr & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    File.SetAttributes(FilePath, File.GetAttributes(FilePath) | FileAttributes.Hidden);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike Write, this names each child "HardwareMonitoredDatas", the same as the root. The
        /// result can only be read back through ConvertXmlToCollection, which renames the children.
        /// </summary>
        public void ConvertToXmlFormat(ref HardwareMonitoredDataCollection sourceCollection, out string xmlDataBuffer)
        {
            xmlDataBuffer = string.Empty;
            if (sourceCollection.Count == 0) { throw new ArgumentException(); }

            try
            {
                XElement rootElement = new XElement("HardwareMonitoredDatas");
                xmlDataBuffer = string.Empty;

                XElement element;
                foreach (HardwareMonitoredData hwMonitoredDataElement in sourceCollection)
                {
                    element = new XElement("HardwareMonitoredDatas",
                                            new XElement("Type", hwMonitoredDataElement.Type),
                                            new XElement("Title", hwMonitoredDataElement.Title),
                                            new XElement("Value", hwMonitoredDataElement.Value),
                                            new XElement("Unit", hwMonitoredDataElement.Unit),
                                            new XElement("DetectionTime", hwMonitoredDataElement.DetectionTime),
                                            new XElement("DeviceUUID", hwMonitoredDataElement.DeviceUUID),
                                            new XElement("DisplayItem", hwMonitoredDataElement.DisplayItem)
                                           );
                    rootElement.Add(element);
                }

                xmlDataBuffer = rootElement.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Appends to the given collection without clearing it. Calling it twice with the same
        /// string duplicates every reading.
        /// </summary>
        public void ConvertXmlToCollection(string xmlDataBuffer, ref HardwareMonitoredDataCollection pHwMonitoredDatas)
        {
            XElement rootElement;
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlDataBuffer), CreateSafeReaderSettings()))
            {
                rootElement = XElement.Load(reader);
            }

            HardwareMonitoredData hwMonitoredData;
            foreach (XElement child in rootElement.Elements())
            {
                // XmlSerializer expects the element to carry the type's name, so this undoes the
                // child name used by ConvertToXmlFormat.
                child.Name = "HardwareMonitoredData";
                hwMonitoredData = DeSerializer(child);
                pHwMonitoredDatas.Add(hwMonitoredData);
            }

        }      
        private HardwareMonitoredData DeSerializer(XElement element)
        {
            // A new serializer is created on every call. The element must be named
            // HardwareMonitoredData to match the type.
            XmlSerializer mySerializer = new XmlSerializer(typeof(HardwareMonitoredData));
            return (HardwareMonitoredData) mySerializer.Deserialize(element.CreateReader());
        }        
        private static XmlReaderSettings CreateSafeReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // With DTDs prohibited, any DOCTYPE raises XmlException. With no resolver, no outside
            // resource is fetched while loading.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            settings.IgnoreWhitespace = true;
            return settings;
        }
    }
}
