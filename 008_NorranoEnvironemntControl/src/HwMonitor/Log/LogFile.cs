using System;
using System.IO;
using System.Linq;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    public class LogFile
    {
        #region Constants
        protected const string STR_FOLDER_NAME = "Log";
        protected const string STR_FILENAME_FORMAT = "siv-{0:yyyy-MM-dd}.csv";
        protected const string STR_FILENAME_DATE_FORMAT = "{0:yyyy-MM-dd}";
        protected const string STR_DEFAULT_FILE_EXTENSION = ".csv";
        protected const string STR_DEFAULT_FILE_PREFIX = "siv-";
        #endregion

        public LogFile()
        {
            WorkingDirectory = RetrieveWorkingDirectory();
            FileNamePrefix = STR_DEFAULT_FILE_PREFIX;
            FileNameExtension = STR_DEFAULT_FILE_EXTENSION;

            CreateLogDirectory();
        }

        #region public properties
        /// <summary>
        /// API data logging working directory
        /// </summary>
        public string WorkingDirectory { get; protected set; }

        /// <summary>
        /// Perfix of log file name, e.g. log (there is no dot)
        /// </summary>
        public string FileNamePrefix { get; protected set; }

        /// <summary>
        /// File name extension, e.g. .csv (there is a need of dot.)
        /// </summary>
        public string FileNameExtension { get; protected set; }
        #endregion

        #region public methods
        /// <summary>
        /// Check if file exist on current working directory
        /// </summary>
        /// <param name="pickDataTime">pick logging time</param>
        public bool IsFileExist(DateTime pickDataTime)
        {
            bool isExist = false;
            string filePath = RetrieveFileName(pickDataTime);
            if (filePath.Length == 0) return isExist;

            isExist = File.Exists(filePath);

            return isExist;
         }

        /// <summary>
        /// Delete file from current working directory
        /// </summary>
        /// <param name="pickDataTime">pick logging time</param>
        public void DeleteFile(DateTime pickDataTime)
        {
            string filePath = RetrieveFileName(pickDataTime);
            if (filePath.Length == 0) return;

            if (!File.Exists(filePath)) return;

            File.Delete(filePath);
        }

        /// <summary>
        /// Pick the logging time string of the log file, e.g. 2013-01-18
        /// </summary>
        /// <param name="pickDateTime">logging time</param>
        /// <returns>
        ///     logging time string of the log file
        /// </returns>
        public string ToDateString(DateTime pickDateTime)
        {
            string dateString = TranslateToDateString(pickDateTime);

            return dateString;
        }

        /// <summary>
        /// Pick the logging time string of the log file, e.g. 2013-01-18
        /// </summary>
        /// <param name="fileName">file path of log file</param>
        /// <returns>
        ///     logging time string of the log file,
        ///     empty string, if error 
        /// </returns>
        public string ToDateString(string fileName)
        {
            string pickDate = string.Empty;

            RetrieveDateStringFromFilePath(fileName, ref pickDate);

            return pickDate;
        }

        public bool ToYearMonthDay(string pickDate, out int pYear, out int pMonth, out int pDay)
        {
            bool isSuccess = TranslateToYearMonthDay(pickDate, out pYear, out pMonth, out pDay);
            return isSuccess;
        }

        public static void ToFilePath(DateTime logDatTime, out string pFilePath)
        {
            pFilePath = string.Empty;
            pFilePath = RetrieveFileName(logDatTime);
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Create logging directory, if not exist
        /// </summary>
        protected void CreateLogDirectory()
        {
            string progArg; 

            if (WorkingDirectory == null || WorkingDirectory.Length == 0)
            {
                string localPath = RetrieveWorkingDirectory();
                if (localPath.Length == 0) return;

                WorkingDirectory = localPath;    
            }
            progArg = WorkingDirectory;

            if (!Directory.Exists(progArg))
            {
                DirectoryInfo di = Directory.CreateDirectory(progArg);
                di.Attributes = FileAttributes.Directory | FileAttributes.Hidden;

                Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(progArg));
            }
        }

        /// <summary>
        /// Translate logging time string of the log file, e.g. 2013-01-18
        /// </summary>
        /// <param name="date"></param>
        /// <returns>logging time string of the log file</returns>
        protected string TranslateToDateString(DateTime date)
        {
            string fileName = string.Format(STR_FILENAME_DATE_FORMAT, date);

            return fileName;
        }

        /// <summary>
        /// Translate logging time string of the log file, e.g. 2013-1-18
        /// </summary>
        /// <param name="pickDate">logging time string of the log file</param>
        /// <param name="pYear">year(int) of date</param>
        /// <param name="pMonth">month(int) of date</param>
        /// <param name="pDay">day(int) of date</param>
        /// <returns>
        ///     true    : successful
        ///     false   : otherwise
        /// </returns>
        protected bool TranslateToYearMonthDay(string pickDate, out int pYear, out int pMonth, out int pDay)
        {
            bool isSuccess = false;
            bool isParseDateSuccess = false;
            int date = 0;

            pYear = pMonth = pDay = 0;

            if (pickDate.Length == 0) return isSuccess;

            string[] arrDate = pickDate.Split(new char[] { '-' });
            if (arrDate.Count() == 0) return isSuccess;
            if (arrDate.Count() != 3) return isSuccess;

            isParseDateSuccess = int.TryParse(arrDate[0], out date);
            if (!isParseDateSuccess) return isSuccess;
            pYear = date;

            isParseDateSuccess = int.TryParse(arrDate[1], out date);
            if (!isParseDateSuccess) return isSuccess;
            pMonth = date;

            isParseDateSuccess = int.TryParse(arrDate[2], out date);
            if (!isParseDateSuccess) return isSuccess;
            pDay = date;

            isSuccess = true;

            return isSuccess;
        }

        /// <summary>
        /// Retrieve working directory for log file
        /// </summary>
        /// <returns>working directory for log file</returns>
        protected static string RetrieveWorkingDirectory()
        {
            string workingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, STR_FOLDER_NAME);
            return workingDirectory;
        }

        /// <summary>
        /// Retrieve full log file name
        /// </summary>
        /// <param name="date">date of the log file</param>
        /// <returns>full name of the log file</returns>
        protected static string RetrieveFileName(DateTime date)
        {
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, STR_FOLDER_NAME, string.Format(STR_FILENAME_FORMAT, date));
            return fileName;
        }

        /// <summary>
        /// Check whether the format of file name is valid or not.
        /// * naming rule *
        /// siv-{0:yyyy-mm-dd}.csv,
        /// e.g siv-2013-01-18.csv
        /// </summary>
        /// <param name="filePath">file to be checked</param>
        /// <returns>
        ///     true    : valid
        ///     false   : invalid
        /// </returns>
        protected bool CheckFileNameFormat(string filePath)
        {
            bool isValid = false;

            if (filePath.Length == 0)
            {
                return isValid;
            }

            string fileName;
            string ext = Path.GetExtension(filePath);
            if (ext.Length == 0)
            {
                return isValid;
            }

            if (string.Compare(ext, STR_DEFAULT_FILE_EXTENSION, true) != 0)
            {
                return isValid;
            }

            fileName = Path.GetFileNameWithoutExtension(filePath);
            if (fileName.Length == 0)
            {
                return isValid;
            }

            if (fileName.IndexOf(STR_DEFAULT_FILE_PREFIX) != 0)
            {
                return isValid;
            }

            isValid = true; ;

            return isValid;
        }

        /// <summary>
        /// Retrive date string in log file name
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <param name="pDateText">date string</param>
        protected void RetrieveDateStringFromFilePath(string filePath, ref string pDateText)
        {
            if (!CheckFileNameFormat(filePath))
            {
                return;
            }

            if(pDateText == null)
            {
                return;
            }
            pDateText = string.Empty;

            string fileName = Path.GetFileNameWithoutExtension(filePath);
            if (fileName.Length == 0)
            {
                return;
            }

            int posDate = fileName.IndexOf(STR_DEFAULT_FILE_PREFIX);
            if (posDate != 0)
            {
                return;
            }

            pDateText = fileName.Substring(STR_DEFAULT_FILE_PREFIX.Length);
        }
        #endregion
    }
}
