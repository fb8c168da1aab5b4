/*
 * Index lookups for alert entries, sensor readings and option strings. The converter uses them to
 * map a stored threshold to its on-screen option, and to pair edited controls with their stored
 * entries. Every lookup scans its collection from the front, counts the entries it skips, and
 * stops at the first match, so the result is the position of the first match in enumeration order.
 * An empty collection, a missing match or a SensorTypes.None target all give -1. The option-string
 * lookups choose between an exact first-word compare and a starts-with compare, depending on
 * whether the options carry a unit after a space.
 */
using Norrano.EnvironemntControl.HwMonitor;
using Norrano.EnvironemntControl.HwMonitor.SystemAlert;
using Norrano.EnvironemntControl.Sensor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norrano.EnvironemntControl.DataStructure
{
    /// <summary>
    /// Holds no state; each method reads only its arguments, except the SmartFanConfig overload,
    /// which refills the caller's location list.
    /// </summary>
    public static class FindData
    {
        /// <summary>
        /// Option text that stands for a zero threshold when the caller allows an automatic
        /// setting; it is matched against the first word of an option, case-sensitively.
        /// </summary>
        private const string STR_OPTION_AUTO = "Auto";

        /// <summary>
        /// Result for an empty collection or a failed search; the converter checks lookups against
        /// the literal -1, so the two values must stay the same.
        /// </summary>
        private const Int32 VAL_DATANOTFOUND = -1;

        /// <summary>
        /// Finds an alert entry by exact title; the != operator compares ordinally, so "Fan" and
        /// "fan" differ. ToSaveTunningConfigData uses it to pair a control with its stored entry.
        /// </summary>
        public static Int32 IndexOf(
            string targetTitle,
            ref List<SystemAlertDataConfig> pSystemAlertDataConfigs
            )
        {
            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            if (pSystemAlertDataConfigs.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;

                return _resultIndex;
            }

            // The index is the number of entries skipped before the match, e.g. a title held by
            // the third entry gives 2.
            foreach (SystemAlertDataConfig _sysAlertData in pSystemAlertDataConfigs)
            {
                if (_sysAlertData.Title != targetTitle)
                {
                    _resultIndex++;
                }
                else
                {
                    _bHasFindData = true;
                    break;
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// Same scan keyed by DeviceUUID; with duplicate IDs only the first entry is returned, so
        /// the save methods that rely on this lookup never update later duplicates.
        /// </summary>
        public static Int32 IndexOf(
            UInt16 deviceUUID,
            ref List<SystemAlertDataConfig> pSystemAlertDataConfigs
            )
        {
            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            if (pSystemAlertDataConfigs.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;

                return _resultIndex;
            }

            foreach (SystemAlertDataConfig _sysAlertData in pSystemAlertDataConfigs)
            {
                if (_sysAlertData.DeviceUUID != deviceUUID)
                {
                    _resultIndex++;
                }
                else
                {
                    _bHasFindData = true;
                    break;
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// DeviceUUID lookup over the control collection, returning the position of the first
        /// control with that ID.
        /// </summary>
        public static Int32 IndexOf(
            UInt16 deviceUUID,
            ref ControlSystemAlertDataConfigCollectionEx pControlSystemAlertDataConfigs
            )
        {
            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            if (pControlSystemAlertDataConfigs.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;

                return _resultIndex;
            }

            foreach (ControlSystemAlertDataConfigEx _sysAlertData in pControlSystemAlertDataConfigs)
            {
                if (_sysAlertData.DeviceUUID != deviceUUID)
                {
                    _resultIndex++;
                }
                else
                {
                    _bHasFindData = true;
                    break;
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// Title lookup over the control collection; like the list overload it compares with !=, so
        /// it is case-sensitive, unlike the ControlSystemAlertDataConfigCollection overload.
        /// </summary>
        public static Int32 IndexOf(
            String deviceTitle,
            ref ControlSystemAlertDataConfigCollectionEx pControlSystemAlertDataConfigs
            )
        {
            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            if (pControlSystemAlertDataConfigs.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;

                return _resultIndex;
            }

            foreach (ControlSystemAlertDataConfigEx _sysAlertData in pControlSystemAlertDataConfigs)
            {
                if (_sysAlertData.Title != deviceTitle)
                {
                    _resultIndex++;
                }
                else
                {
                    _bHasFindData = true;
                    break;
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// Finds the option whose number equals targetValue. The number is turned into text with
        /// Single.ToString, so the match rests on that text, e.g. 5.0f becomes "5" and 2.5f becomes
        /// "2.5" in a culture that uses a dot.
        /// </summary>
        public static Int32 IndexOf(
            Single targetValue,
            ref ParameterStringCollection pStringArray
            )
        {
            Int32 _offset = 0;

            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            if (pStringArray.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;

                return _resultIndex;
            }

            // Only the first option decides the mode: if it has a space (such as "0 V"), every
            // option is compared by its first word; otherwise every option is compared by prefix.
            if (IsContainUnitString(pStringArray[0]))
            {
                foreach (String _strText in pStringArray)
                {
                    // Exact compare of the first word, e.g. "5 V" matches target "5" but "50 V"
                    // does not.
                    if (!IsSameString(_strText, targetValue.ToString()))
                    {
                        _resultIndex++;
                    }
                    else
                    {
                        _bHasFindData = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (String _strText in pStringArray)
                {
                    // String.IndexOf returns 0 only when the option begins with the target text
                    // (and -1 when the text is absent), so this branch accepts the first option
                    // that starts with it.
                    _offset = _strText.IndexOf(targetValue.ToString());
                    if (_offset != 0)
                    {
                        _resultIndex++;
                    }
                    else
                    {
                        _bHasFindData = true;
                        break;
                    }
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// Variant for option lists that may hold an automatic entry or show a plus sign: the
        /// target text is shaped like the options before the same two-mode scan.
        /// </summary>
        public static Int32 IndexOf(
            Single targetValue,
            ref ParameterStringCollection pStringArray,
            Boolean bAutoOption,
            Boolean bSignSymbol
            )
        {
            Int32 _offset = 0;

            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            String _strChkItem = String.Empty;
            String _strTargetItem = String.Empty;

            if (pStringArray.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;

                return _resultIndex;
            }

            // A zero threshold is looked up as the automatic option when the list offers one; the
            // float compare is exact, so only a true 0 takes this path.
            if (bAutoOption && targetValue == 0.0f)
            {
                _strTargetItem = FindData.STR_OPTION_AUTO;
            }
            else
            {
                _strTargetItem = targetValue.ToString();
                // Positive values gain a leading plus, e.g. 5 becomes "+5"; zero and negative
                // values keep their plain text, and negatives already carry their minus sign.
                if (bSignSymbol && (targetValue > 0x00))
                {
                    _strTargetItem = String.Format("+{0}", targetValue);
                }
            }

            // The mode comes from the second option when there is one, so a first entry without a
            // space, such as the automatic option, does not force the prefix compare on a list
            // whose numbers carry units.
            _strChkItem = pStringArray.Count > 1 ? pStringArray[1] : pStringArray[0];

            if (IsContainUnitString(_strChkItem))
            {
                foreach (String _strText in pStringArray)
                {
                    if (!IsSameString(_strText, _strTargetItem))
                    {
                        _resultIndex++;
                    }
                    else
                    {
                        _bHasFindData = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (String _strText in pStringArray)
                {
                    _offset = _strText.IndexOf(_strTargetItem);
                    if (_offset != 0)
                    {
                        _resultIndex++;
                    }
                    else
                    {
                        _bHasFindData = true;
                        break;
                    }
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// Title lookup for the option-list controls; String.Compare with ignoreCase true makes it
        /// case-insensitive, so "fan" finds "Fan".
        /// </summary>
        public static Int32 IndexOf(
            string targetTitle,
            ref ControlSystemAlertDataConfigCollection pControlConfigDatas
            )
        {
            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            if (pControlConfigDatas.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;

                return _resultIndex;
            }

            foreach (ControlSystemAlertDataConfig _sysAlertConfigData in pControlConfigDatas)
            {
                if (String.Compare(_sysAlertConfigData.Title, targetTitle, true) != 0)
                {
                    _resultIndex++;
                }
                else
                {
                    _bHasFindData = true;
                    break;
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// IndexOf
        /// </summary>
        public static Int32 IndexOf(
            SensorTypes targetType,
            Int32 targetDeviceUUID,
            ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {
            // Finds the first reading where both type and DeviceUUID agree; a reading with the
            // right ID but a different type is skipped.
            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            // Avoid unexpected case.
            if (targetType == SensorTypes.None)
            {
                // SensorTypes.None never matches anything, so the method returns -1 without
                // scanning.
                _resultIndex = VAL_DATANOTFOUND;

                return _resultIndex;
            }

            // Avoid unexpected case.
            if (pHardwareMonitoredDatas.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;
                return _resultIndex;
            }

            foreach (HardwareMonitoredData _hwDatas in pHardwareMonitoredDatas)
            {
                if (_hwDatas.Type != targetType)
                {
                    _resultIndex++;
                }
                else if (_hwDatas.DeviceUUID != targetDeviceUUID)
                {
                    _resultIndex++;
                }
                else
                {
                    _bHasFindData = true;
                    break;
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// IndexOf
        /// </summary>
        public static Int32 IndexOf(
            SensorTypes targetType,
            String targetTitle,
            ref HardwareMonitoredDataCollection pHardwareMonitoredDatas)
        {

            // Same two-key search, but the second key is the title, compared case-insensitively.
            Int32 _resultIndex = 0;

            Boolean _bHasFindData = false;

            // Avoid unexpected case.
            if (targetType == SensorTypes.None)
            {
                _resultIndex = VAL_DATANOTFOUND;
                return _resultIndex;
            }

            // Avoid unexpected case.
            if (pHardwareMonitoredDatas.Count == 0)
            {
                _resultIndex = VAL_DATANOTFOUND;
                return _resultIndex;
            }

            foreach (HardwareMonitoredData _hwDatas in pHardwareMonitoredDatas)
            {
                if (_hwDatas.Type != targetType)
                {
                    _resultIndex++;
                }
                else if (String.Compare(_hwDatas.Title, targetTitle, true) != 0)
                {
                    _resultIndex++;
                }
                else
                {
                    _bHasFindData = true;
                    break;
                }
            }

            if (!_bHasFindData)
            {
                _resultIndex = VAL_DATANOTFOUND;
            }

            return _resultIndex;
        }

        /// <summary>
        /// IndexOf
        /// </summary>
        public static void IndexOf(
            String keyword,
            ref List<SmartFanConfig> pSmartFanConfigs,
            ref List<Int32> pDataLocations)
        {
            // Collects the positions of every fan config whose title starts with keyword, not only
            // the first; positions go into pDataLocations in ascending order.
            SmartFanConfig _smartFanConfig = null;

            // Avoid unexpected case.
            if (keyword.Length == 0)
            {
                return;
            }

            if (pSmartFanConfigs.Count == 0)
            {
                return;
            }

            // The list is cleared only after the empty-keyword and empty-config checks, so on
            // those early returns the caller's list keeps whatever it held before.
            if (pDataLocations.Count > 0)
            {
                pDataLocations.Clear();
            }

            // Search for the keyword.
            for (int i = 0; i < pSmartFanConfigs.Count; i++)
            {
                _smartFanConfig = pSmartFanConfigs[i];
                // Null entries are skipped but still counted by i, so the reported positions stay
                // valid indexes into pSmartFanConfigs.
                if (_smartFanConfig != null)
                {
                    // IndexOf == 0 means the title begins with keyword, compared case-sensitively
                    // with the current culture, e.g. "CPU" matches "CPU Fan 1" but not "System
                    // CPU".
                    if (_smartFanConfig.Title.IndexOf(keyword) == 0)
                    {
                        pDataLocations.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether an option carries a unit after its number. Any space counts: "50 C" splits
        /// into two pieces and gives true, "50" gives false, and an empty string gives false
        /// without splitting.
        /// </summary>
        private static Boolean IsContainUnitString(
            String _strTextString)
        {
            Boolean _bResult = false;

            // Avoid unexpected case.
            if (_strTextString.Length == 0)
            {
                return _bResult;
            }

            String[] _strChkItems = _strTextString.Split(' ');

            _bResult = _strChkItems.Count() > 1 ? true : false;

            return _bResult;
        }

        /// <summary>
        /// Compares the text before the first space of _strA with _strB, case-sensitively with the
        /// current culture; if either string is empty the result is false. For "50 C" and "50" the
        /// first piece is "50", so the result is true.
        /// </summary>
        private static Boolean IsSameString(
            String _strA,
            String _strB)
        {
            Boolean _bResult = false;

            // Avoid unexpected case.
            if (_strA.Length == 0)
            {
                return _bResult;
            }

            // Avoid unexpected case.
            if (_strB.Length == 0)
            {
                return _bResult;
            }

            String[] _strChkItems = _strA.Split(' ');
            if (_strChkItems.Count() == 0)
            {
                return _bResult;
            }

            _bResult = String.Compare(_strChkItems[0], _strB) == 0 ? true : false;

            return _bResult;
        }
    }
}
