using System;
using System.Collections.Generic;
using System.Linq;
using Norrano.EnvironemntControl.HwMonitor;

namespace EasyTune.Utilities.HardwareMonitor
{
    /// <summary>
    /// Orders the readings of a sensor type for the emphasis page: the reading it emphasizes comes
    /// first (the processor's clock, core voltage, temperature and fan), the others follow by
    /// DeviceUUID.
    /// </summary>
    static class HardwareMonitorDataSorter
    {
        #region Constants

        /// <summary>
        /// The titles that lead each type, the first found leading; compared ignoring case.
        /// </summary>
        private static readonly Dictionary<SensorTypes, string[]> m_emphasisTitles = new Dictionary<SensorTypes, string[]>()
        {
            { SensorTypes.Clock, new string[] { "CPU" } },
            { SensorTypes.Volt, new string[] { "CPU Vcore", "CPU VRIN" } },
            { SensorTypes.Temperature, new string[] { "CPU" } },
            { SensorTypes.Fan, new string[] { "CPU Fan" } }
        };

        #endregion

        #region Public Methods

        public static void Sort(SensorTypes targetType, ref HardwareMonitoredControlConfigDataCollection pDatas)
        {
            string[] titles = m_emphasisTitles.ContainsKey(targetType) ? m_emphasisTitles[targetType] : new string[0];
            List<HardwareMonitoredControlConfigData> sortedDatas = pDatas.OrderBy(data => RankOf(titles, data.Title))
                                                                         .ThenBy(data => data.DeviceUUID).ToList();

            pDatas.Clear();
            foreach (HardwareMonitoredControlConfigData data in sortedDatas)
            {
                pDatas.Add(data);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The position of the title among the leading titles; titles.Length for any other.
        /// </summary>
        private static int RankOf(string[] titles, string title)
        {
            int rank = Array.FindIndex(titles, leading => String.Compare(leading, title, true) == 0);

            return (rank < 0) ? titles.Length : rank;
        }

        #endregion
    }
}
