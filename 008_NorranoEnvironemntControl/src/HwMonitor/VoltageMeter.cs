/*
 * Abstract base for voltage readers. A derived class reports whether its chip is supported through
 * Supported and how many channels it has through VoltageCount. It gives each channel's name by
 * index through GetDisplayName and the current readings by filling a list through
 * GetHardwareMonitorDatas. The base class holds the chip controller fields and HealthId for
 * derived classes and assigns none of them itself.
 */
using System.Collections.Generic;

using Norrano.EnvironemntControl.Sensor;

namespace Norrano.EnvironemntControl.HwMonitor
{
    /// <summary>
    /// 電壓感測器的基礎功能，初步檢查各式各樣晶片是否存在
    /// </summary>
    /// <remarks>
    /// Voltage sensor access controller
    /// </remarks>
    abstract class VoltageMeter
    {    
        /// <summary>
        /// The flag to indict chip support or not
        /// </summary>
        /// <remarks>
        /// The flag to indict chip support or not
        /// </remarks>
        public bool Supported { get; protected set; }

        /// <summary>
        /// The support total voltage channel count
        /// </summary>
        /// <remarks>
        /// The support total voltage channel count
        /// </remarks>
        public int VoltageCount { get; protected set; }
        
        /// <summary>
        /// Motherboard Ic chipset controller
        /// </summary>
        /// <remarks>
        /// Motherboard Ic chipset controller
        /// </remarks>
        protected IT87XX m_iteMgr;
        /// <summary>
        /// A second chip controller field next to m_iteMgr; like it, this class never assigns it,
        /// and derived classes set it.
        /// </summary>
        protected IT87XX m_ite8790Mgr;

        /// <summary>
        /// Motherboard health identification
        /// </summary>
		/// <remarks>
		/// 主機板的健康監測識別
		/// </remarks>        
		public MotherboardHealthIdentification HealthId { get; set; }

		/// <summary>
		/// VoltageMeter的建構式
		/// </summary>
		/// <remarks>
		/// Constructor
		/// </remarks>
        protected VoltageMeter()
        {
            
        }

        /// <summary>
        /// get Voltage name by index
        /// </summary>
        /// <param name="voltageIndex">port index search for control</param>
        /// <param name="pDisplayName">output description</param>
        /// <remarks>
        /// 拿取電壓對應的名字們
        /// </remarks>                
        public abstract void GetDisplayName(int voltageIndex, out string pDisplayName);
  
        /// <summary>
        /// System voltage
        /// </summary>
        /// <remarks>
        /// Control the mother board voltage
        /// </remarks>
        public abstract void GetHardwareMonitorDatas(ref List<float> pVoltageDatas);
    }
}
