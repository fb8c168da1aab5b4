using System;
using System.Collections.Generic;
using System.Linq;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock;
using Norrano.EasyTune.Common.Profiles;
using Norrano.NativeAPI;

namespace Norrano.EasyTune.Overclock
{
    /// <summary>
    /// Reads and applies the BIOS tuning items of the OverClockControlTypes groups, and keeps the
    /// processor frequency, processor voltage, memory frequency and AWP groups in the numbered
    /// profiles.
    /// </summary>
    public class OverclockAdvancedControl : OverclockControl
    {
        #region Constants

        private static readonly OverClockControlTypes[] m_profileTypes = new OverClockControlTypes[]
        {
            OverClockControlTypes.OVERCLOCK_CPUFREQUENCY,
            OverClockControlTypes.VOLT_SETUP,
            OverClockControlTypes.OVERCLOCK_DRAMFREQUENCY,
            OverClockControlTypes.OVERCLOCK_AWP
        };

        #endregion

        #region Public Methods

        public void GetData(OverClockControlTypes type, ref List<TuningConfigData> pDatas)
        {
            pDatas.Clear();
            pDatas.AddRange(EasySetupControl.Read((UInt32)type));
        }

        /// <summary>
        /// Applies the entries that belong to the group; pNeedReboot tells whether a value changed.
        /// </summary>
        public void SetData(OverClockControlTypes type, ref List<SaveTunningConfigData> pDatas, out bool pNeedReboot)
        {
            pNeedReboot = EasySetupControl.Write((UInt32)type, pDatas);
        }

        public bool IsIntelCPU()
        {
            return ReadProcessorValue(YCC_UNITED_FLAG_DEFINE.GB_GET_YCC_CPUID_PROCNAME).Contains("Intel");
        }

        public void GetCurrentProfileIndex(out int pProfileIndex)
        {
            new OverclockProfileManagement().GetCurrentProfileIndex(out pProfileIndex);
        }

        /// <summary>
        /// The items of the four profile groups, with the values of the numbered profile laid over
        /// them when it exists.
        /// </summary>
        public void ReadDataFromProfile(int profileIndex, ref List<TuningConfigData> pDatas1, ref List<TuningConfigData> pDatas2,
                                        ref List<TuningConfigData> pDatas3, ref List<TuningConfigData> pDatas4)
        {
            List<TuningConfigData> none = new List<TuningConfigData>();
            bool bLoaded = false;

            GetData(m_profileTypes[0], ref pDatas1);
            GetData(m_profileTypes[1], ref pDatas2);
            GetData(m_profileTypes[2], ref pDatas3);
            GetData(m_profileTypes[3], ref pDatas4);

            new OverclockProfileManagement().ReadConfig(OverclockProfileManagement.FilePathOf(profileIndex), ref pDatas1, ref pDatas2,
                                                        ref pDatas3, ref pDatas4, ref none, ref none, true, true, out bLoaded);
        }

        public void WriteDataToProfile(int profileIndex, ref List<SaveTunningConfigData> pDatas1, ref List<SaveTunningConfigData> pDatas2,
                                       ref List<SaveTunningConfigData> pDatas3, ref List<SaveTunningConfigData> pDatas4)
        {
            OverclockProfileManagement.Write(OverclockProfileManagement.FilePathOf(profileIndex), pDatas1, pDatas2, pDatas3, pDatas4);
        }

        /// <summary>
        /// Energy saving (savingMode 1) sets the first coreCount processor frequency items to their
        /// lowest value; 0 sets them back to their defaults.
        /// </summary>
        public void SetSaving(int savingMode, int coreCount)
        {
            List<SaveTunningConfigData> saves = EasySetupControl.Read((UInt32)OverClockControlTypes.OVERCLOCK_CPUFREQUENCY).Take(coreCount).Select(data => new SaveTunningConfigData()
            {
                ApplicationId = data.ApplicationId,
                CurrentValue = (savingMode != 0 && data.ValueRanges.Count > 0) ? data.ValueRanges[0].BaseValue : data.DefaultValue,
                IsEditable = data.IsEditable
            }).ToList();

            EasySetupControl.Write(saves);
        }

        #endregion
    }
}
