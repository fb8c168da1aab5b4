using System;
using System.Xml.Serialization;
using Norrano.Xml;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    /// <summary>
    /// The interface of fan calibration data file operation.
    /// </summary>
    public interface IFanCalibrateFile
    {
        /// <summary>
        /// Determines whether [is calibrate file exist].
        /// </summary>
        Boolean IsCalibrateFileExist();
        /// <summary>
        /// Determines whether [is calibrate file exist].
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        Boolean IsCalibrateFileExist(Int32 fanControlIndex);
        /// <summary>
        /// Reads the calibrate data.
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        /// <param name="pFanSpeedDatas">The p fan speed datas.</param>
        void ReadCalibrateData(Int32 fanControlIndex, ref FanSpeedDataCollection pFanSpeedDatas);
        /// <summary>
        /// Writes the calibrate data.
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        /// <param name="pFanSpeedDatas">The p fan speed datas.</param>
        void WriteCalibrateData(Int32 fanControlIndex, ref FanSpeedDataCollection pFanSpeedDatas);
        /// <summary>
        /// Deletes the calibrate data.
        /// </summary>
        /// <param name="fanControlIndex">Index of the fan control.</param>
        void DeleteCalibrateData(Int32 fanControlIndex);
    }
}
