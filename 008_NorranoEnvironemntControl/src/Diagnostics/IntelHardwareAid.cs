/*
 * Intel version of the fingerprint checker: it writes the processor signature, BIOS version and
 * board model under the base class's subkey and compares them later. Its IsHardwareDifferent
 * checks only the BIOS version and then the board model. A processor change therefore shows up
 * only through IsProcessorDifferent, and never in ChangeStatus.
 */
using Microsoft.Win32;

using Norrano.EnvironemntControl.Mainboard;
using Norrano.EnvironemntControl.Processor;
using Norrano.WinRegistry;

namespace Norrano.EnvironemntControl.Diagnostics
{
	class IntelHardwareAid : HardwareAssistance
	{
		public IntelHardwareAid()
		{
			InitObjects();
		}
		
		public override void CreateHardwareRegInfo()
		{
			CreateInfo();
		}
		
		/// <summary>
		/// Stops at the first difference, checking the BIOS before the model. When neither differs,
		/// ChangeStatus is left unchanged.
		/// </summary>
		public override bool IsHardwareDifferent()
		{
			bool res = false;
			
			res = this.CheckBiosDifferent();
			
			if (res)
			{
				this.ChangeStatus = HadwareChangeStatus.HwChange_BiosVersion;
				return res;
			}
			
			res = this.CheckModelDifferent();
			
			if (res)
			{
				this.ChangeStatus = HadwareChangeStatus.HwChange_MotherboardModel;
				return res;
			}
			
			return res;
		}
		
		public override bool IsProcessorDifferent()
		{
			return this.CheckProcessorDifferent();
		}
		
		
		// Methods
		
		private void InitObjects(GenericCPU genericCpu = null)
		{
			if (genericCpu != null)
				m_genericCpuMgr = genericCpu;
			else
				m_genericCpuMgr = new GenericCPU();
			
			if (m_mbInfo == null)
				m_mbInfo = new Mainboard.Motherboard();
			
			if (m_regHandler == null)
				m_regHandler = new RegistryKeyHandle();
		}
		
		/// <summary>
		/// None of the three writes is guarded by a catch. If a later write throws, the values
		/// already written stay in the registry.
		/// </summary>
		private void CreateInfo()
		{
			uint cpuValue = 0;
			
			if (m_genericCpuMgr != null)
			{
				cpuValue = m_genericCpuMgr.ProcessorSignature;
				m_regHandler.WriteDwordValue(Microsoft.Win32.RegistryHive.LocalMachine, this.SubkeyPath, HardwareAssistance.REG_CPU_SIGNATURE_NAME, cpuValue);
			}
			
			if (m_mbInfo != null)
			{
				m_regHandler.WriteStringValue(Microsoft.Win32.RegistryHive.LocalMachine, this.SubkeyPath, HardwareAssistance.REG_MB_VERSION_NAME, m_mbInfo.BiosVersion);
				m_regHandler.WriteStringValue(Microsoft.Win32.RegistryHive.LocalMachine, this.SubkeyPath, HardwareAssistance.REG_MB_MODEL_NAME, m_mbInfo.Model);
			}
		}
		
		/// <summary>
		/// An exception from the read or the comparison is caught and reported as no processor
		/// change.
		/// </summary>
		private bool CheckProcessorDifferent()
		{
			bool res = false;
			
			uint value = 0;
			
			if (m_genericCpuMgr == null)
				return res;
			
			try
			{
				m_regHandler.ReadDwordValue(Microsoft.Win32.RegistryHive.LocalMachine, this.SubkeyPath, HardwareAssistance.REG_CPU_SIGNATURE_NAME, ref value);
				
				byte result = (m_genericCpuMgr.ProcessorSignature == value) ? (byte)0 : (byte)1;
				
				res = result != 0;
				
				if (res == true)
					return res;
			}
			catch
			{
				res = false;
			}
			
			return res;
		}
	}
}
