/*
 * Lists the monitoring log files in the working directory whose names start with FileNamePrefix
 * and end with FileNameExtension. The List overload returns the full paths as found. The
 * SortedList overload keys each path by the date string taken from its name and drops paths
 * without one. It also adds an entry for today's log file name when no file for today is listed,
 * so the result always includes the current day.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    /// <summary>
    /// 紀錄檔檔案的目錄
    /// </summary>
    /// <remarks>
    /// Directory of files of monitoring logs
    /// </remarks>
    public class LogRecordDirectory : LogFile
    {        
        /// <summary>
        /// Directory of log file建構式
        /// </summary>
		/// <remarks>
		/// Constructor
		/// </remarks>
        public LogRecordDirectory()
        {
            
        }

        /// <summary>
        /// 過濾檔案名稱，取得新的檔案列表
        /// </summary>
        /// <param name="pNewFileArray">新的檔案列表</param>
		/// <remarks>
		/// 過濾檔案名稱，取得新的檔案列表
		/// </remarks>
        public void GetFiles(ref SortedList<string, string> pNewFileArray)
        {
            RetrieveFiles(ref pNewFileArray);
        }

        /// <summary>
        /// 過濾檔案名稱，取得新的檔案列表
        /// </summary>
        /// <param name="pNewFileArray">新的檔案列表</param>
		/// <remarks>
		/// Filtered by File name to get new File list
		/// </remarks>
        public void GetFiles(ref List<string> pNewFileArray)
        {
            RetrieveFiles(ref pNewFileArray);
        }

        /// <summary>
        /// 過濾檔案名稱，取得新的檔案列表
        /// </summary>
        /// <param name="pNewFileArray">新的檔案列表</param>
        /// <remarks>
        /// 過濾檔案名稱，取得新的檔案列表
        /// </remarks>
        private void RetrieveFiles(ref SortedList<string, string> pNewFileArray)
        {
            if (pNewFileArray == null)
            {
                return;
            }

            if (pNewFileArray.Count > 0)
            {
                pNewFileArray.Clear();
            }

            List<string> oldFileArray = new List<string>();
            // Reuses the directory scan; its paths become the values of the sorted list.
            RetrieveFiles(ref oldFileArray);

            if (oldFileArray.Count > 0)
            {
                string tempFileKey = string.Empty;
                foreach (string file in oldFileArray)
                {
                    tempFileKey = string.Empty;

                    // Files whose names yield no date string are left out. SortedList.Add throws
                    // ArgumentException if two files give the same key, and that exception reaches
                    // the caller.
                    RetrieveDateStringFromFilePath(file, ref tempFileKey);
                    if (tempFileKey.Length != 0)
                    {
                        pNewFileArray.Add(tempFileKey, file);
                    }
                }
            }

            // Today's key is built the same way as the keys above so the duplicate check can
            // match. It points at the name today's log would have, whether or not that file exists
            // yet.
            string currentDateString = TranslateToDateString(DateTime.Now);
            string currentRecordFileName = LogFile.RetrieveFileName(DateTime.Now);

            if (currentDateString.Length == 0)
            {
                return;
            }
            
            string duplicate;
            if (pNewFileArray.TryGetValue(currentDateString, out duplicate) == true)
            {
                return;
            }

            pNewFileArray.Add(currentDateString, currentRecordFileName);
        }

        /// <summary>
        /// 過濾檔案名稱，取得新的檔案列表
        /// </summary>
        /// <param name="pNewFileArray">新的檔案列表</param>
        /// <remarks>
        /// 過濾檔案名稱，取得新的檔案列表
        /// </remarks>
        private void RetrieveFiles(ref List<string> pNewFileArray)
        {            
            if (pNewFileArray == null)
            {
                return;
            }

            if (pNewFileArray.Count > 0)
            {
                pNewFileArray.Clear();
            }

            string recodeDirectory = this.WorkingDirectory;

            // 組出過濾檔名的字串
            string nameFilter = string.Format("{0}*{1}", this.FileNamePrefix, this.FileNameExtension);            

            // The pattern is the prefix, a wildcard, then the extension. Directory.GetFiles throws
            // if the working directory does not exist, and nothing here catches that.
            string[] files = Directory.GetFiles(recodeDirectory, nameFilter);

            foreach (string file in files)
            {
                pNewFileArray.Add(file);
            }
        }        
    }
}
