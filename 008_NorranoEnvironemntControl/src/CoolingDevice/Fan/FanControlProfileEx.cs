/*
 * Keeps one XML fan profile per fan-control index in a hidden Profile folder under the working
 * directory. It reports whether those files exist and when one was last written, and reads or
 * writes a SmartFanConfig through SmartFanConfigFile. Every file operation first calls
 * RetrieveProfileFilePath, which creates the folder if it is missing, so even an existence check
 * can create it. FanControlCount must be set before the existence checks or CreateNewProfile,
 * which throw when it is zero.
 */
using Norrano.SystemManagement;
using System;
using System.IO;
using Norrano.EnvironemntControl.Sensor;

namespace Norrano.EnvironemntControl.CoolingDevice.Fan
{
    internal class FanControlProfileEx
    {

        private const string STR_PROFILE_FOLDER_NAME = "Profile";
        private const string STR_FAN_PROFILE_EXTENSION_NAME = "xml";
        private const string STR_FAN_PROFILE_PREFIX_NAME = "FanConfig";


        #region Properties
        /// <summary>
        /// Number of fan controls. The existence checks accept indexes 0 to this value minus one,
        /// and both they and CreateNewProfile throw while it is 0.
        /// </summary>
        public int FanControlCount { get; set; }
        #endregion


        #region Interfaces

        /// <summary>
        /// Returns true only when a profile file exists for every index from 0 to FanControlCount -
        /// 1. The loop stops at the first missing file and returns false, and with a negative count
        /// the loop never runs and the result is false.
        /// </summary>
        public bool IsProfileExist()
        {
            bool isFileExist = false;

            if(FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();
            }

            for(int i=0; i<FanControlCount; i++)
            {
                isFileExist = IsProfileExist(i);
                if (isFileExist == false)
                {
                    break;
                }
            }
            
            return isFileExist;
        }


        /// <summary>
        /// Throws IndexOutOfRangeException when no fan controls are set or the index is not below
        /// FanControlCount; otherwise reports whether that index's file is on disk.
        /// </summary>
        public bool IsProfileExist(int fanControlIndex)
        {
            string strProfileFullFilePath = String.Empty;

            //检查FanControlCount
            if (FanControlCount == 0)
            {
                throw new IndexOutOfRangeException();
            }
            
           
            if (fanControlIndex >= FanControlCount)
            {
                throw new IndexOutOfRangeException();
            }
            
            RetrieveProfileFilePath(fanControlIndex, out strProfileFullFilePath);


            return File.Exists(strProfileFullFilePath);

        }

        /// <summary>
        /// Passes defaults: hardware monitor flag off, empty title and temperature input Unknown.
        /// </summary>
        public void CreateNewProfile(int fanControlIndex, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
           CreateNewProfile(fanControlIndex, false, String.Empty, FanTemperatureInput.Unknown, ref smartGuardianFanConfigs);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when FanControlCount is 0 or the index is greater
        /// than it. Throws ArgumentException when no smart-mode segments are given, because the
        /// fixed-mode part below reads the first one.
        /// </summary>
        public void CreateNewProfile(int fanControlIndex, bool bSwHardwareMonitor, string fanControlTitle, FanTemperatureInput temperatureInputSelection, ref SmartGuardianFanConfigCollection smartGuardianFanConfigs)
        {
            //检查FanControlCount
            if (FanControlCount == 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            
            if (fanControlIndex > FanControlCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            //检查smartGuardianFanConfigs是否有效
            if (smartGuardianFanConfigs.Count == 0)
            {
                throw new ArgumentException();
            }



            try
            {
                SmartFanConfig fanConfig = new SmartFanConfig();
                fanConfig.Title = fanControlTitle;
                fanConfig.TemperatureInput = temperatureInputSelection;
                fanConfig.Mode = FanConfigMode.SmartFanMode;

                //Smart Mode
                fanConfig.SwHardwareMonitor = bSwHardwareMonitor;
                fanConfig.SmartModeConfig = new SmartGuardianFanConfigCollection();
                // The new smart-mode collection receives the supplied entries in the same order.
                foreach (SmartGuardianFanConfig config in smartGuardianFanConfigs)
                {
                    fanConfig.SmartModeConfig.Add(config);
                }
           
               
                //Fixed Mode
                fanConfig.FixedModeConfig = new SmartGuardianFanConfig();
                // Fixed mode takes its start PWM, delta and zone boundary from the first segment
                // but always uses the limits 0/70/72. Its slope becomes 0 if the first segment's
                // is 0, and 1 for any other value, e.g. 12.7 becomes 1.
                SmartGuardianFanConfig smartGuardianFanConfigTarget = smartGuardianFanConfigs[0];//目标状态
                fanConfig.FixedModeConfig.TemperatureLimitValueOfFanOff = 0;
                fanConfig.FixedModeConfig.TemperatureLimitValueOfFanStart = 70;
                fanConfig.FixedModeConfig.TemperatureLimitValueOfFanFullSpeed = 72;
                fanConfig.FixedModeConfig.StartPWM = smartGuardianFanConfigTarget.StartPWM;
                fanConfig.FixedModeConfig.Slope = (smartGuardianFanConfigTarget.Slope == 0) ? 0 : 1;
                fanConfig.FixedModeConfig.DeltaTemperature = smartGuardianFanConfigTarget.DeltaTemperature;
                fanConfig.FixedModeConfig.TargetZoneBoundary = smartGuardianFanConfigTarget.TargetZoneBoundary;

                
                //Write Profile
                WriteFanConfig(fanControlIndex, ref fanConfig);

            }
            catch (Exception )
            {
                // Any exception, including one from the write, reaches the caller unchanged.
                throw;
            }


        }

        /// <summary>
        /// Does not check FanControlCount, and throws FileNotFoundException when this index has no
        /// profile file.
        /// </summary>
        public void GetLastWriteTime(int fanControlIndex, out DateTime lastWriteTime)
        {
            string strProfilePath = String.Empty;

            RetrieveProfileFilePath(fanControlIndex,out strProfilePath);

            if (File.Exists(strProfilePath) == false)
            {
                throw new FileNotFoundException();
            }


            lastWriteTime = File.GetLastWriteTime(strProfilePath);

        }

        /// <summary>
        /// Resolves the index's path and hands the config to SmartFanConfigFile to write.
        /// </summary>
        public void WriteFanConfig(int fanControlIndex, ref SmartFanConfig pFanConfig)
        {
            string strProfilePath = String.Empty;  


            try
            {
                RetrieveProfileFilePath(fanControlIndex, out strProfilePath);

                SmartFanConfigFile ctlFanConfigFile = new SmartFanConfigFile(strProfilePath);
                ctlFanConfigFile.Write(ref pFanConfig);
            }
            catch (Exception )
            {
                throw;
            }


            
        }

        /// <summary>
        /// Fills the caller's config from the index's file, without checking first that the file
        /// exists.
        /// </summary>
        public void ReadFanConfig(int fanControlIndex, ref SmartFanConfig pFanConfig)
        {
            string strProfilePath = String.Empty;

            try
            {
                RetrieveProfileFilePath(fanControlIndex, out strProfilePath);

                SmartFanConfigFile ctlFanConfigFile = new SmartFanConfigFile(strProfilePath);
                ctlFanConfigFile.Read(ref pFanConfig);

            }
            catch (Exception )
            {
                throw;
            }
            
        }

        #endregion


        #region Auxiliary Methods 

        /// <summary>
        /// Builds the path from WorkingDirectory.GetCurrentDirectory(true) plus the Profile folder.
        /// A missing folder is created with the Hidden attribute and its creation time is logged to
        /// the console.
        /// </summary>
        private void RetrieveProfileFilePath(int fanControlIndex, out string pProfileFilePath)
        {
            string strCurrentDirectory = String.Empty;
            string strProfileFullPath = String.Empty;
            string strProfileExFileName = String.Empty; 

            pProfileFilePath = String.Empty;


            strCurrentDirectory = WorkingDirectory.GetCurrentDirectory(true);
            strProfileFullPath = Path.Combine(strCurrentDirectory, STR_PROFILE_FOLDER_NAME);
            
            if (Directory.Exists(strProfileFullPath) == false)
            {
                DirectoryInfo di = Directory.CreateDirectory(strProfileFullPath);
                di.Attributes = System.IO.FileAttributes.Hidden | System.IO.FileAttributes.Directory;
                Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(strProfileFullPath));
            }

            // Index 2 gives FanConfig2.xml.
            strProfileExFileName = string.Format("{0}{1}.{2}", STR_FAN_PROFILE_PREFIX_NAME, fanControlIndex, STR_FAN_PROFILE_EXTENSION_NAME);
            pProfileFilePath = Path.Combine(strProfileFullPath, strProfileExFileName);

        }

        /// <summary>
        /// Gives the same folder path as RetrieveProfileFilePath but does not create the folder.
        /// </summary>
        private void RetrieveProfileDirectoryPath(out string pProfilePath)
        {
            string strCurrentDirectory = String.Empty;

            pProfilePath = String.Empty;

            strCurrentDirectory = WorkingDirectory.GetCurrentDirectory(true);
            pProfilePath = Path.Combine(strCurrentDirectory, STR_PROFILE_FOLDER_NAME);

        }

        #endregion
    }
}
