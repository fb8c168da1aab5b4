/*
 * Moves alert settings between the stored form and the on-screen controls. The ToControlConfigData
 * overloads rebuild a control collection from stored entries through the virtual
 * Translate2ConfigData. The result is either a list of option strings with a selected index, or
 * scaled minimum, maximum, increment and limit values, which can also be shown in Celsius or
 * Fahrenheit. The ToSaveTunningConfigData methods go the other way: they find each control's
 * stored entry with FindData by title or DeviceUUID and write the edited values into it in place.
 * Stored entries with no control, and controls with no stored entry, are left untouched.
 */
using Norrano.EnvironemntControl.DataStructure;
using System;
using System.Collections.Generic;

namespace Norrano.EnvironemntControl.HwMonitor.SystemAlert
{
    public class SystemAlertDataConfigConverter
    {
        /// <summary>
        /// Rebuilds pDestDatas as option-list controls, one per stored entry and in the same order;
        /// the destination is cleared first, so an empty source leaves it empty.
        /// </summary>
        public void ToControlConfigData(
            ref List<SystemAlertDataConfig> pSrcDatas,
            ref ControlSystemAlertDataConfigCollection pDestDatas
            )
        {
            ControlSystemAlertDataConfig _destConfigData = null;

            SystemAlertDataConfig _srcConfigData = null;

            if (pDestDatas.Count > 0)
            {
                pDestDatas.Clear();
            }

            // Avoid unexpected case.
            if (pSrcDatas.Count == 0)
            {
                return;
            }

            foreach (SystemAlertDataConfig _alertDataConfig in pSrcDatas)
            {
                _destConfigData = new ControlSystemAlertDataConfig();

                _srcConfigData = _alertDataConfig;

                // Translate2ConfigData is virtual, so a subclass override decides how each entry
                // becomes a control.
                this.Translate2ConfigData(ref _srcConfigData, ref _destConfigData);

                pDestDatas.Add(_destConfigData);
            }
        }

        /// <summary>
        /// Same rebuild into the numeric control form, where values are divided by Precision.
        /// </summary>
        public void ToControlConfigData(
            ref List<SystemAlertDataConfig> pSrcDatas,
            ref ControlSystemAlertDataConfigCollectionEx pDestDatas
            )
        {
            ControlSystemAlertDataConfigEx _destConfigData = null;

            SystemAlertDataConfig _srcConfigData = null;

            if (pDestDatas.Count > 0)
            {
                pDestDatas.Clear();
            }

            // Avoid unexpected case.
            if (pSrcDatas.Count == 0)
            {
                return;
            }

            foreach (SystemAlertDataConfig _alertDataConfig in pSrcDatas)
            {
                _destConfigData = new ControlSystemAlertDataConfigEx();

                _srcConfigData = _alertDataConfig;

                this.Translate2ConfigData(ref _srcConfigData, ref _destConfigData);

                pDestDatas.Add(_destConfigData);
            }
        }

        /// <summary>
        /// To control config data
        /// </summary>
        public void ToControlConfigData(
            ref List<SystemAlertDataConfig> pSrcDatas,
            ref ControlSystemAlertDataConfigCollectionEx pDestDatas,
            Boolean bToCelsius
            )
        {
            // Numeric rebuild that also shows the thresholds in the chosen temperature unit.
            ControlSystemAlertDataConfigEx _destConfigData = null;

            SystemAlertDataConfig _srcConfigData = null;

            if (pDestDatas.Count > 0)
            {
                pDestDatas.Clear();
            }

            // Avoid unexpected case.
            if (pSrcDatas.Count == 0)
            {
                return;
            }

            foreach (SystemAlertDataConfig _alertDataConfig in pSrcDatas)
            {
                _destConfigData = new ControlSystemAlertDataConfigEx();

                _srcConfigData = _alertDataConfig;

                this.Translate2ConfigData(ref _srcConfigData, ref _destConfigData);

                // After scaling, the limit, minimum and maximum pass through TemperatureConvert
                // when shown in Fahrenheit (stored limits are already Celsius) and are rounded to
                // whole numbers, and the unit text is replaced to match.
                // Math.Round by default rounds halves to the even neighbour, e.g. 84.5 becomes 84.
                if (bToCelsius)
                {
                    _destConfigData.Unit = TemperatureConvert.CelsiusUnit;

                    _destConfigData.CurrentLimitValue = Convert.ToSingle(Math.Round(_destConfigData.CurrentLimitValue));
                    _destConfigData.MinimumValue = Convert.ToSingle(Math.Round(_destConfigData.MinimumValue));
                    _destConfigData.MaximumValue = Convert.ToSingle(Math.Round(_destConfigData.MaximumValue));
                }
                else
                {
                    _destConfigData.Unit = TemperatureConvert.FahrenheitUnit;

                    _destConfigData.CurrentLimitValue = Convert.ToSingle(Math.Round(TemperatureConvert.ToFahrenheit(_destConfigData.CurrentLimitValue)));
                    _destConfigData.MinimumValue = Convert.ToSingle(Math.Round(TemperatureConvert.ToFahrenheit(_destConfigData.MinimumValue)));
                    _destConfigData.MaximumValue = Convert.ToSingle(Math.Round(TemperatureConvert.ToFahrenheit(_destConfigData.MaximumValue)));
                }

                pDestDatas.Add(_destConfigData);
            }
        }

        /// <summary>
        /// Writes option-list edits back, pairing each control with a stored entry by
        /// case-sensitive title; if either collection is empty, nothing happens.
        /// </summary>
        public void ToSaveTunningConfigData(
            ref ControlSystemAlertDataConfigCollection pSrcDatas,
            ref List<SystemAlertDataConfig> pDestDatas
            )
        {
            Int32 _dataIndex = 0;

            Single _currentValue = 0.0f;

            SystemAlertDataConfig _sysAlertConfigData = null;

            // Avoid unexpected case.
            if (pSrcDatas.Count == 0)
            {
                return;
            }

            // Avoid unexpected case.
            if (pDestDatas.Count == 0)
            {
                return;
            }

            foreach (ControlSystemAlertDataConfig _controlAlertDataConfig in pSrcDatas)
            {
                _dataIndex = FindData.IndexOf(_controlAlertDataConfig.Title, ref pDestDatas);
                if (_dataIndex != -1)
                {
                    _sysAlertConfigData = pDestDatas[_dataIndex];

                    // Get actual value.
                    this.RetrieveCurrentValue(_sysAlertConfigData, _controlAlertDataConfig.CurrentIndex, ref _currentValue);

                    // The selected index is turned back into a raw range value, not the divided
                    // option number, e.g. index 5 on a range starting at 0 with Increment 10
                    // stores 50. An index outside the range, such as -1, stores 0.
                    _sysAlertConfigData.CurrentLimitValue = _currentValue;

                    // ActiveIndex now follows CurrentIndex, which marks the selection as saved;
                    // assigning EnableAudio and CurrentLimitValue raises PropertyChanged only when
                    // they changed.
                    _controlAlertDataConfig.ActiveIndex = _controlAlertDataConfig.CurrentIndex;
                    _sysAlertConfigData.EnableAudio = _controlAlertDataConfig.EnableAudio;
                }
            }
        }

        /// <summary>
        /// Writes numeric control values back by DeviceUUID, copying the limit, audio, display,
        /// read-only and sequence fields as the control holds them.
        /// </summary>
        public void ToSaveTunningConfigData(
            ref ControlSystemAlertDataConfigCollectionEx pSrcDatas,
            ref List<SystemAlertDataConfig> pDestDatas
            )
        {
            Int32 _dataIndex = 0;

            // Avoid unexpected case.
            if (pSrcDatas.Count == 0)
            {
                return;
            }

            // Avoid unexpected case.
            if (pDestDatas.Count == 0)
            {
                return;
            }

            SystemAlertDataConfig _destData = null;

            foreach (ControlSystemAlertDataConfigEx _controlAlertDataConfig in pSrcDatas)
            {
                _dataIndex = FindData.IndexOf(_controlAlertDataConfig.DeviceUUID, ref pDestDatas);
                if (_dataIndex != -1)
                {
                    _destData = pDestDatas[_dataIndex];

                    _destData.CurrentLimitValue = _controlAlertDataConfig.CurrentLimitValue * (Single)(_destData.LimitValueRange.Precision == 0x00 ? 0x01 : _destData.LimitValueRange.Precision);
                    _destData.EnableAudio = _controlAlertDataConfig.EnableAudio;
                    _destData.DisplayItem = _controlAlertDataConfig.DisplayItem;
                    _destData.ReadOnly = _controlAlertDataConfig.ReadOnly;
                    _destData.SequenceNumber = _controlAlertDataConfig.SequenceNumber;
                }
            }
        }

        /// <summary>
        /// Variant for temperature alerts: it copies the same flags, but a limit shown in a unit
        /// other than Celsius is converted with TemperatureConvert.ToCelsius and rounded to a whole
        /// value before it is stored.
        /// </summary>
        public void ToSaveTunningConfigData4Temperature(
            ref ControlSystemAlertDataConfigCollectionEx pSrcDatas,
            ref List<SystemAlertDataConfig> pDestDatas
            )
        {
            Int32 _dataIndex = 0;

            Single _chkCurrentLimitValue = 0.0f;

            // Avoid unexpected case.
            if (pSrcDatas.Count == 0)
            {
                return;
            }

            // Avoid unexpected case.
            if (pDestDatas.Count == 0)
            {
                return;
            }

            SystemAlertDataConfig _destData = null;

            foreach (ControlSystemAlertDataConfigEx _controlAlertDataConfig in pSrcDatas)
            {
                _dataIndex = FindData.IndexOf(_controlAlertDataConfig.DeviceUUID, ref pDestDatas);

                if (_dataIndex != -1)
                {
                    _destData = pDestDatas[_dataIndex];

                    _destData.EnableAudio = _controlAlertDataConfig.EnableAudio;
                    _destData.DisplayItem = _controlAlertDataConfig.DisplayItem;
                    _destData.ReadOnly = _controlAlertDataConfig.ReadOnly;
                    _destData.SequenceNumber = _controlAlertDataConfig.SequenceNumber;

                    // The control's value is stored unchanged when its unit text is the Celsius
                    // unit.
                    _chkCurrentLimitValue = _controlAlertDataConfig.CurrentLimitValue;
                    if (!TemperatureConvert.IsCelsiusUnit(_controlAlertDataConfig.Unit))
                    {
                        _chkCurrentLimitValue = Convert.ToSingle(
                            Math.Round(
                            TemperatureConvert.ToCelsius(
                            _controlAlertDataConfig.CurrentLimitValue)));
                    }

                    _destData.CurrentLimitValue = _chkCurrentLimitValue * (Single)(_destData.LimitValueRange.Precision == 0x00 ? 0x01 : _destData.LimitValueRange.Precision);
                }
            }
        }

        /// <summary>
        /// Builds the option list for one entry: one option per step from BaseValue to
        /// MaximumValue, each value divided by Precision and followed by the unit when there is
        /// one. With Base 0, Maximum 100, Increment 10, Precision 10 and unit V, the options run
        /// from "0 V" to "10 V". A CurrentLimitValue of 50 becomes 5, FindData matches "5 V" at
        /// index 5, and that index becomes both CurrentIndex and ActiveIndex.
        /// </summary>
        protected virtual void Translate2ConfigData(
            ref SystemAlertDataConfig pSrcData,
            ref ControlSystemAlertDataConfig pDestData
            )
        {
            String _strOptionValue = String.Empty;

            Single _maximumLimitValue = 0.0f;
            Single _divideValue = 0.0f;

            Single _optionIndex = 0.0f;

            Boolean _bHasCalcCurrentIndex = false;

            ControlSystemAlertDataConfig _curDestData = pDestData;

            Single _fMaximumValue = 0.0f;
            Single _fBaseValue = 0.0f;

            _curDestData.Title = pSrcData.Title;
            _curDestData.Type = pSrcData.Type;

            _curDestData.EnableAudio = pSrcData.EnableAudio;

            _fBaseValue = Convert.ToSingle(pSrcData.LimitValueRange.BaseValue);
            _fMaximumValue = Convert.ToSingle(pSrcData.LimitValueRange.MaximumValue);

            // A zero Precision divides by 1, so the range is shown unscaled.
            _divideValue = (Single)(pSrcData.LimitValueRange.Precision == 0x00 ? 0x01 : pSrcData.LimitValueRange.Precision);

            // The loop start and bound are read from the range here, so reusing _fBaseValue as
            // scratch inside the loop does not shift the range.
            for (Single _varIndex = _fBaseValue; _varIndex <= _fMaximumValue; _varIndex += pSrcData.LimitValueRange.Increment)
            {
                // To calculate real index.
                if (!_bHasCalcCurrentIndex)
                {
                    // Runs on the first step only: the stored limit divided by Precision becomes
                    // the value to select. A limit of 0 or below leaves it at 0, which selects the
                    // option for 0 if the list has one. A range whose base exceeds its maximum
                    // adds no options, and the lookup then returns -1.
                    _maximumLimitValue = 0;

                    if (pSrcData.CurrentLimitValue > 0)
                    {
                        _fBaseValue = pSrcData.CurrentLimitValue;
                        _maximumLimitValue = _fBaseValue / _divideValue;
                    }

                    _bHasCalcCurrentIndex = true;
                }

                _optionIndex = 0x00;

                if (_varIndex != 0x00)
                {
                    _fBaseValue = _varIndex;

                    _optionIndex = _fBaseValue / _divideValue;
                }

                // Reconstruct the option value.
                if (pSrcData.Unit != null && pSrcData.Unit.Length > 0)
                {
                    // With a unit the option reads like "5 V", which makes FindData compare first
                    // words exactly; without one it is the bare number, and FindData falls back to
                    // a prefix match.
                    _strOptionValue = String.Format("{0} {1}", _optionIndex, pSrcData.Unit);
                }
                else
                {
                    _strOptionValue = _optionIndex.ToString();
                }

                _curDestData.Parameters.Add(_strOptionValue);
            }

            ParameterStringCollection _parameters = _curDestData.Parameters;
            // Parameters is copied into a local because a property cannot be passed by ref.
            _curDestData.CurrentIndex = FindData.IndexOf(_maximumLimitValue, ref _parameters);
            _curDestData.ActiveIndex = _curDestData.CurrentIndex;
        }

        /// <summary>
        /// Fills a numeric control: title, ID, type and flags are copied, CurrentValue is reset to
        /// 0, and the limit, maximum, base and increment are divided by Precision (1 when Precision
        /// is 0). E.g. a limit of 850 with Precision 10 shows as 85.
        /// </summary>
        protected virtual void Translate2ConfigData(
            ref SystemAlertDataConfig pSrcData,
            ref ControlSystemAlertDataConfigEx pDestData
            )
        {
            Single _divideValue = 0.0f;

            ControlSystemAlertDataConfigEx _curDestData = pDestData;

            _curDestData.Title = pSrcData.Title;
            _curDestData.DeviceUUID = pSrcData.DeviceUUID;
            _curDestData.Type = pSrcData.Type;

            _curDestData.EnableAudio = pSrcData.EnableAudio;
            _curDestData.ReadOnly = pSrcData.ReadOnly;
            _curDestData.DisplayItem = pSrcData.DisplayItem;
            _curDestData.CurrentValue = 0.0f;
            _curDestData.SequenceNumber = pSrcData.SequenceNumber;

            _divideValue = (Single)(pSrcData.LimitValueRange.Precision == 0x00 ? 0x01 : pSrcData.LimitValueRange.Precision);
            _curDestData.CurrentLimitValue = this.CalcQuotient(pSrcData.CurrentLimitValue, _divideValue);
            _curDestData.Unit = pSrcData.Unit;
            _curDestData.MaximumValue = this.CalcQuotient((Single)pSrcData.LimitValueRange.MaximumValue, _divideValue);
            _curDestData.MinimumValue = this.CalcQuotient((Single)pSrcData.LimitValueRange.BaseValue, _divideValue);
            _curDestData.IncrementValue = this.CalcQuotient((Single)pSrcData.LimitValueRange.Increment, _divideValue);
        }

        /// <summary>
        /// Division that returns 0 when either operand is 0, so a zero divisor never yields
        /// infinity or NaN; 850 / 10 gives 85, and 850 / 0 gives 0.
        /// </summary>
        protected Single CalcQuotient(
            Single dividend,
            Single divisor
            )
        {
            Single quotient = 0;

            // Avoid unexpected case.
            if (dividend == 0 || divisor == 0)
            {
                return quotient;
            }

            quotient = dividend / divisor;
            return quotient;
        }

        /// <summary>
        /// Maps an option index back to its raw value by stepping through the same BaseValue to
        /// MaximumValue range the option list was built from. The output is reset to 0 first, so an
        /// index past the end, or a negative one, leaves 0.
        /// </summary>
        private void RetrieveCurrentValue(
            SystemAlertDataConfig _srcData,
            Int32 _nCurrentValueIndex,
            ref Single _pCurrentValue)
        {
            Int32 _counter = 0x00;

            Single _fBaseValue = 0.0f;
            Single _fMaximumValue = 0.0f;
            Single _fIncrementValue = 0.0f;

            _pCurrentValue = 0.0f;

            _fBaseValue = EasyUnsignedValueConvert.ToSingle(_srcData.LimitValueRange.BaseValue);
            _fMaximumValue = EasyUnsignedValueConvert.ToSingle(_srcData.LimitValueRange.MaximumValue);
            _fIncrementValue = EasyUnsignedValueConvert.ToSingle(_srcData.LimitValueRange.Increment);

            // Find the specified index of current value.
            for (Single _varIndex = _fBaseValue; _varIndex <= _fMaximumValue; _varIndex += _fIncrementValue)
            {
                // The counter tracks the option position, e.g. with Base 0 and Increment 10, index
                // 3 is reached at 30.
                if (_counter != _nCurrentValueIndex)
                {
                    _counter++;
                }
                else
                {
                    _pCurrentValue = _varIndex;
                    return;
                }
            }
        }
    }

}
