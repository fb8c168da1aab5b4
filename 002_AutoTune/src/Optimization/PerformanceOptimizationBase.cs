/*
 * Holds what every processor-specific optimizer shares: the support flag, the temperature, voltage
 * and ratio ceilings and the default ratio, all false or zero until a subclass sets them, plus
 * abstract ratio and Vcore accessors. It also owns a ProcessorSettingRecord through which
 * subclasses store and read back the requested core ratio. A helper pulls a leading number out of
 * a comma-separated list of settings.
 */
using System;
using System.Collections.Generic;

using Norrano.StressTest;
using Norrano.StressTest.SettingRecords;
using Norrano.Utilities;
using Norrano.EnvironemntControl.DataStructure;

namespace AutoTune.Optimization
{
    internal abstract class PerformanceOptimizationBase
    {
        protected ProcessorSettingRecord m_processorSettingRecordMgr;

        public PerformanceOptimizationBase()
        {
            IsSupported = false;
            MaximumTemperature = 0;
            MaximumVoltage = 0;
            MaximumRatio = 0;
            DefaultRatio = 0;
            m_processorSettingRecordMgr = new ProcessorSettingRecord();
        }

        public bool IsSupported { get; protected set; }

        public double MaximumTemperature { get; protected set; }

        public double MaximumVoltage { get; protected set; }

        public uint MaximumRatio { get; protected set; }

        public uint DefaultRatio { get; protected set; }

        public abstract bool SetRatio(uint newRatio);

        public abstract void GetRatio(out uint pCurrentRatio);

        public abstract bool SetVcore(double newVoltage);

        public abstract void GetVcore(out double pCurrentVoltage);

        /// <summary>
        /// Finds the first comma-separated item that contains the keyword, ignoring case, splits
        /// that item on '=' and parses the part before it as an integer. Example: text
        /// "3=Turbo,5=Eco" with keyword "eco" selects "5=eco" and returns 5. Blank input, no match,
        /// no '=' or a non-numeric prefix all give -1.
        /// </summary>
        protected int FindIndexOfKeyword(String specialText, String keyword)
        {
            int tKeywordIndex = -1;
            int tTotalItemCount = 0;
            String tKeyword = String.Empty;
            String tItemText = String.Empty;
            String tFoundConifg = String.Empty;
            String tTmpConifg = String.Empty;

            if (String.IsNullOrEmpty(specialText) || String.IsNullOrWhiteSpace(specialText))
            {
                return tKeywordIndex;
            }

            if (String.IsNullOrEmpty(keyword) || String.IsNullOrWhiteSpace(keyword))
            {
                return tKeywordIndex;
            }

            tKeyword = keyword.ToLower();
            List<String> tConfigCol = new List<string>();
            StringToken.Split(specialText, ",", ref tConfigCol);
            if (tConfigCol.Count == 0)
            {
                return tKeywordIndex;
            }

            foreach (String iConfigItem in tConfigCol)
            {
                tItemText = iConfigItem.ToLower();
                // A plain substring test, so "eco" also matches an item such as "ecomode"; only
                // the first match is used.
                if (tItemText.IndexOf(tKeyword) != -1)
                {
                    tFoundConifg = tItemText;
                    break;
                }
            }

            if (string.IsNullOrEmpty(tFoundConifg) || string.IsNullOrWhiteSpace(tFoundConifg))
            {
                return tKeywordIndex;
            }

            List<String> tConfigItemCol = new List<string>();
            StringToken.Split(tFoundConifg, "=", ref tConfigItemCol);
            if (tConfigItemCol.Count < 2)
            {
                return tKeywordIndex;
            }

            tTmpConifg = tConfigItemCol[0];
            if ((string.IsNullOrEmpty(tTmpConifg)) || (string.IsNullOrWhiteSpace(tTmpConifg)))
            {
                return tKeywordIndex;
            }

            if (int.TryParse(tTmpConifg, out tTotalItemCount))
            {
                tKeywordIndex = tTotalItemCount;
            }
            return tKeywordIndex;
        }

        /// <summary>
        /// Skipped when the record manager is null; otherwise the ratio goes straight to
        /// ProcessorSettingRecord.
        /// </summary>
        protected void WriteCoreRatio4Repository(uint newCoreRatio)
        {
            if (m_processorSettingRecordMgr == null)
            {
                return;
            }
            m_processorSettingRecordMgr.WriteRatio(newCoreRatio);
        }


        /// <summary>
        /// The out value is zeroed first, so a null record manager reads as ratio 0.
        /// </summary>
        protected void ReadCoreRatio4Repository(out uint pCurrentCoreRatio)
        {
            pCurrentCoreRatio = 0;
            if (m_processorSettingRecordMgr == null)
            {
                return;
            }
            m_processorSettingRecordMgr.ReadRatio(out pCurrentCoreRatio);
        }
    }
}
