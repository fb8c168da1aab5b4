/*
 * Rebuilds one day's hardware readings from a comma-separated log file into a
 * HardwareMonitoredDataCollection. RetrieveHardwareMonitorDatas opens the file for the requested
 * date and reads it line by line. The first three non-empty lines fill a template collection with
 * each column's sensor type, unit and title. Every later line goes to SplitString4Data, which
 * pairs each value with its template entry and the row's timestamp. The caller's collection ends
 * up as a flat list with one entry per value per row, and it is emptied if reading fails part-way.
 */
using System;
using System.Globalization;
using System.IO;
using Norrano.EnvironemntControl.DataStructure;
using System.Diagnostics.CodeAnalysis;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    /// <summary>
    /// 監測紀錄檔內容的解讀器
    /// </summary>
    /// <remarks>
    /// Log record file
    /// </remarks>
    public class LogRecordDecoder : LogFile
    {        
        /// <summary>
        /// 監測紀錄檔內容解讀器的建構式
        /// </summary>
		/// <remarks>
		/// Constructor
		/// </remarks>
        public LogRecordDecoder()
        {

        }

        /// <summary>
        /// 拿取監測項目的資料
        /// </summary>
        /// <param name="pickDateTime">指定日期的字串</param>
        /// <param name="pHardwareMonitoredDatas">監測項目的資料</param>
		/// <remarks>
		/// 取得指定日期紀錄的監測資料
		/// </remarks>
        public void GetHardwareMonitorDatas(string pickDateTime, ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            bool translateResult = false;

            int yyyy = default(int);
            int MM = default(int);
            int dd = default(int);
            DateTime targetDateTime;

            // TranslateToYearMonthDay splits the string into numbers. When it fails, the method
            // returns without touching pHardwareMonitoredDatas, so earlier contents remain; the
            // paths through RetrieveHardwareMonitorDatas clear it first.
            translateResult = this.TranslateToYearMonthDay(pickDateTime, out yyyy, out MM, out dd);
            if (translateResult == false)
            {
                return;
            }

            // Only the year, month and day come from the string; the time of day is left at
            // midnight.
            targetDateTime  = new DateTime(yyyy, MM, dd);
            RetrieveHardwareMonitorDatas(targetDateTime, ref pHardwareMonitoredDatas);
        }

        /// <summary>
        /// 拿取監測項目的資料
        /// </summary>
        /// <param name="pickDateTime">指定的日期時間</param>
        /// <param name="pHardwareMonitoredDatas">監測項目的資料</param>
		/// <remarks>
		/// 取得指定日期紀錄的監測資料
		/// </remarks>
        public void GetHardwareMonitorDatas(DateTime pickDateTime, ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            // The DateTime is passed straight through, so no parsing step can fail on this path.
            RetrieveHardwareMonitorDatas(pickDateTime, ref pHardwareMonitoredDatas);
        }

        /// <summary>
        /// 拿取監測項目的資料
        /// </summary>
        /// <param name="pickDateTime">指定的日期時間</param>
        /// <param name="pHardwareMonitoredDatas">監測項目的資料</param>
		/// <remarks>
		/// 取得指定日期紀錄的監測資料
		/// </remarks>
        private void RetrieveHardwareMonitorDatas(DateTime pickDateTime, ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            string targetRecordFilename = string.Empty;

            // A null collection is a silent no-op because there is nowhere to put results.
            if (pHardwareMonitoredDatas == null)
            {
                return;
            }

            // Clearing first means a date with no file, or an unreadable file, leaves the caller
            // with an empty collection rather than the readings of an earlier call.
            if (pHardwareMonitoredDatas.Count > 0)
            {
                pHardwareMonitoredDatas.Clear();
            }

            // 組出紀錄檔的名稱
            targetRecordFilename = LogFile.RetrieveFileName(pickDateTime);
            // An empty name from RetrieveFileName means no file can be located for this date, so
            // the already emptied collection is returned.
            if (targetRecordFilename.Length == 0)
            {
                return;
            }

            // 檢查紀錄檔是否存在
            if (File.Exists(targetRecordFilename) == false)
            {
                return;
            }
            
            try
            {                
                // recordCounter counts only non-empty lines, so blank lines around the headers do
                // not change which parser a line goes to. Values 0, 1 and 2 select the type, unit
                // and title parsers, and the counter stops increasing at 3.
                int recordCounter = 0;
                string oneTextLine = string.Empty;
                // Per-read template with one entry per column holding type, unit and title but no
                // value. The header lines must fill it before any data line, because
                // SplitString4Data returns early while it is empty.
                HardwareMonitoredDataCollection titleSourceDatas = new HardwareMonitoredDataCollection();

                using (StreamReader hardwreReader = new StreamReader(targetRecordFilename))
                {
                    // The do-while reads until ReadLine returns null at end of file; the null line
                    // fails the IsNullOrEmpty test, so it is never parsed.
                    do
                    {
                        oneTextLine = hardwreReader.ReadLine();
                        if (string.IsNullOrEmpty(oneTextLine) == false)
                        {                            
                            if (recordCounter == 0)
                            {
                                SplitString4Type(oneTextLine, ref titleSourceDatas);
                                ++recordCounter;
                            }
                            else if (recordCounter == 1)
                            {
                                SplitString4Unit(oneTextLine, ref titleSourceDatas);
                                ++recordCounter;
                            }
                            else if (recordCounter == 2)
                            {
                                SplitString4Title(oneTextLine, ref titleSourceDatas);
                                ++recordCounter;
                            }
                            else
                            {
                                // Every line after the headers is a data row. A row whose
                                // timestamp or value fails to parse throws, which ends the whole
                                // read in the catch below.
                                SplitString4Data(oneTextLine, ref titleSourceDatas, ref pHardwareMonitoredDatas);
                            }
                        }
                    }
                    while (oneTextLine != null);                    
                }
            }
            catch
            {
                // 如果有失敗的情況，就清除已讀取的監測資料
                if (pHardwareMonitoredDatas.Count > 0)
                {
                    // The exception is swallowed after clearing, so callers see failure only as an
                    // empty collection, the same result as a missing file.
                    pHardwareMonitoredDatas.Clear();
                }
            }
        }

        /// <summary>
        /// 解析"項目類型"字串的行
        /// </summary>
        /// <param name="lineText">一行字串</param>
        /// <param name="pHardwareMonitoredDatas"></param>
        /// <remarks>
        /// explain [Type] in Log file
        /// </remarks>
        private void SplitString4Type(string lineText, ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            // lineText is never null here because the caller filters out null and empty lines.
            if (lineText.Length == 0)
            {
                return;
            }

            if (pHardwareMonitoredDatas == null)
            {
                return;
            }

            // The template is rebuilt from scratch, so its entry count equals the number of
            // non-blank type tokens. That count later limits how many units, titles and values per
            // row are kept.
            if (pHardwareMonitoredDatas.Count > 0)
            {
                pHardwareMonitoredDatas.Clear();
            }

            string[] textTokens = lineText.Split(new char[] { ',' });            
            foreach (var textToken in textTokens)
            {
                // Blank tokens, such as a leading empty column or a trailing comma, create no
                // template entry, so entries line up with the non-blank type columns only.
                if (textToken.Trim() == string.Empty)
                {
                    continue;
                }

                Console.WriteLine(textToken);
                
                SensorTypes oneSensorType = SensorTypes.None;
                // A token that matches no known type becomes SensorTypes.None but still adds an
                // entry, so column positions are preserved.
                oneSensorType = TranslateToSensorType(textToken);
                
                pHardwareMonitoredDatas.Add(
                    new HardwareMonitoredData 
                    {                     
                        Type = oneSensorType,
                    }
                );
            }
        }

        /// <summary>
        /// 解析"項目單位"字串的行
        /// </summary>
        /// <param name="lineText">一行字串</param>
        /// <param name="pHardwareMonitoredDatas"></param>
        /// <remarks>
        /// explain [Unit] in Log file
        /// </remarks>
        private void SplitString4Unit(string lineText, ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            bool doSplitProcess = true;
            int counter = 0;

            if (lineText.Length == 0)
            {
                return;
            }

            if (pHardwareMonitoredDatas == null)
            {
                return;
            }

            if (pHardwareMonitoredDatas.Count == 0)
            {
                return;
            }

            string[] textTokens = lineText.Split(new char[] { ',' });

            foreach (var textToken in textTokens)
            {
                // Only the first blank token is skipped; doSplitProcess then turns false and any
                // later blank token is stored as that column's unit. For example ",V,V,C" splits
                // into "", "V", "V", "C": the first is dropped and three units are assigned in
                // order.
                if (textToken.Trim() == string.Empty && doSplitProcess != false)
                {
                    doSplitProcess = false;
                    continue;      // MUST BE CONTINUE
                }
                // Unit tokens beyond the template size end parsing instead of causing an index
                // error.
                if (counter >= pHardwareMonitoredDatas.Count)
                {
                    return;
                }

                Console.WriteLine("SplitString4Unit: unit = {0}", textToken);
                // The unit is stored untrimmed, exactly as it appears between the commas.
                pHardwareMonitoredDatas[counter].Unit = textToken; 
                ++counter;
            }

            return;
        }

        /// <summary>
        /// 分割每一個欄位的字串
        /// </summary>
        /// <param name="lineText">一行字串</param>
        /// <param name="pHardwareMonitoredDatas"></param>
        /// <remarks>
        /// explain [title] in Log file
        /// </remarks>
        private void SplitString4Title(string lineText, ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            int counter = 0;

            if (lineText.Length == 0)
            {
                return;
            }

            if (pHardwareMonitoredDatas == null)
            {
                return;
            }

            if (pHardwareMonitoredDatas.Count == 0)
            {
                return;
            }

            string textToken2;
            string[] textTokens = lineText.Split(new char[] { ',' });

            foreach (var textToken in textTokens)
            {
                // Blank tokens and a token that reads exactly Time after trimming are skipped, so
                // a timestamp column heading does not take a template slot.
                if ((textToken.Trim() == string.Empty)
                 || (textToken.Trim() == "Time"))
                {
                    continue;
                }
                if (counter >= pHardwareMonitoredDatas.Count)
                {
                    return;
                }

                // Double quotes are removed before trimming, so a quoted heading is stored without
                // its quotes.
                textToken2 = textToken.Replace("\"", string.Empty).Trim();
                pHardwareMonitoredDatas[counter].Title = textToken2;
                
                ++counter;                      
            }

            return;
        }

        /// <summary>
        /// 剖析並轉換成每一欄的數值
        /// </summary>
        /// <param name="lineText">一行的字串</param>
        /// <param name="pTitleSourceDatas">監測項目的名稱來源</param>
        /// <param name="pHardwareMonitoredDatas">監測項目的資料</param>
        private void SplitString4Data(string lineText, ref HardwareMonitoredDataCollection pTitleSourceDatas, ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            bool isFirstToken = true;
            int counter = 0;

            if (lineText.Length == 0)
            {
                return;
            }

            if (pTitleSourceDatas == null)
            {
                return;
            }

            if (pTitleSourceDatas.Count == 0)
            {
                return;
            }

            if (pHardwareMonitoredDatas == null)
            {
                return;
            }

            try
            {
                DateTime recordTime = DateTime.Now;
                string[] textTokens = lineText.Split(new char[] { ',' });
                foreach (var textToken in textTokens)
                {
                    // Blank tokens are skipped without advancing counter, so an empty cell shifts
                    // later values one column left relative to the headers.
                    if (textToken.Trim() == string.Empty)
                    {
                        continue;
                    }
                    // Values beyond the template's column count are ignored for this row.
                    if (counter >= pTitleSourceDatas.Count)
                    {
                        break;
                    }

                    // The first non-blank token is always the timestamp. The invariant "G" pattern
                    // is month/day/year followed by 24-hour hours:minutes:seconds, and any other
                    // form throws FormatException.
                    if (isFirstToken == true)
                    {
                        string tokenFormat = "G";
                        recordTime = DateTime.ParseExact(textToken, tokenFormat, CultureInfo.InvariantCulture);
                        isFirstToken = false;
                    }
                    else
                    {
                        var oneHardwareData = new HardwareMonitoredData();
                        oneHardwareData.Title = pTitleSourceDatas[counter].Title;
                        oneHardwareData.Type  = pTitleSourceDatas[counter].Type;
                        // ConvertBaseDataType.ToSingle turns the token into the numeric reading,
                        // while type, title and unit are copied from the template entry at the
                        // same position.
                        oneHardwareData.Value = ConvertBaseDataType.ToSingle(textToken, false);
                        oneHardwareData.Unit  = pTitleSourceDatas[counter].Unit;
                        // All values of one row share the timestamp parsed from that row's first
                        // token.
                        oneHardwareData.DetectionTime = recordTime;
                        pHardwareMonitoredDatas.Add(oneHardwareData);
                        ++counter;
                    }                            
                }
            }
            catch
            {
                // Exceptions are rethrown unchanged so RetrieveHardwareMonitorDatas can clear the
                // partly filled collection.
                throw;
            }            
        }

        /// <summary>
        /// 把文字類型轉換成感測器的類型
        /// </summary>
        /// <param name="textToken">一個欄位的字串</param>
        /// <returns>感測器類型</returns>
        /// <remarks>
        /// exchange the type of text to sensor type
        /// </remarks>
        private SensorTypes TranslateToSensorType(string textToken)
        {
            SensorTypes detectedSensorType = SensorTypes.None;
            if (textToken.Length == 0)
            {
                return detectedSensorType;
            }

            // Matching is against the enum member names, ignoring case but not surrounding spaces,
            // so "voltage" maps to Voltage while " Voltage" maps to None.
            if (string.Compare(textToken, SensorTypes.Voltage.ToString(), true) == 0)
            {
                detectedSensorType = SensorTypes.Voltage;
            }
            else if (string.Compare(textToken, SensorTypes.Temperature.ToString(), true) == 0)
            {
                detectedSensorType = SensorTypes.Temperature;   
            }
            else if (string.Compare(textToken, SensorTypes.Frequency.ToString(), true) == 0)
            {
                detectedSensorType = SensorTypes.Frequency;                
            }
            else if (string.Compare(textToken, SensorTypes.Fan.ToString(), true) == 0)
            {
                detectedSensorType = SensorTypes.Fan;
            }
            else if (string.Compare(textToken, SensorTypes.Power.ToString(), true) == 0)
            {
                detectedSensorType = SensorTypes.Power;
            }

            return detectedSensorType;
        }
    }
}
