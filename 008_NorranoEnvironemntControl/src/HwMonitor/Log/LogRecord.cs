/*
 * Appends hardware monitor readings as rows of a per-day CSV file in the Log folder that LogFile
 * resolves. WriteLog drops any call that comes less than LoggingInterval minus 500 ms after the
 * previous write. It picks the file again whenever the date changes or the current file is
 * missing. A new file is written only when that file is missing or its first line is empty, and it
 * starts with three header rows: types, units and quoted titles. Each data row holds the time in
 * invariant "G" format, then each value in round-trip "R" format, in the order of the collection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    public class LogRecord : LogFile
    {
        public LogRecord()
        {
            // Day and LastLoggedTime start at DateTime.MinValue, so the first WriteLog always
            // passes the interval check and picks today's file. The base constructor already
            // created the directory, so this second call finds it present.
            InitMemberVariables();
            CreateLogDirectory();
        }

        #region public
        /// <summary>
        /// Current logging file name
        /// </summary>
        public string FileName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Now for logging 
        /// </summary>
        public DateTime Day
        {
            get;
            protected set;
        }

        /// <summary>
        /// Last time to update logging item
        /// </summary>
        public DateTime LastLoggedTime 
        {
            get;
            protected set;
        }

        /// <summary>
        /// Interval between each loggin item
        /// </summary>
        public TimeSpan LoggingInterval
        {
            // Defaults to 5 seconds; WriteLog uses it only for throttling.
            get;
            set;
        }

        public virtual void Log(ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
 	        WriteLog(ref pHardwareMonitoredDatas);
        }

        /// <summary>
        /// Check if file exist on current working directory
        /// </summary>
        public bool IsFileExist()
        {
            bool isExist = false;
            // FileName is the file last chosen by WriteLog, or the file named for
            // DateTime.MinValue before the first write.
            if (FileName.Length == 0) return isExist;

            isExist = File.Exists(FileName);

            return isExist;
         }

        /// <summary>
        /// Delete file from current working directory
        /// </summary>
        public void DeleteFile()
        {
            if (FileName.Length == 0) return;
            if (!File.Exists(FileName)) return;

            File.Delete(FileName);
        }
        #endregion

        #region protected
        protected void WriteLog(ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            if (pHardwareMonitoredDatas.Count == 0) return;

            DateTime curTime = DateTime.Now;
            // Example: a last write at 10:00:00 with a 5 s interval gives 10:00:04.5, so a call at
            // 10:00:04.4 returns without writing and one at 10:00:04.6 writes. The 500 ms margin
            // lets a timer tick that arrives slightly early still log.
            DateTime oneIntervalCompensateTime = LastLoggedTime + LoggingInterval - TimeSpan.FromMilliseconds(500);
            if (oneIntervalCompensateTime > curTime) return;

            // A file that is new or rewritten takes its headers from this collection, so later
            // rows assume the same column order and count.
            if (Day != curTime.Date || !File.Exists(FileName))
            {
                Day = curTime.Date;
                FileName = LogFile.RetrieveFileName(Day);

                // A failure to read the header also counts as not opened, and the file is then
                // rewritten with headers.
                if (!OpenExistingLogFile())
                {
                    CreateNewLogFile(ref pHardwareMonitoredDatas);   
                }
                  
            }

            try
            { 
                // FileShare.ReadWrite lets other readers keep the file open while rows are
                // appended.
                using (StreamWriter logger = new StreamWriter(new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
                {
                    logger.Write(curTime.ToString(@"G", CultureInfo.InvariantCulture));
                    logger.Write(",");

                    for (int index = 0; index < pHardwareMonitoredDatas.Count; index++)
                    {
                        logger.Write(pHardwareMonitoredDatas[index].Value.ToString(@"R", CultureInfo.InvariantCulture));

                        if (index < pHardwareMonitoredDatas.Count - 1)
                        {
                            logger.Write(",");
                        }
                        else
                        {
                            logger.WriteLine();
                        }
                    }
                }
            }
            catch
            {
                // Write failures propagate to the caller; HardwareMonitorRecorder's sampling
                // handler swallows them.
                throw;
            }
            finally
            {
                // Runs even after a failed write, so the next attempt waits a full interval.
                LastLoggedTime = curTime;
            }
        }
        #endregion

        #region private
        void InitObjects()
        {

        }

        void InitMemberVariables()
        {
            Day = DateTime.MinValue;
            LastLoggedTime = DateTime.MinValue;
            LoggingInterval = TimeSpan.FromSeconds(5);
            // Starts as the file name for DateTime.MinValue and is replaced on the first write.
            FileName = LogFile.RetrieveFileName(Day);
        }

        bool OpenExistingLogFile()
        {
            // True only when the file exists and its first line is non-empty; the header is not
            // compared with the current columns.
            bool isSuccess = false;

            if (!File.Exists(FileName)) return isSuccess;

            try
            {
                string fileHeader;
                using (StreamReader logReader = new StreamReader(FileName))
                {
                    fileHeader = logReader.ReadLine();
                }

                if(string.IsNullOrEmpty(fileHeader))
                {
                    return isSuccess;
                }

                isSuccess = true;
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        void CreateNewLogFile(ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            if (pHardwareMonitoredDatas.Count == 0) return;

            // Overwrites any existing file (append false) in UTF-8. The leading comma of the first
            // two rows and the "Time" cell of the third keep the first column free for timestamps.
            using (StreamWriter sw = new StreamWriter(FileName, false, System.Text.Encoding.UTF8))
            {
                sw.Write(",");
                for (int index = 0; index < pHardwareMonitoredDatas.Count; index++)
                {
                    sw.Write(pHardwareMonitoredDatas[index].Type.ToString());
                    if (index < pHardwareMonitoredDatas.Count - 1)
                    {
                        sw.Write(",");
                    }
                    else
                    {
                        sw.WriteLine();
                    }
                }

                sw.Write(",");
                for (int index = 0; index < pHardwareMonitoredDatas.Count; index++)
                {
                    sw.Write(pHardwareMonitoredDatas[index].Unit.ToString());
                    if (index < pHardwareMonitoredDatas.Count - 1)
                    {
                        sw.Write(",");
                    }
                    else
                    {
                        sw.WriteLine();
                    }
                }

                sw.Write("Time,");
                for (int index = 0; index < pHardwareMonitoredDatas.Count; index++)
                {
                    sw.Write("\"");
                    sw.Write(pHardwareMonitoredDatas[index].Title);
                    sw.Write("\"");

                    if (index < pHardwareMonitoredDatas.Count - 1)
                    {
                        sw.Write(",");
                    }
                    else
                    {
                        sw.WriteLine();
                    }
                }
            }
        }
        #endregion
    }
}
