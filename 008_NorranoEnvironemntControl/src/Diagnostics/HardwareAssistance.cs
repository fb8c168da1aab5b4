/*
 * Shared base for the vendor-specific fingerprint checkers. It builds the registry subkey
 * SOFTWARE\NORRANO\<project>\Verification from a project name. It holds the motherboard, processor
 * and registry helper objects, which subclasses must create. It also compares the stored BIOS
 * version and board model with live values. Each comparison swallows exceptions and returns false,
 * so a failed read looks the same as unchanged hardware. Subclasses supply the processor
 * comparison and decide the order of checks in IsHardwareDifferent.
 */
using Microsoft.Win32;

using Norrano.EnvironemntControl.Mainboard;
using Norrano.EnvironemntControl.Processor;
using Norrano.WinRegistry;

namespace Norrano.EnvironemntControl.Diagnostics
{
	abstract class HardwareAssistance
	{
		protected const string REG_SUBKEY_ROOT = @"SOFTWARE\NORRANO";
		protected const string REG_SUBKEY_FOLDER = @"Verification";
		protected const string REG_DEFAULT_PROJECT_NAME = @"EasyTune";
		
		protected const string REG_CPU_SIGNATURE_NAME = @"ProcessorSignature";
		protected const string REG_MB_VERSION_NAME = @"MoboBiosVersion";
		protected const string REG_MB_MODEL_NAME = @"MoboModel";
		
		// System hardware info
		protected Motherboard m_mbInfo;
		protected GenericCPU m_genericCpuMgr;
		protected RegistryKeyHandle m_regHandler;
		
		public string ProjectName
		{
			get;
			protected set;
		}
		
		public string SubkeyPath
		{
			get;
			protected set;
		}
		
		public HadwareChangeStatus ChangeStatus
		{
			get;
			protected set;
		}
		
		
		public HardwareAssistance()
		{
			this.InitBaseObjects(HardwareAssistance.REG_DEFAULT_PROJECT_NAME);
		}
		
		/// <summary>
		/// An empty name is ignored, and a null name throws on Length. Otherwise ChangeStatus is
		/// reset to HwChange_None and SubkeyPath is rebuilt. Values stored under the old project
		/// name are not moved.
		/// </summary>
		public virtual void ChangeProjectName(string projectName)
		{
			if (projectName.Length == 0)
				return ;
			
			// init objects
			this.InitBaseObjects(projectName);
		}
		
		public abstract void CreateHardwareRegInfo();
		
		public virtual bool IsBiosVersionAndModelDifferent()
		{
			return this.CheckBiosVersionAndModelDifferent();
		}
		
		public virtual bool IsBiosDifferent()
		{
			return this.CheckBiosDifferent();
		}
		
		public virtual bool IsModelDifferent()
		{
			return this.CheckModelDifferent();
		}
		
		public abstract bool IsHardwareDifferent();
		public abstract bool IsProcessorDifferent();
		
		/// <summary>
		/// A stored signature of zero, or any read failure, counts as no fingerprint recorded. This
		/// method uses its own registry helper, so it does not depend on m_regHandler being set.
		/// </summary>
		public virtual bool IsHardwareRegInfoExist()
		{
			bool res = false;
			uint value = 0;
			
			RegistryKeyHandle regHelper = new RegistryKeyHandle();
			
			try
			{
				regHelper.ReadDwordValue(RegistryHive.LocalMachine, this.SubkeyPath, HardwareAssistance.REG_CPU_SIGNATURE_NAME, ref value);
				
				res = value != 0;
			}
			catch
			{
				res = false;
			}
			
			return res;
		}
		
		/// <summary>
		/// Both checks always run, and the result is true if either one differs.
		/// </summary>
		protected bool CheckBiosVersionAndModelDifferent()
		{
			bool res = false;
			bool diffBios = false , diffModel = false;
			
			try
			{
				diffBios = this.CheckBiosDifferent();
				diffModel = this.CheckModelDifferent();
				
				res = diffBios ? true : diffModel;
			}
			catch
			{
				res = false;
			}
			
			return res;
		}
		
		/// <summary>
		/// BIOS versions are compared with case-sensitive, ordinal string inequality, unlike the
		/// model check below. If m_regHandler was never set, the call throws, and the catch reports
		/// no change.
		/// </summary>
		protected bool CheckBiosDifferent()
		{
			bool res = false;
			
			if (m_mbInfo == null)
				return res;
			
			try
			{
				string regStrValue;
				
				m_regHandler.ReadStringValue(Microsoft.Win32.RegistryHive.LocalMachine, this.SubkeyPath, HardwareAssistance.REG_MB_VERSION_NAME, out regStrValue);
				
				res = (m_mbInfo.BiosVersion != regStrValue) ? true : false;
			}
			catch
			{
				res = false;
			}
			
			return res;
		}
		
		protected bool CheckModelDifferent()
		{
			bool res = false;
			
			if (m_mbInfo == null)
				return res;
			
			try
			{
				string regStrValue;
				byte result = 0;
				
				m_regHandler.ReadStringValue(Microsoft.Win32.RegistryHive.LocalMachine, this.SubkeyPath, HardwareAssistance.REG_MB_MODEL_NAME, out regStrValue);
				
				// The comparison ignores case, so "ABC" and "abc" count as the same model. A zero
				// result means equal, which maps to "not different".
				result = (System.String.Compare(m_mbInfo.Model, regStrValue, true) == 0) ? (byte)0 : (byte)1;
				
				res = result != 0;
			}
			catch
			{
				res = false;
			}
			
			return res;
		}
		
		
		/// <summary>
		/// The order matters: ProjectName must be set before RetrieveSubKey, which reads it. With
		/// "EasyTune" the path becomes SOFTWARE\NORRANO\EasyTune\Verification.
		/// </summary>
		protected void InitBaseObjects(string projectName)
		{
			this.ProjectName = projectName;
			this.ChangeStatus = HadwareChangeStatus.HwChange_None;
			
			string subkey = string.Empty;
			this.RetrieveSubKey(ref subkey);
			this.SubkeyPath = subkey;
		}
		
		protected void RetrieveSubKey(ref string pSubkey)
		{
			pSubkey = string.Format
			(
				@"{0}\{1}\{2}",
				HardwareAssistance.REG_SUBKEY_ROOT,
				this.ProjectName, 
				HardwareAssistance.REG_SUBKEY_FOLDER
			);
		}
	}
}
