/*
 * Manages the registry record a project keeps about its hardware under the subkey
 * SOFTWARE\NORRANO\<project>\Verification. On construction it picks an Intel or AMD hardware
 * helper from the CPU vendor, switches that helper to the project name, and computes the subkey
 * path. The existence, creation and model-difference checks are handed to the helper, while
 * ReviseModel writes the current board model itself.
 */
using Norrano.EnvironemntControl.Diagnostics;
using Norrano.EnvironemntControl.Processor;
using Norrano.WinRegistry;
using Microsoft.Win32;
using System;

namespace Norrano.EnvironemntControl.Mainboard
{
    public class MotherboardVerification
    {
        //==================================================================================================================
        //  Constant Definition
        //==================================================================================================================
        protected const String REG_SUBKEY_ROOT = @"SOFTWARE\NORRANO";
        /// <summary>
        /// Combined with REG_SUBKEY_ROOT and the project name to form the subkey. The default
        /// project gives SOFTWARE\NORRANO\EasyTune\Verification.
        /// </summary>
        protected const String REG_SUBKEY_FOLDER = "Verification";
        protected const String REG_DEFAULT_PROJECT_NAME = "EasyTune";
        /// <summary>
        /// Value name under which ReviseModel stores the board model.
        /// </summary>
        protected const String REG_MB_MODEL_NAME = "MoboModel";

        //==================================================================================================================
        //  Global Variable Definition
        //==================================================================================================================
        private HardwareAssistance m_hardwareHelper;
        /// <summary>
        /// Registry writer used only by ReviseModel.
        /// </summary>
        private RegistryKeyHandle m_registryMgr;

        //==================================================================================================================
        //  Interface Function Definition
        //==================================================================================================================
        public MotherboardVerification()
        {
            this.InitObjects(REG_DEFAULT_PROJECT_NAME);
        }

        public MotherboardVerification(String projectName)
        {
            // An empty name falls back to EasyTune, and any other name is used exactly as given.
            String temp = projectName.Length > 0 ? projectName : REG_DEFAULT_PROJECT_NAME;

            this.InitObjects(temp);
        }

        public String ProjectName
        {
            get;
            protected set;
        }

        public String SubkeyPath
        {
            get;
            protected set;
        }

        //==================================================================================================================
        //  Function Name   : CreateHardwareRegInfo
        //  Description     : Create hardware registry information.
        //  Date            : 2014/6/4
        //  Parameters      : None.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public void CreateHardwareRegInfo()
        {
            // Creation is left to the helper, which InitObjects has already switched to this
            // project's name.
            if (m_hardwareHelper == null)
                return;

            m_hardwareHelper.CreateHardwareRegInfo();
        }

        //==================================================================================================================
        //  Function Name   : IsHardwareRegInfoExist
        //  Description     : Check if the hardware registry information was exist or not.
        //  Date            : 2014/6/4
        //  Parameters      : None.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public bool IsHardwareRegInfoExist()
        {
            if (m_hardwareHelper == null)
                return false;

            return m_hardwareHelper.IsHardwareRegInfoExist();
        }

        //==================================================================================================================
        //  Function Name   : ReviseModel
        //  Description     : Revise mainboard model.
        //  Date            : 2014/6/25
        //  Parameters      : None.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public void ReviseModel()
        {
            // A new Motherboard is built on each call, which repeats the board info and PCI reads.
            // Its model is written to the MoboModel value under HKEY_LOCAL_MACHINE at SubkeyPath
            // only when it is non-empty, and otherwise the stored value is left as it was.
            Motherboard functor = new Motherboard();
            if (m_registryMgr != null && functor.Model.Length > 0)
            {
                m_registryMgr.WriteStringValue(RegistryHive.LocalMachine, this.SubkeyPath, MotherboardVerification.REG_MB_MODEL_NAME, functor.Model);
            }
        }

        //==================================================================================================================
        //  Function Name   : IsModelDifferent
        //  Description     : Check if the mainboard models are the same or not.
        //  Date            : 2014/6/25
        //  Parameters      : None.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        public bool IsModelDifferent()
        {
            // Returns false when no helper exists, and otherwise returns the helper's own
            // comparison result.
            if (m_hardwareHelper == null)
                return false;

            return m_hardwareHelper.IsModelDifferent();
        }

        //==================================================================================================================
        //  Function Name   : RetrieveSubKey
        //  Description     : Retrieve subkey which you want to access.
        //  Date            : 2014/6/25
        //  Parameters      : pSubkey          [out]   :   Subkey.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        protected void RetrieveSubKey(ref String pSubkey)
        {
            // Reads ProjectName, so it must run after that property is set. For a project named
            // Tuner it gives SOFTWARE\NORRANO\Tuner\Verification.
            pSubkey = String.Format(@"{0}\{1}\{2}", REG_SUBKEY_ROOT, this.ProjectName, REG_SUBKEY_FOLDER);
        }

        //==================================================================================================================
        //  Function Name   : InitObjects
        //  Description     : Init. hardware function objects.
        //  Date            : 2014/6/24
        //  Parameters      : projectName          [in]    :   Project name.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void InitObjects(String projectName)
        {
            // Any vendor other than Intel gets the AMD helper.
            GenericCPU cpuFunctor = new GenericCPU();
            if (ProcessorVender.Intel == cpuFunctor.Vendor)
            {
                m_hardwareHelper = new IntelHardwareAid();
            }
            else
            {
                m_hardwareHelper = new AmdHardwareAid();
            }

            // The comparison ignores case, so the helper is renamed only when the names differ in
            // more than letter case.
            if (0 != String.Compare(m_hardwareHelper.ProjectName, projectName, true))
            {
                m_hardwareHelper.ChangeProjectName(projectName);
            }

            m_registryMgr = new RegistryKeyHandle();
            this.ProjectName = projectName;
            // projectName is reused as the ref output, so after this call it holds the full subkey
            // path instead of the name. ProjectName was set just before because RetrieveSubKey
            // reads it.
            this.RetrieveSubKey(ref projectName);
            this.SubkeyPath = projectName;
        }
    }
}
