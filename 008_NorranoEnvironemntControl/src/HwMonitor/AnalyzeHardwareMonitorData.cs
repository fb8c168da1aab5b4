using System;

namespace Norrano.EnvironemntControl.HwMonitor
{
    /// <summary>
    /// This class provides operations to analyze hardware monitoried all datas.
    /// </summary>
    public static class AnalyzeHardwareMonitorData
    {
        /// <summary>
        /// This method can retrieve whether any value of data got from sensors is zero for Temperature and Voltage type.
        /// </summary>
        /// <param name="sourceDatas">A collection containing hardware monitored datas</param>
        /// <param name="pbVoltageHasZero">A output parameter for returning whether the retrieved voltage data has zero</param>
        /// <param name="pbTemperatureHasZero">A output parameter for returning whether the retrieved temperature data has zero</param>
        public static void IsAnyZero(ref HardwareMonitoredDataCollection sourceDatas, out bool pbVoltageHasZero, out bool pbTemperatureHasZero)
        {
            pbVoltageHasZero = false;
            pbTemperatureHasZero = false;
            if (sourceDatas.Count == 0)
            {
                return;
            }
            foreach (HardwareMonitoredData item in sourceDatas)
            {
                if (SensorTypes.Frequency != item.Type
                    && SensorTypes.Fan != item.Type
                    && !(item.Value > 0f))
                {
                    if (SensorTypes.Voltage == item.Type)
                    {
                        pbVoltageHasZero = true;
                    }
                    else if (SensorTypes.Temperature == item.Type)
                    {
                        pbTemperatureHasZero = true;
                    }
                    if (pbVoltageHasZero
                        && pbTemperatureHasZero)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This method could retrieve whether any value of data got from sensors is zero for specified sensor type.
        /// </summary>
        /// <param name="targetType">A specified sensor type that is used to decide to retrieve whether target value of data has any zero value</param>
        /// <param name="sourceDatas">A collection containing hardware monitored datas</param>
        /// <param name="pbValueHasZero">A output parameter for returning whether the retrieved data has zero</param>
        public static void IsAnyZero(SensorTypes targetType, ref HardwareMonitoredDataCollection sourceDatas, out bool pbValueHasZero)
        {
            pbValueHasZero = false;
            if (sourceDatas.Count == 0)
            {
                return;
            }
            foreach (HardwareMonitoredData item in sourceDatas)
            {
                if (targetType == item.Type)
                {
                    if (!(item.Value > 0f))
                    {
                        pbValueHasZero = true;
                        break;
                    }
                }
            }
        }
    }
}
