using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Profiles;
using Norrano.EasyTune.Overclock.QuickBoost;
using Norrano.NativeAPI;
using Norrano.Utilities;

namespace Norrano.EasyTune.Overclock
{
    /// <summary>
    /// Reads the BIOS tuning items of the OVERCLOCK_CONTROL_TYPE groups, applies them, and keeps
    /// them in profile files. A profile exported here holds the groups in the order of
    /// OVERCLOCK_CONTROL_TYPE; reading it into fewer lists puts the remaining groups into the last
    /// list, so the memory items always come in the second list.
    /// </summary>
    public class OverclockControl
    {
        #region Constants

        /// <summary>
        /// MSR_PLATFORM_INFO; its bit 28 tells that the turbo ratio can be changed while running.
        /// </summary>
        private const UInt32 MSR_PLATFORM_INFO = 0xCE;
        private const int BIT_PROGRAMMABLE_RATIO_LIMIT = 28;

        private static readonly OVERCLOCK_CONTROL_TYPE[] m_profileTypes = new OVERCLOCK_CONTROL_TYPE[]
        {
            OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_FREQUENCY,
            OVERCLOCK_CONTROL_TYPE.MEMORY,
            OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE,
            OVERCLOCK_CONTROL_TYPE.MULTIPLIER_CONTROL,
            OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_GRAPHICS,
            OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_POWER
        };

        #endregion

        #region Properties

        /// <summary>
        /// Quick Boost is applied while the system runs, because the processor takes a new turbo
        /// ratio at run time.
        /// </summary>
        public bool IsAutoQuickBoost
        {
            get
            {
                UInt64 value = 0;

                return NativeYccMethods.ReadMSR(MSR_PLATFORM_INFO, out value) && BitWiseHelper.IsBitSet((UInt32)value, BIT_PROGRAMMABLE_RATIO_LIMIT);
            }
        }

        /// <summary>
        /// A Pentium whose ratio can be raised.
        /// </summary>
        public bool IsPentiumK
        {
            get
            {
                return ReadProcessorValue(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_PROCNAME).Contains("Pentium") && new QuickBoostControl(this).IsSupport;
            }
        }

        #endregion

        #region Public Methods

        public void GetData(OVERCLOCK_CONTROL_TYPE type, ref List<TuningConfigData> pDatas)
        {
            pDatas.Clear();
            pDatas.AddRange(EasySetupControl.Read((UInt32)type));
        }

        /// <summary>
        /// Applies the entries of every list; pNeedReboot is set when a value changed.
        /// </summary>
        public void SetData(ref List<SaveTunningConfigData> pDatas1, ref List<SaveTunningConfigData> pDatas2,
                            ref List<SaveTunningConfigData> pDatas3, ref List<SaveTunningConfigData> pDatas4, ref bool pNeedReboot)
        {
            pNeedReboot = EasySetupControl.Write(pDatas1, pDatas2, pDatas3, pDatas4);
        }

        public void SetData(ref List<SaveTunningConfigData> pDatas1, ref List<SaveTunningConfigData> pDatas2,
                            ref List<SaveTunningConfigData> pDatas3, ref List<SaveTunningConfigData> pDatas4,
                            ref List<SaveTunningConfigData> pDatas5, ref bool pNeedReboot)
        {
            pNeedReboot = EasySetupControl.Write(pDatas1, pDatas2, pDatas3, pDatas4, pDatas5);
        }

        /// <summary>
        /// Writes every group of the current settings to a new profile file.
        /// </summary>
        public void CreateExportProfile(string filePath)
        {
            List<SaveTunningConfigData>[] groups = new List<SaveTunningConfigData>[m_profileTypes.Length];
            TuningConfigDataConverter converter = new TuningConfigDataConverter();

            for (int i = 0; i < m_profileTypes.Length; i++)
            {
                List<TuningConfigData> datas = EasySetupControl.Read((UInt32)m_profileTypes[i]);

                groups[i] = new List<SaveTunningConfigData>();
                converter.ToSaveTunningConfigData(ref datas, ref groups[i]);
            }

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            OverclockProfileManagement.Write(filePath, groups);
        }

        public void ReadDataFromProfile(string filePath, ref List<SaveTunningConfigData> pDatas1, ref List<SaveTunningConfigData> pDatas2,
                                        ref List<SaveTunningConfigData> pDatas3, ref List<SaveTunningConfigData> pDatas4)
        {
            OverclockProfileManagement.Read(filePath, pDatas1, pDatas2, pDatas3, pDatas4);
        }

        public void ReadDataFromProfile(string filePath, ref List<SaveTunningConfigData> pDatas1, ref List<SaveTunningConfigData> pDatas2,
                                        ref List<SaveTunningConfigData> pDatas3, ref List<SaveTunningConfigData> pDatas4,
                                        ref List<SaveTunningConfigData> pDatas5)
        {
            OverclockProfileManagement.Read(filePath, pDatas1, pDatas2, pDatas3, pDatas4, pDatas5);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// One processor fact, as the CPU driver reports it.
        /// </summary>
        internal static string ReadProcessorValue(YCC_UNITED_FLAG_DEFINE flag)
        {
            StringBuilder value = new StringBuilder();

            NativeCpuApi.GBFunc2(flag, 0, new StringBuilder(), value);
            return value.ToString();
        }

        #endregion
    }
}
