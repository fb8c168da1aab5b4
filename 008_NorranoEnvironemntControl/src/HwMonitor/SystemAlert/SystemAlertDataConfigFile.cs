/*
 * Reads and writes the hardware-monitor alert settings as an XML file at FilePath. The root
 * element holds the scan interval in its CycleDetection attribute, and each child element is one
 * XML-serialized SystemAlertDataConfig. The Read overloads clear the caller's lists and sort each
 * child into the list for its sensor type. The Write overloads delete any existing file and build
 * a new root from the given lists in a fixed order. They then save it and mark it hidden, so a
 * later Read gets the entries back in that same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using Norrano.Xml;

namespace Norrano.EnvironemntControl.HwMonitor.SystemAlert
{
	class SystemAlertDataConfigFile : XmlBaseFile
	{
		#region Private Members
		
		/// <summary>
		/// Name of the root element that Write creates. Read does not check the root's name, only
		/// its attribute.
		/// </summary>
		private const string STR_XML_ROOT_ELEMENT_NAME = @"SystemAlertDataConfig";
		/// <summary>
		/// Attribute that holds the scan interval in seconds. Read parses it with Int32.Parse, so a
		/// missing attribute or non-integer text throws.
		/// </summary>
		private const string STR_XML_ATRRIBYTE_SCANTIME = @"CycleDetection";
		
		#endregion

		#region Constructor
		
		public SystemAlertDataConfigFile()
			: base()
		{
			// With an empty path, every Read and Write throws FileNotFoundException.
			this.FilePath = System.String.Empty;
		}
		
		public SystemAlertDataConfigFile(string filePath)
			: base()
		{
			this.FilePath = filePath;
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// 讀取alert系統設定檔。
		/// </summary>
		/// 
		/// <param name="cycleDetection">參考到hardware monitor的掃描時間，將以秒為單位存放。</param>
		/// 
		/// <exception cref="System.IO.FileNotFoundException"></exception>
		public void Read( ref int cycleDetection)
		{
			// The value is reset first, so if the read throws, the caller's variable holds 0
			// rather than an old value.
			cycleDetection = 0;
			
			if (this.FilePath.Length == 0)
				throw new FileNotFoundException();
			
			if (!File.Exists(this.FilePath))
				throw new FileNotFoundException();
			
			try
			{
				// 取得hardware monitor的scan time
				XDocument xmlDoc = XDocument.Load(FilePath);
				// If the root lacks the CycleDetection attribute, Attribute returns null and
				// reading Value throws.
				string attributeValue = xmlDoc.Root.Attribute(STR_XML_ATRRIBYTE_SCANTIME).Value;
				// Parsed with the current culture. For example, "5" gives a 5 second cycle.
				cycleDetection = System.Int32.Parse(attributeValue);
			}
			catch
			{
				throw;
			}
		}
		
		
		
		/// <summary>
		/// 讀取alert系統設定檔。
		/// </summary>
		/// 
		/// <param name="cycleDetection">參考到hardware monitor的掃描時間，將以秒為單位存放。</param>
		/// <param name="pFanAlertConfigs">參考到alert系統的風扇設定集合。</param>
		/// <param name="pTemperatureAlertConfigs">參考到alert系統的溫度設定集合。</param>
		/// 
		/// <exception cref="System.IO.FileNotFoundException"></exception>
		public void Read(					
								ref int cycleDetection ,
								ref List<SystemAlertDataConfig> pFanAlertConfigs ,
								ref List<SystemAlertDataConfig> pTemperatureAlertConfigs
						)
		{
			cycleDetection = 0;
			
			if (this.FilePath.Length == 0)
				throw new FileNotFoundException();
			
			if (!File.Exists(this.FilePath))
				throw new FileNotFoundException();
			
			// The lists are emptied before the file is parsed. If parsing fails later, they hold
			// only the entries read before the failure. The lists must not be null.
			if (pFanAlertConfigs.Count > 0)
				pFanAlertConfigs.Clear();
			
			
			if (pTemperatureAlertConfigs.Count > 0)
				pTemperatureAlertConfigs.Clear();
			
			try
			{
				// 取得hardware monitor的scan time
				XDocument xmlDoc = XDocument.Load(FilePath);
				string attributeValue = xmlDoc.Root.Attribute(STR_XML_ATRRIBYTE_SCANTIME).Value;
				cycleDetection = System.Int32.Parse(attributeValue);
				
				// 取得警示規則
				XElement rootElement = XElement.Load(FilePath);
				SystemAlertDataConfig alertDataConfig = null;
				
				// Every child is deserialized, and entries whose Type is neither fan nor
				// temperature are read and then dropped. A child that the serializer cannot map to
				// SystemAlertDataConfig throws and ends the read.
				foreach (XElement element in rootElement.Elements())
				{
					// Each entry is turned back into an object with a freshly built XmlSerializer.
					alertDataConfig = this.DeSerializer(element);
					
					if ( alertDataConfig.Type == SensorTypes.Fan )
					{
						pFanAlertConfigs.Add(alertDataConfig);
					}
					
					if ( alertDataConfig.Type == SensorTypes.Temperature )
					{
						pTemperatureAlertConfigs.Add(alertDataConfig);
					}
				}
			}
			catch
			{
				throw;
			}
		}
		
		
		/// <summary>
		/// 讀取alert系統設定檔。
		/// </summary>
		/// 
		/// <param name="cycleDetection">參考到hardware monitor的掃描時間，將以秒為單位存放。</param>
		/// <param name="pFrequencyAlertConfigs">參考到alert系統的頻率設定集合。</param>
		/// <param name="pVoltageAlertConfigs">參考到alert系統的電壓設定集合。</param>
		/// <param name="pFanAlertConfigs">參考到alert系統的風扇設定集合。</param>
		/// <param name="pTemperatureAlertConfigs">參考到alert系統的溫度設定集合。</param>
		/// 
		/// <exception cref="System.IO.FileNotFoundException"></exception>
		public void Read(					
								ref int cycleDetection ,
								ref List<SystemAlertDataConfig> pFrequencyAlertConfigs ,
								ref List<SystemAlertDataConfig> pVoltageAlertConfigs ,
								ref List<SystemAlertDataConfig> pFanAlertConfigs ,
								ref List<SystemAlertDataConfig> pTemperatureAlertConfigs
						)
		{
			cycleDetection = 0;
			
			if (this.FilePath.Length == 0)
				throw new FileNotFoundException();
			
			if (!File.Exists(this.FilePath))
				throw new FileNotFoundException();
			
			// All four lists are cleared before parsing, so after a failure they hold only what
			// was read before it.
			if (pFrequencyAlertConfigs.Count > 0)
				pFrequencyAlertConfigs.Clear();
			
			if (pVoltageAlertConfigs.Count > 0)
				pVoltageAlertConfigs.Clear();
			
			if (pFanAlertConfigs.Count > 0)
				pFanAlertConfigs.Clear();
			
			if (pTemperatureAlertConfigs.Count > 0)
				pTemperatureAlertConfigs.Clear();
			
			try
			{
				// 取得hardware monitor的scan time
				XDocument xmlDoc = XDocument.Load(FilePath);
				string attributeValue = xmlDoc.Root.Attribute(STR_XML_ATRRIBYTE_SCANTIME).Value;
				cycleDetection = System.Int32.Parse(attributeValue);
				
				// 取得警示規則
				XElement rootElement = XElement.Load(FilePath);
				SystemAlertDataConfig alertDataConfig = null;
				
				// Each entry goes to the list for its sensor type, in document order. A Type
				// outside these four is discarded.
				foreach (XElement element in rootElement.Elements())
				{
					alertDataConfig = this.DeSerializer(element);
					
					if ( alertDataConfig.Type == SensorTypes.Frequency )
					{
						pFrequencyAlertConfigs.Add(alertDataConfig);
					}
					
					if ( alertDataConfig.Type == SensorTypes.Voltage )
					{
						pVoltageAlertConfigs.Add(alertDataConfig);
					}
					
					if ( alertDataConfig.Type == SensorTypes.Fan )
					{
						pFanAlertConfigs.Add(alertDataConfig);
					}
					
					if ( alertDataConfig.Type == SensorTypes.Temperature )
					{
						pTemperatureAlertConfigs.Add(alertDataConfig);
					}
				}
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// 讀取alert系統設定檔。
		/// </summary>
		/// 
		/// <param name="cycleDetection">參考到hardware monitor的掃描時間，將以秒為單位存放。</param>
		/// <param name="pFrequencyAlertConfigs">參考到alert系統的頻率設定集合。</param>
		/// <param name="pVoltageAlertConfigs">參考到alert系統的電壓設定集合。</param>
		/// <param name="pFanAlertConfigs">參考到alert系統的風扇設定集合。</param>
		/// <param name="pTemperatureAlertConfigs">參考到alert系統的溫度設定集合。</param>
		/// <param name="pPowerAlertConfigs">參考到alert系統的功率設定集合。</param>
		/// 
		/// <exception cref="System.IO.FileNotFoundException"></exception>
		public void Read(					
								ref int cycleDetection ,
								ref List<SystemAlertDataConfig> pFrequencyAlertConfigs ,
								ref List<SystemAlertDataConfig> pVoltageAlertConfigs ,
								ref List<SystemAlertDataConfig> pFanAlertConfigs ,
								ref List<SystemAlertDataConfig> pTemperatureAlertConfigs ,
								ref List<SystemAlertDataConfig> pPowerAlertConfigs 
						)
		{
			cycleDetection = 0;
			
			if (this.FilePath.Length == 0)
				throw new FileNotFoundException();
			
			if (!File.Exists(this.FilePath))
				throw new FileNotFoundException();
			
			// All five lists are cleared up front, so after a failure they hold only what was read
			// before it.
			if (pFrequencyAlertConfigs.Count > 0)
				pFrequencyAlertConfigs.Clear();
			
			if (pVoltageAlertConfigs.Count > 0)
				pVoltageAlertConfigs.Clear();
			
			if (pFanAlertConfigs.Count > 0)
				pFanAlertConfigs.Clear();
			
			if (pTemperatureAlertConfigs.Count > 0)
				pTemperatureAlertConfigs.Clear();
			
			if (pPowerAlertConfigs.Count > 0)
				pPowerAlertConfigs.Clear();
			
			try
			{
				// 取得hardware monitor的scan time
				XDocument xmlDoc = XDocument.Load(FilePath);
				string attributeValue = xmlDoc.Root.Attribute(STR_XML_ATRRIBYTE_SCANTIME).Value;
				cycleDetection = System.Int32.Parse(attributeValue);
				
				// 取得警示規則
				XElement rootElement = XElement.Load(FilePath);
				SystemAlertDataConfig alertDataConfig = null;
				
				// Same sorting as the four-list overload, with power added. A Type that matches
				// none of the five is discarded.
				foreach (XElement element in rootElement.Elements())
				{
					alertDataConfig = this.DeSerializer(element);
					
					if ( alertDataConfig.Type == SensorTypes.Frequency )
					{
						pFrequencyAlertConfigs.Add(alertDataConfig);
					}
					
					if ( alertDataConfig.Type == SensorTypes.Voltage )
					{
						pVoltageAlertConfigs.Add(alertDataConfig);
					}
					
					if ( alertDataConfig.Type == SensorTypes.Fan )
					{
						pFanAlertConfigs.Add(alertDataConfig);
					}
					
					if ( alertDataConfig.Type == SensorTypes.Temperature )
					{
						pTemperatureAlertConfigs.Add(alertDataConfig);
					}
					
					if ( alertDataConfig.Type == SensorTypes.Power )
					{
						pPowerAlertConfigs.Add(alertDataConfig);
					}
				}
			}
			catch
			{
				throw;
			}
		}
		
		
		/// <summary>
		/// 將alert系統設定寫入到XML，並存檔。
		/// </summary>
		/// 
		/// <param name="cycleDetection">參考到hardware monitor的掃描時間，將以秒為單位存放。</param>
		/// <param name="pFanAlertConfigs">記錄包含fan sensor吐出警示條件與狀態的集合。</param>
		/// <param name="pTemperatureAlertConfigs">記錄包含temperature sensor吐出警示條件與狀態的集合。</param>
		/// 
		/// <exception cref="System.IO.FileNotFoundException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public void Write(	
								int cycleDetection,
								ref List<SystemAlertDataConfig> pFanAlertConfigs,
								ref List<SystemAlertDataConfig> pTemperatureAlertConfigs
						)
        {
			// These checks run before the file is touched, so a bad path or an empty list leaves
			// any existing file in place.
			if (this.FilePath.Length == 0)
				throw new FileNotFoundException();
			
            // Both lists must be non-empty. An empty one throws ArgumentException.
            if (pFanAlertConfigs.Count == 0)
				throw new ArgumentException();
			
            if (pTemperatureAlertConfigs.Count == 0)
				throw new ArgumentException();
			
			// 如果檔案已存在，則先刪掉
			if (File.Exists(this.FilePath))
				File.Delete(this.FilePath);
			
            // The old file is deleted just above, outside this try and before the XML is built. If
            // building or saving fails, the old settings are already gone. Deleting first also
            // matters because each write leaves the file hidden, and creating a file over an
            // existing hidden file fails on Windows.
            try
			{
				// The root carries cycleDetection as an attribute. Fan entries are written before
				// temperature entries, and Read sees them in that order.
				XElement rootElement = new XElement
				(
					STR_XML_ROOT_ELEMENT_NAME,
					new XAttribute(STR_XML_ATRRIBYTE_SCANTIME, cycleDetection)
				);
				// 風扇狀態
				foreach (SystemAlertDataConfig fanAlertConfig in pFanAlertConfigs)
				{
					// XmlGenerater turns each config into an element that DeSerializer can later
					// read back as SystemAlertDataConfig.
					XElement fanXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(fanAlertConfig);
					rootElement.Add(fanXmlElement);
				}
				
				// 溫度狀態
				foreach (SystemAlertDataConfig temperatureAlertConfig in pTemperatureAlertConfigs)
				{
					XElement temperatureXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(temperatureAlertConfig);
					rootElement.Add(temperatureXmlElement);
				}
				
				// The file is saved from scratch, since the old one was removed.
				rootElement.Save(this.FilePath);
				
				// 檔案設為隱藏權限
		        FileAttributes attrs = File.GetAttributes(this.FilePath);
        		// The Hidden flag is added only when it is missing, and the file's other
        		// attributes are kept.
        		if ((attrs & FileAttributes.Hidden) != FileAttributes.Hidden)
					File.SetAttributes(this.FilePath, File.GetAttributes(this.FilePath) | FileAttributes.Hidden);
			}
			catch
			{
				throw;
			}
        }
        
        
        /// <summary>
		/// 將alert系統設定寫入到XML，並存檔。
		/// </summary>
		/// 
		/// <param name="cycleDetection">參考到hardware monitor的掃描時間，將以秒為單位存放。</param>
		/// <param name="pFrequencyAlertConfigs">記錄包含frequency sensor吐出警示條件與狀態的集合。</param>
		/// <param name="pVoltageAlertConfigs">記錄包含voltage sensor吐出警示條件與狀態的集合。</param>
		/// <param name="pFanAlertConfigs">記錄包含fan sensor吐出警示條件與狀態的集合。</param>
		/// <param name="pTemperatureAlertConfigs">記錄包含temperature sensor吐出警示條件與狀態的集合。</param>
		/// 
		/// <exception cref="System.IO.FileNotFoundException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public void Write(	
								int cycleDetection,
								ref List<SystemAlertDataConfig> pFrequencyAlertConfigs,
								ref List<SystemAlertDataConfig> pVoltageAlertConfigs,
								ref List<SystemAlertDataConfig> pFanAlertConfigs,
								ref List<SystemAlertDataConfig> pTemperatureAlertConfigs
						)
        {
			// An empty path throws before any list is checked or any file is deleted.
			if (this.FilePath.Length == 0)
				throw new FileNotFoundException();
			
            // All four lists must be non-empty. If any is empty, ArgumentException is thrown and
            // the existing file stays untouched.
            if ( pFrequencyAlertConfigs.Count == 0 || pVoltageAlertConfigs.Count == 0 || 
				pFanAlertConfigs.Count == 0 || pTemperatureAlertConfigs.Count == 0)
				throw new ArgumentException();
			
			// 如果檔案已存在，則先刪掉
			if (File.Exists(this.FilePath))
				File.Delete(this.FilePath);
			
            // The old file has already been deleted outside this try, so a failure while building
            // or saving leaves no file at all.
            try
			{
				// Entries are written in a fixed order: frequency, voltage, fan, temperature.
				XElement rootElement = new XElement
				(
					STR_XML_ROOT_ELEMENT_NAME,
					new XAttribute(STR_XML_ATRRIBYTE_SCANTIME, cycleDetection)
				);
				
				// 頻率狀態
				foreach (SystemAlertDataConfig frequencyAlertConfig in pFrequencyAlertConfigs)
				{
					// Each config becomes one child element that DeSerializer can read back.
					XElement frequencyXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(frequencyAlertConfig);
					rootElement.Add(frequencyXmlElement);
				}
				
				// 電壓狀態
				foreach (SystemAlertDataConfig voltageAlertConfig in pVoltageAlertConfigs)
				{
					XElement voltageXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(voltageAlertConfig);
					rootElement.Add(voltageXmlElement);
				}
				
				// 風扇狀態
				foreach (SystemAlertDataConfig fanAlertConfig in pFanAlertConfigs)
				{
					XElement fanXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(fanAlertConfig);
					rootElement.Add(fanXmlElement);
				}
				
				// 溫度狀態
				foreach (SystemAlertDataConfig temperatureAlertConfig in pTemperatureAlertConfigs)
				{
					XElement temperatureXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(temperatureAlertConfig);
					rootElement.Add(temperatureXmlElement);
				}
				
				// The file is saved from scratch, since the old one was removed.
				rootElement.Save(this.FilePath);
				
				// 檔案設為隱藏權限
		        FileAttributes attrs = File.GetAttributes(this.FilePath);
        		// The Hidden flag is added only when it is missing, and the other attributes are
        		// kept.
        		if ((attrs & FileAttributes.Hidden) != FileAttributes.Hidden)
					File.SetAttributes(this.FilePath, File.GetAttributes(this.FilePath) | FileAttributes.Hidden);
			}
			catch
			{
				throw;
			}
        }
        
        /// <summary>
		/// 將alert系統設定寫入到XML，並存檔。
		/// </summary>
		/// 
		/// <param name="cycleDetection">參考到hardware monitor的掃描時間，將以秒為單位存放。</param>
		/// <param name="pFrequencyAlertConfigs">記錄包含frequency sensor吐出警示條件與狀態的集合。</param>
		/// <param name="pVoltageAlertConfigs">記錄包含voltage sensor吐出警示條件與狀態的集合。</param>
		/// <param name="pFanAlertConfigs">記錄包含fan sensor吐出警示條件與狀態的集合。</param>
		/// <param name="pTemperatureAlertConfigs">記錄包含temperature sensor吐出警示條件與狀態的集合。</param>
		/// <param name="pPowerAlertConfigs">記錄包含power sensor吐出警示條件與狀態的集合。</param>
		/// 
		/// <exception cref="System.IO.FileNotFoundException"></exception>
		/// <exception cref="System.ArgumentException"></exception>
		public void Write(	
								int cycleDetection,
								ref List<SystemAlertDataConfig> pFrequencyAlertConfigs,
								ref List<SystemAlertDataConfig> pVoltageAlertConfigs,
								ref List<SystemAlertDataConfig> pFanAlertConfigs,
								ref List<SystemAlertDataConfig> pTemperatureAlertConfigs,
								ref List<SystemAlertDataConfig> pPowerAlertConfigs
						)
        {
			// An empty path throws before anything else is checked or deleted.
			if (this.FilePath.Length == 0)
				throw new FileNotFoundException();
			
            // The power list is not part of this check. An empty power list is accepted and simply
            // writes no power entries.
            if ( pFrequencyAlertConfigs.Count == 0 || pVoltageAlertConfigs.Count == 0 || 
				pFanAlertConfigs.Count == 0 || pTemperatureAlertConfigs.Count == 0)
				throw new ArgumentException();
			
			// 如果檔案已存在，則先刪掉
			if (File.Exists(this.FilePath))
				File.Delete(this.FilePath);
			
            // The old file has already been deleted outside this try, so a failure from here on
            // leaves no file at all.
            try
			{
				// Entries are written in a fixed order: frequency, voltage, fan, temperature, then
				// power.
				XElement rootElement = new XElement
				(
					STR_XML_ROOT_ELEMENT_NAME,
					new XAttribute(STR_XML_ATRRIBYTE_SCANTIME, cycleDetection)
				);
				
				// 頻率狀態
				foreach (SystemAlertDataConfig frequencyAlertConfig in pFrequencyAlertConfigs)
				{
					XElement frequencyXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(frequencyAlertConfig);
					rootElement.Add(frequencyXmlElement);
				}
				
				// 電壓狀態
				foreach (SystemAlertDataConfig voltageAlertConfig in pVoltageAlertConfigs)
				{
					XElement voltageXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(voltageAlertConfig);
					rootElement.Add(voltageXmlElement);
				}
				
				// 風扇狀態
				foreach (SystemAlertDataConfig fanAlertConfig in pFanAlertConfigs)
				{
					XElement fanXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(fanAlertConfig);
					rootElement.Add(fanXmlElement);
				}
				
				// 溫度狀態
				foreach (SystemAlertDataConfig temperatureAlertConfig in pTemperatureAlertConfigs)
				{
					XElement temperatureXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(temperatureAlertConfig);
					rootElement.Add(temperatureXmlElement);
				}
				
				// 功率狀態
				foreach (SystemAlertDataConfig powerAlertConfig in pPowerAlertConfigs)
				{
					// Power entries go last, after all the other sensor types.
					XElement powerXmlElement = XmlGenerater.ToXElement<SystemAlertDataConfig>(powerAlertConfig);
					rootElement.Add(powerXmlElement);
				}
				
				// The file is saved from scratch, since the old one was removed.
				rootElement.Save(this.FilePath);
				
				// 檔案設為隱藏權限
		        FileAttributes attrs = File.GetAttributes(this.FilePath);
        		// The Hidden flag is added only when it is missing, and the other attributes are
        		// kept.
        		if ((attrs & FileAttributes.Hidden) != FileAttributes.Hidden)
					File.SetAttributes(this.FilePath, File.GetAttributes(this.FilePath) | FileAttributes.Hidden);
			}
			catch
			{
				throw;
			}
        }
        
        #endregion
        
        #region Private Methods
        
        /// <summary>
        /// Builds a new XmlSerializer on every call and reads the element through its reader. If
        /// the element's name or content does not match what the serializer expects for
        /// SystemAlertDataConfig, it throws.
        /// </summary>
        private SystemAlertDataConfig DeSerializer(XElement element)
        {
	   		XmlSerializer xmlSerializer = new XmlSerializer(typeof(SystemAlertDataConfig));
		
			return (SystemAlertDataConfig)xmlSerializer.Deserialize(element.CreateReader());
        }
		
		#endregion
	}
}
