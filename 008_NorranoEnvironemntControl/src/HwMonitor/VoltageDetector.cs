/*
 * Reads voltages from up to two hardware monitor controllers found through an IT87XXFinder and
 * merges them into one flat list of readings with matching display names. Construction runs
 * InitObjects. It locates the first controller, stored in m_iteMgr, and, when the health id is
 * Unknown or one of A001 to A003, a second one, stored in m_ite8790Mgr, adding their counts into
 * VoltageCount. GetHardwareMonitorDatas appends scaled first-controller readings and then selected
 * second-controller readings. GetDisplayName maps an index in that same list back to a label, so
 * the two must keep the same entry order. The A003 board has its own scaling, label and selection
 * tables.
 */
using Norrano.EnvironemntControl.Sensor;
using Norrano.NativeAPI;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Norrano.EnvironemntControl.HwMonitor
{
    /// <summary>
    /// Supported becomes true whenever InitObjects finishes without an exception, including when no
    /// controller was found, so VoltageCount is the value that shows whether any readings exist.
    /// </summary>
    internal class VoltageDetector : VoltageMeter
    {
        //==================================================================================================================
        //  Constant Definition
         //=================================================================================================================
        private const Int32 VAL_VIN5_INDEX = 5;
        /// <summary>
        /// Both controller searches call Find up to six times and sleep VAL_MAX_SLEEP_TIME
        /// milliseconds after each miss. A missing controller therefore blocks construction for 6 ×
        /// 500 = 3000 ms, or 6000 ms when both searches fail.
        /// </summary>
        private const Int32 VAL_MAX_FIND_COUNT = 6;
        private const Int32 VAL_MAX_SLEEP_TIME = 500;

        /// <summary>
        /// Model-specific register read by RetrieveCpuCoreVoltage, which uses only bits 32 to 47 of
        /// the returned value.
        /// </summary>
        protected const UInt32 MSR_IA32_PERF_STS = 0x198;

        //==================================================================================================================
        //  Global Variable Definition
        //==================================================================================================================
        private Norrano.EnvironemntControl.Sensor.IT87XXFinder m_finder = null;
        
        //==================================================================================================================
        //  Interface Function Definition
        //==================================================================================================================
        public VoltageDetector()
        {
            // HealthId stays MHID_Unknown here, and that makes InitObjects search for the second
            // controller without any board check.
            this.Supported = false;
            this.VoltageCount = 0;
            this.HealthId = MotherboardHealthIdentification.MHID_Unknown;
            this.InitObjects(this.HealthId);
        }

        /// <summary>
        /// Any id other than Unknown limits the second-controller search to A001, A002 and A003.
        /// HealthId is reset to Unknown first and then replaced by InitObjects.
        /// </summary>
        public VoltageDetector(MotherboardHealthIdentification healthid)
        {
            this.Supported = false;
            this.VoltageCount = 0;
            this.HealthId = MotherboardHealthIdentification.MHID_Unknown;
            this.InitObjects(healthid);
        }

        /// <summary>
        /// Indices below the first controller's count get first-controller labels, and every higher
        /// index goes to the second-controller lookup, which for A003 subtracts that count.
        /// Example: with 7 first-controller readings, index 3 gives "+5V" and index 8 on A003
        /// becomes second-controller position 1, "PCH I/O". With no first-controller readings the
        /// name stays empty.
        /// </summary>
        public override void GetDisplayName(Int32 voltageIndex, out String pDisplayName)
        {
            pDisplayName = String.Empty;
            if (m_iteMgr.VoltageCount == 0)
                return;

            if (voltageIndex < m_iteMgr.VoltageCount)
                this.RetrieveDisplayName(this.HealthId, voltageIndex, out pDisplayName);
            else
                this.RetrieveDisplayName4SecondController(this.HealthId, voltageIndex, out pDisplayName);
        }

        /// <summary>
        /// The caller's list is cleared and refilled on every call, first-controller values first,
        /// so list positions line up with GetDisplayName indices.
        /// </summary>
        public override void GetHardwareMonitorDatas(ref List<Single> pVoltageDatas)
        {
            if (pVoltageDatas.Count > 0)
                pVoltageDatas.Clear();
            
            // Without a first controller nothing is added, even if a second controller exists.
            if (m_iteMgr == null)
                return;

            this.RetrieveHardwareMonitorDatas(this.HealthId, ref pVoltageDatas);
            // Same gate as in InitObjects: Unknown skips the board check and other ids must pass
            // CheckSupportStatus4SecondController. The retrieval step also returns on its own when
            // m_ite8790Mgr is null.
            if (!((Int32)MotherboardHealthIdentification.MHID_Unknown == (Int32)this.HealthId))
            {
                if (!this.CheckSupportStatus4SecondController(this.HealthId))
                    return;
            }

            this.RetrieveHardwareMonitorDatas4SecondController(this.HealthId, ref pVoltageDatas);
        }

        //==================================================================================================================
        //  Function Name   : InitObjects
        //  Description     : Initialize main objects.
        //  Date            : 2014/8/5
        //  Parameters      : None.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void InitObjects(MotherboardHealthIdentification healthid)
        {
            // HealthId is stored before the early return, so a repeated call can change the id
            // used for scaling and labels without searching hardware again.
            this.HealthId = healthid;

            // Once a first controller exists, neither search is repeated.
            if (m_iteMgr != null)
                return;

            Int32 count = 0;
            Boolean bFailed = false;

            try
            {
                // The finder is created once and reused for both searches, with Find(true, ...)
                // for the first controller and Find(false, ...) for the second.
                if (m_finder == null)
                    m_finder = new Norrano.EnvironemntControl.Sensor.IT87XXFinder();

                count = 0;
                // m_iteMgr is passed as the out argument, so inside InitIT87XX the parameter and
                // the field are the same variable. The retry loop there depends on this because it
                // tests the field instead of the parameter.
                this.InitIT87XX(healthid, out m_iteMgr, out count);
                // At this point VoltageCount holds only the first controller's count, and a return
                // at the board check below leaves it that way.
                this.VoltageCount = count;

                if (!((Int32)MotherboardHealthIdentification.MHID_Unknown == (Int32)healthid))
                {
                    if (!this.CheckSupportStatus4SecondController(healthid))
                        return;
                }

                // The second controller's contribution depends on the board: A003 adds its input
                // count minus the skipped inputs, and every other id adds 1.
                count = 0;
                this.InitIT87XX4SecondController(healthid, out m_ite8790Mgr, out count);
                this.VoltageCount += count;
            }
            catch
            {
                // bFailed is set before rethrowing so the finally block reports Supported false. A
                // normal finish, including the early returns above, leaves Supported true.
                bFailed = true;
                throw;
            }
            finally
            {
                this.Supported = !bFailed;
            }
        }

        //==================================================================================================================
        //  Function Name   : CheckSupportStatus4SecondController
        //  Description     : Check if the second controller is supported or not.
        //  Date            : 2014/8/5
        //  Parameters      : None.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private Boolean CheckSupportStatus4SecondController(MotherboardHealthIdentification healthid)
        {
            // Only A001, A002 and A003 report true, and Unknown and every other id report false.
            // The callers test for Unknown before calling, so for Unknown this answer is never
            // consulted.
            Boolean bSupported = false;
            if ((Int32)MotherboardHealthIdentification.MHID_Unknown == (Int32)healthid)
                return bSupported;

            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A001:
                case MotherboardHealthIdentification.MHID_A002:
                case MotherboardHealthIdentification.MHID_A003:
                    bSupported = true;
                    break;

                default:
                    bSupported = false;
                    break;
            }

            return bSupported;
        }

        //==================================================================================================================
        //  Function Name   : InitIT87XX
        //  Description     : Get IT87XX.
        //  Date            : 2014/8/5
        //  Parameters      : healthid                        [in]    :   H/W Health Identification.
        //                    pEnvironmentController          [out]   :   IT87XX object.
        //                    pVoltageCount                   [out]   :   Voltage count.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void InitIT87XX(MotherboardHealthIdentification healthid, out IT87XX pEnvironmentController, out Int32 pVoltageCount)
        {
            // Assigning null here also clears m_iteMgr, because InitObjects passes that field as
            // this out parameter.
            pEnvironmentController = null;
            pVoltageCount = 0;
            if (m_finder == null)
                return;

            // Up to six attempts. The break tests m_iteMgr, which in the call from InitObjects is
            // the same storage as pEnvironmentController, so a found controller ends the loop at
            // once.
            for (Int32 i = 0; i < VAL_MAX_FIND_COUNT; i++)
            {
                m_finder.Find(true, out pEnvironmentController);
                if (m_iteMgr != null)
                    break;

                Thread.Sleep(VAL_MAX_SLEEP_TIME);
            }

            if (pEnvironmentController == null)
                return;

            // The count is read through the field, which under that aliasing is the controller
            // just found.
            pVoltageCount = m_iteMgr.VoltageCount;
        }

        //==================================================================================================================
        //  Function Name   : RetrieveHardwareMonitorDatas
        //  Description     : Retrieve H/W Monitor datas.
        //  Date            : 2014/8/5
        //  Parameters      : healthid                        [in]    :   H/W Health Identification.
        //                    pVoltageDatas                   [out]   :   Voltage H/W Monitor datas.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveHardwareMonitorDatas(MotherboardHealthIdentification healthid, ref List<Single> pVoltageDatas)
        {
            if (m_iteMgr == null)
                return;

            // Update refreshes the controller before it is read, so each call returns current
            // values. The readings land in a temporary list that is scaled in place and then
            // appended to the caller's list.
            List<Single> hwmonitorDatas = new List<Single>();
            m_iteMgr.Update();
            m_iteMgr.GetVoltageHardwareMonitorDatas(ref hwmonitorDatas);
            if (hwmonitorDatas.Count == 0)
                return;

            Single itemValue = 0;
            // A003 has its own scaling table, and every other id, Unknown included, uses the
            // default one.
            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A003:
                    this.AdjustVoltageHardwareMonitorDatas4MHID_A003(ref hwmonitorDatas);
                    break;

                default:
                    this.AdjustVoltageHardwareMonitorDatas(ref hwmonitorDatas);
                    break;
            }

            foreach (Single item in hwmonitorDatas)
            {
                itemValue = (Single)item;
                pVoltageDatas.Add(itemValue);
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveDisplayName
        //  Description     : Retrieve display name.
        //  Date            : 2014/8/5
        //  Parameters      : healthid                        [in]    :   H/W Health Identification.
        //                    voltageIndex                    [in]    :   Voltage index.
        //                    pDisplayText                    [out]   :   Display text.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveDisplayName(MotherboardHealthIdentification healthid, Int32 voltageIndex, out String pDisplayText)
        {
            // Picks the label table by board. Both tables return an empty string for indices at or
            // above the first controller's count.
            pDisplayText = String.Empty;
            if (m_iteMgr == null)
                return;

            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A003:
                    this.RetrieveDisplayName4MHID_A003(voltageIndex, out pDisplayText);
                    break;

                default:
                    this.RetrieveDisplayName(voltageIndex, out pDisplayText);
                    break;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveDisplayName
        //  Description     : Retrieve display name.
        //  Date            : 2014/8/5
        //  Parameters      : voltageIndex                    [in]    :   Voltage index.
        //                    pDisplayText                    [out]   :   Display text.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveDisplayName(Int32 voltageIndex, out String pDisplayText)
        {
            pDisplayText = String.Empty;
            if (m_iteMgr == null)
                return;

            // Indices 0 to 6 have fixed labels. Index 7 and above become "Voltage N" only when the
            // controller reports more than 7 inputs; for example, index 8 gives "Voltage 8".
            if (voltageIndex >= m_iteMgr.VoltageCount)
                return;

            switch (voltageIndex)
            {
                case 0:
                    pDisplayText = "CPU";
                    break;

                case 1:
                    pDisplayText = "+3.3V";
                    break;

                case 2:
                    pDisplayText = "+12V";
                    break;

                case 3:
                    pDisplayText = "+5V";
                    break;

                case 4:
                    pDisplayText = "CPU VAXG";
                    break;

                case 5:
                    pDisplayText = "CPU VRIN";
                    break;

                case 6:
                    pDisplayText = "DRAM Voltage";
                    break;

                default:
                    pDisplayText = String.Format("Voltage {0}", voltageIndex);
                    break;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveDisplayName4MHID_A003
        //  Description     : Retrieve display name for the mainboard using MHID A003.
        //  Date            : 2014/8/5
        //  Parameters      : voltageIndex                    [in]    :   Voltage index.
        //                    pDisplayText                    [out]   :   Display text.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveDisplayName4MHID_A003(Int32 voltageIndex, out String pDisplayText)
        {
            pDisplayText = String.Empty;
            if (m_iteMgr == null)
                return;

            // Same bounds rule as the default table but with A003 labels. Index 0 is the entry
            // replaced by the MSR reading in AdjustVoltageHardwareMonitorDatas4MHID_A003.
            if (voltageIndex >= m_iteMgr.VoltageCount)
                return;

            switch (voltageIndex)
            {
                case 0:
                    pDisplayText = "CPU Vcore";
                    break;

                case 1:
                    pDisplayText = "DDRVPP CH(A/B)";
                    break;

                case 2:
                    pDisplayText = "+12V";
                    break;

                case 3:
                    pDisplayText = "+5V";
                    break;

                case 4:
                    pDisplayText = "PCH Core";
                    break;

                case 5:
                    pDisplayText = "CPU VCCIO";
                    break;

                case 6:
                    pDisplayText = "DDRVPP CH(C/D)";
                    break;


                default:
                    pDisplayText = String.Format("Voltage {0}", voltageIndex);
                    break;
            }
        }

        //==================================================================================================================
        //  Function Name   : AdjustVoltageHardwareMonitorDatas
        //  Description     : Adjust Voltage H/W monitor datas.
        //  Date            : 2014/8/5
        //  Parameters      : pVoltageDatas                   [in]    :   Voltage H/W monitor datas.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void AdjustVoltageHardwareMonitorDatas(ref List<Single> pVoltageDatas)
        {
            // Index 1 is multiplied by 1.649, index 2 by 6 and index 3 by 2.5, and every other
            // index keeps its raw value. Example: a raw 2.016 at index 2 becomes 12.096, and a raw
            // 2.0 at index 1 becomes 3.298.
            Single value3Ratio = 1.649f;
            Single value12Ratio = 6.0f;
            Single value5Ratio = 2.5f;
            Single voltageResult = 0;
            Single rawVoltage = 0;
            Single rawVoltage4Ratio = 0;
            Int32 voltageCount = 0;

            if (pVoltageDatas == null)
                return;

            if (pVoltageDatas.Count == 0)
                return;

            voltageCount = pVoltageDatas.Count;
            for (Int32 i = 0; i < voltageCount; i++)
            {
                rawVoltage4Ratio = 0;
                rawVoltage = 0;
                rawVoltage = pVoltageDatas[i];
                // Zero readings stay zero and are not scaled.
                if (rawVoltage == 0)
                    continue;

                switch (i)
                {
                    case 1:
                        rawVoltage4Ratio = rawVoltage * value3Ratio;
                        break;

                    case 2:
                        rawVoltage4Ratio = rawVoltage * value12Ratio;
                        break;

                    case 3:
                        rawVoltage4Ratio = rawVoltage * value5Ratio;
                        break;

                    default:
                        rawVoltage4Ratio = rawVoltage;
                        break;
                }

                voltageResult = 0;
                // Results are rounded to 5 decimals with midpoints away from zero. Math.Round
                // works on the value widened to double, which is then narrowed back to Single, and
                // any non-positive result is stored as 0.
                if (rawVoltage4Ratio > 0)
                {
                    voltageResult = Convert.ToSingle(Math.Round(rawVoltage4Ratio, 5, MidpointRounding.AwayFromZero));
                }

                pVoltageDatas[i] = voltageResult;
            }
        }

        //==================================================================================================================
        //  Function Name   : AdjustVoltageHardwareMonitorDatas4MHID_A003
        //  Description     : Adjust Voltage H/W monitor datas for the mainboard using MHID A003.
        //  Date            : 2014/8/5
        //  Parameters      : pVoltageDatas                   [in]    :   Voltage H/W monitor datas.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void AdjustVoltageHardwareMonitorDatas4MHID_A003(ref List<Single> pVoltageDatas)
        {
            // Index 0 is replaced by the core voltage from RetrieveCpuCoreVoltage, index 2 is
            // multiplied by 6 and index 3 by 2.5. Index 1 and all later indices stay raw, unlike
            // the default table, which scales index 1.
            Single value12Ratio = 6.0f;
            Single value5Ratio = 2.5f;
            Single rawVoltage4Ratio = 0;
            Single currentResult = 0;
            Single currentVoltage = 0;
            Int32 count = 0;

            if (pVoltageDatas == null)
                return;

            if (pVoltageDatas.Count == 0)
                return;

            count = pVoltageDatas.Count;
            for (Int32 i = 0; i < count; i++)
            {
                currentResult = 0;
                rawVoltage4Ratio = 0;
                currentVoltage = pVoltageDatas[i];
                // A zero raw reading at index 0 stays zero, so the MSR is read only when the
                // controller reports a nonzero value there.
                if (currentVoltage == 0)
                    continue;

                switch (i)
                {
                    case 0:
                        rawVoltage4Ratio = 0;
                        // If the MSR read fails, the value is 0, and the rounding step below
                        // stores 0.
                        this.RetrieveCpuCoreVoltage(out rawVoltage4Ratio);
                        break;

                    case 2:
                        rawVoltage4Ratio = currentVoltage * value12Ratio;
                        break;

                    case 3:
                        rawVoltage4Ratio = currentVoltage * value5Ratio;
                        break;

                    default:
                        rawVoltage4Ratio = currentVoltage;
                        break;
                }

                currentResult = 0;
                if (rawVoltage4Ratio > 0)
                {
                    currentResult = Convert.ToSingle(Math.Round(rawVoltage4Ratio, 5, MidpointRounding.AwayFromZero));
                }

                pVoltageDatas[i] = currentResult;
            }
        }

        //==================================================================================================================
        //  Function Name   : InitIT87XX4SecondController
        //  Description     : Get IT87XX.
        //  Date            : 2014/8/5
        //  Parameters      : healthid                        [in]    :   H/W Health Identification.
        //                    pEnvironmentController          [out]   :   IT87XX object.
        //                    pVoltageCount                   [out]   :   Voltage count.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void InitIT87XX4SecondController(MotherboardHealthIdentification healthid, out IT87XX pEnvironmentController, out Int32 pVoltageCount)
        {
            // Repeats the board gate already applied in InitObjects. It then searches with
            // Find(false, ...) up to six times, and here the loop tests the out parameter itself.
            pEnvironmentController = null;
            pVoltageCount = 0;
            if (m_finder == null)
                return;

            if (!((Int32)MotherboardHealthIdentification.MHID_Unknown == (Int32)healthid))
            {
                if (!this.CheckSupportStatus4SecondController(healthid))
                    return;
            }

            Int32 i = 0;
            for (i = 0; i < VAL_MAX_FIND_COUNT; i++)
            {
                m_finder.Find(false, out pEnvironmentController);
                if (pEnvironmentController != null)
                    break;

                Thread.Sleep(VAL_MAX_SLEEP_TIME);
            }

            if (pEnvironmentController == null)
                return;

            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A003:
                    // For A003 the count drops up to two inputs, matching the skip of positions 2
                    // and 3 in RetrieveHardwareMonitorDatas4SecondController. With 6 inputs: 6 -
                    // (min(6,4) - 2) = 4. With 3 inputs: 3 - (3 - 2) = 2. With 2 inputs: 2 -
                    // max(0, 0) = 2.
                    pVoltageCount = pEnvironmentController.VoltageCount - Math.Max(0, Math.Min(pEnvironmentController.VoltageCount, 4) - 2);//CPU 12V and 5V are not added.
                    break;

                default:
                    // Every other board contributes exactly one reading, the input at position 5.
                    pVoltageCount = 1;
                    break;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveHardwareMonitorDatas4SecondController
        //  Description     : Retrieve H/W Monitor datas for the second controller.
        //  Date            : 2014/8/5
        //  Parameters      : healthid                        [in]    :   H/W Health Identification.
        //                    pVoltageDatas                   [out]   :   Voltage H/W Monitor datas.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveHardwareMonitorDatas4SecondController(MotherboardHealthIdentification healthid, ref List<Single> pVoltageDatas)
        {
            if (m_ite8790Mgr == null)
                return;

            // Second-controller values are refreshed with Update and appended after the first
            // controller's values, without scaling or rounding.
            List<Single> hwmonitorDatas = new List<Single>();
            m_ite8790Mgr.Update();
            m_ite8790Mgr.GetVoltageHardwareMonitorDatas(ref hwmonitorDatas);
            if (hwmonitorDatas.Count == 0)
                return;

            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A003:
                    for (Int32 i = 0; i < hwmonitorDatas.Count; i++)
                    {
                        // Positions 2 and 3 are skipped, so the appended entries come from
                        // positions 0, 1, 4, 5 and onward, in that order.
                        if (i == 2 || i == 3)//CPU 12V and 5V don't need to add.
                            continue;

                        pVoltageDatas.Add(hwmonitorDatas[i]);
                    }
                    break;

                default:
                    // This needs at least six readings from the second controller. With fewer, the
                    // List indexer throws ArgumentOutOfRangeException, which this method does not
                    // catch.
                    pVoltageDatas.Add(hwmonitorDatas[5]);
                    break;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveDisplayName4SecondController
        //  Description     : Retrieve the display text for the second controller.
        //  Date            : 2014/8/5
        //  Parameters      : healthid                        [in]    :   H/W Health Identification.
        //                    voltageIndex                    [in]    :   Voltage index.
        //                    pDisplayText                    [out]   :   Voltage display text.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveDisplayName4SecondController(MotherboardHealthIdentification healthid, Int32 voltageIndex, out String pDisplayText)
        {
            // For A003 the overall index becomes a position in the second controller's appended
            // entries by subtracting the first controller's count. Example: with 7 first readings,
            // index 9 gives position 2, "DRAM CH(A/B)", which comes from raw input 4 because
            // inputs 2 and 3 are skipped.
            Int32 realIndex = 0;

            pDisplayText = String.Empty;
            if (m_iteMgr == null)
                return;

            switch (healthid)
            {
                case MotherboardHealthIdentification.MHID_A003:
                    realIndex = voltageIndex - m_iteMgr.VoltageCount;
                    this.RetrieveDisplayName4SecondController4MHID_A003(realIndex, out pDisplayText);
                    break;

                default:
                    // Other boards append a single second-controller entry, so any index maps to
                    // VAL_VIN5_INDEX, which is 5, and is labelled "VCCIOA" when the combined
                    // VoltageCount is above 5.
                    this.RetrieveDisplayName4SecondController(VAL_VIN5_INDEX, out pDisplayText);
                    break;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveDisplayName4SecondController
        //  Description     : Retrieve the display text for the second controller.
        //  Date            : 2014/8/5
        //  Parameters      : voltageIndex                    [in]    :   Voltage index.
        //                    pDisplayText                    [out]   :   Voltage display text.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveDisplayName4SecondController(Int32 voltageIndex, out String pDisplayText)
        {
            pDisplayText = String.Empty;
            if (m_iteMgr == null)
                return;

            if (m_ite8790Mgr == null)
                return;

            // The bound is the combined VoltageCount of both controllers, not the second
            // controller's own count.
            if (voltageIndex >= this.VoltageCount)
                return;
            
            switch (voltageIndex)
            {
                case 0:
                    pDisplayText = "VCORE 0";
                    break;

                case 1:
                    pDisplayText = "VCORE 1";
                    break;

                case 2:
                    pDisplayText = "VCORE 2";
                    break;

                case 3:
                    pDisplayText = "VCORE 3";
                    break;

                case 4:
                    pDisplayText = "VRING";
                    break;

                case 5:
                    pDisplayText = "VCCIOA";
                    break;

                default:
                    pDisplayText = String.Format("Voltage {0}", voltageIndex);
                    break;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveDisplayName4SecondController4MHID_A003
        //  Description     : Retrieve the display text for the second controller by MHID A003.
        //  Date            : 2014/8/5
        //  Parameters      : voltageIndex                    [in]    :   Voltage index.
        //                    pDisplayText                    [out]   :   Voltage display text.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveDisplayName4SecondController4MHID_A003(Int32 voltageIndex, out String pDisplayText)
        {
            pDisplayText = String.Empty;
            if (m_iteMgr == null)
                return;

            if (m_ite8790Mgr == null)
                return;

            // Positions are checked against the combined VoltageCount, and positions 4 and above
            // get "Voltage N".
            if (voltageIndex >= this.VoltageCount)
                return;

            switch (voltageIndex)
            {
                case 0:
                    pDisplayText = "CPU VRIN";
                    break;

                case 1:
                    pDisplayText = "PCH I/O";
                    break;

                case 2:
                    pDisplayText = "DRAM CH(A/B)";
                    break;

                case 3:
                    pDisplayText = "DRAM CH(C/D)";
                    break;

                default:
                    pDisplayText = String.Format("Voltage {0}", voltageIndex);
                    break;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveCpuCoreVoltage
        //  Description     : Retrieve CPU core voltage.
        //  Date            : 2014/8/5
        //  Parameters      : pCoreVoltage                    [out]   :   CPU core voltage..
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveCpuCoreVoltage(out Single pCoreVoltage)
        {
            // Takes bits 32 to 47 of the MSR value and divides them by 8192 (2 to the 13th). A
            // field of 0x2000 gives 1.0, and 9830 gives about 1.19995.
            UInt64 eax = 0;
            UInt64 result = 0;
            UInt64 mask = 0;
            Single tempValue = 0;
            Single voltageRatio = 8192;

            pCoreVoltage = 0;
            try
            {
                NativeYccMethods.ReadMSR(MSR_IA32_PERF_STS, out eax);
                result = eax >> 32;
                mask = (UInt64)0xFFFF;
                result &= mask;
                tempValue = (Single)result;
                pCoreVoltage = tempValue / voltageRatio;
            }
            catch
            {
                // Any exception from the MSR read yields 0 instead of propagating to the caller.
                pCoreVoltage = 0;
            }
        }
    }
}
