/*
 * Finds the position of a sensor control configuration in an observable list by matching both
 * sensor type and device id. IndexOf walks the list in order and returns the zero-based index of
 * the first entry matching both, or -1 when nothing matches. The collection type is an
 * ObservableCollection, so list changes raise change notifications.
 */
using System;
using System.Collections.Concurrent;

using System.Collections.ObjectModel;

using Norrano.EnvironemntControl.HwMonitor;

namespace EasyTune.Utilities.HardwareMonitor
{
    static class FindControlConfigData
    {
        #region Constants
        private const string STR_OPTION_AUTO  = "Auto";
        private const int VAL_DATANOTFOUND    = -1;
        #endregion
        
        /// <summary>
        /// Example: if the first entry has the wrong type and the second matches both fields, index
        /// is bumped once and 1 is returned.
        /// </summary>
        public static int IndexOf(SensorTypes targetType, 
                                     int targetDeviceUUID,
                                     ref HardwareMonitoredControlConfigDataCollection pHardwareMonitoredControlConfigDatas)
        {
            int index = 0;
            bool bFound = false;


            // An Unknown type returns -1 at once without scanning.
            if (targetType == SensorTypes.Unknown)
            {
                index = VAL_DATANOTFOUND;
                return index;
            }
            if (pHardwareMonitoredControlConfigDatas.Count == 0)
            {
                index = VAL_DATANOTFOUND;
                return index;
            }
            foreach (var item in pHardwareMonitoredControlConfigDatas)
            {
                if (item.Type != targetType)
                {
                    index++;
                    continue;
                }
                // Type and device id must both match; a matching type on another device is
                // skipped.
                if (item.DeviceUUID != targetDeviceUUID)
                {
                    index++;
                    continue;
                }

                bFound = true;
                break;
            }
            // Reaching the end without a match leaves index equal to Count, so it is replaced with
            // -1.
            if (bFound == false)
            {
                index = VAL_DATANOTFOUND;
            }

            return index;
        }

    }
    public class HardwareMonitoredControlConfigDataCollection : ObservableCollection<HardwareMonitoredControlConfigData>
    {
        public HardwareMonitoredControlConfigDataCollection()
            : base()
        {

        }
    }
}
