/*
 * Event data for IntervalChanged in LogRecordTimeRange. HandleIntervalChangeEvent fills NewValue
 * with the interval reread from the registry and always sets OldValue to 0, so subscribers get the
 * current setting only through NewValue.
 */
using System;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    /// <summary>
    /// 監測紀錄間隔的資訊
    /// </summary>
    /// <remarks>
    /// Monitoring the information at intervals of the record
    /// </remarks>
    public class LogRecordInterval : EventArgs
    {
        /// <summary>
        /// 原始的設定值
        /// </summary>
        /// <remarks>
        /// Original setting value
        /// </remarks>
        public int OldValue
        {
            get;
            set;
        }

        /// <summary>
        /// 新的設定值
        /// </summary>
        /// <remarks>
        /// The new setting value
        /// </remarks>
        public int NewValue
        {
            get;
            set;
        }


        /// <summary>
        /// 紀錄間隔資訊類別的建構式
        /// </summary>
        /// <remarks>
        /// Constructor
        /// </remarks>
        public LogRecordInterval() {}
    }
}
