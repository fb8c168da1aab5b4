/*
 * Replays, on a simulated machine, the sequence of core calls made by ETCall's save and by the
 * starts of ATU and SmiInfo. SaveLikeETCall exports the current settings, stores the profile path
 * and the auto-tuning status, and then raises each profiled value by 5, so each start test can
 * show which values it restores from the stored profile. Values are read back through Value from
 * the shared core test items. SmiInfo's own RegQuickBoost type is reached through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

using Norrano.EasyFunctions;
using Norrano.EasyTune.AutoTuning;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;
using Norrano.EasyTune.Preferences;
using Norrano.NativeAPI;
using Norrano.WinRegistry;
using static Tests.Core.CoreTestItems;
using static Tests.Core.ProgramJobTests;

namespace Tests.SmallPrograms
{
    /// <summary>
    /// ATU's and SmiInfo's starts and ETCall's save, which run in WPF windows, through the calls
    /// that they make to the core, in their order.
    /// </summary>
    public class SmallProgramJobTests
    {
        private const string REG_SUBKEY_EASYTUNE = @"SOFTWARE\NORRANO\EasyTune";
        /// <summary>
        /// The four application IDs that SaveLikeETCall exports and changes and that each restore
        /// test checks.
        /// </summary>
        private static readonly uint[] m_profileIds = new uint[] { 1, 9, 0x10, 0x1100 };

        /// <summary>
        /// ETCall's OK: the settings exported and their path stored; then the settings change.
        /// </summary>
        private static void SaveLikeETCall()
        {
            string state = TestMachine.Start(Item(1, 0x21, 100, 90, 110) + Item(9, 0x22, 800, 800, 3200, 133) + Item(0x10, 0x22, 15, 10, 20) +
                                             Item(0x1100, 0x23, 1200, 800, 1500, 5, 1000));
            // The exported profile is written in the folder of the state file whose path Start
            // returns.
            string profile = Path.Combine(Path.GetDirectoryName(state), "ocProfile.xml");
            EasySetupComWrapper easySetup = new EasySetupComWrapper();

            new RegAutoTuningStatus().SetStatus(AutoTuningStatus.CPU_T_OC);
            new OverclockControl().CreateExportProfile(profile);
            new AutoOverclockStatus().WriteOCProfilePath(profile);

            // The export happens before this loop, so the profile keeps the original values while
            // the live values move: 100 becomes 105, 800 becomes 805, and so on.
            foreach (uint applicationId in m_profileIds)
            {
                // Value returns the current value as text, so it is parsed, raised by 5 and
                // written back.
                easySetup.SetCurrentValue(applicationId, UInt32.Parse(Value(applicationId)) + 5, true);
            }
        }

        [Fact]
        public void AtuAppliesTheProfileThatETCallStored()
        {
            SaveLikeETCall();
            AtuOverclockStatus status = new AtuOverclockStatus();
            OverclockControl oc = new OverclockControl();
            List<SaveTunningConfigData> dataClock = new List<SaveTunningConfigData>(), dataLED = new List<SaveTunningConfigData>(),
                                        dataFan = new List<SaveTunningConfigData>(), dataSetting = new List<SaveTunningConfigData>();
            string path = string.Empty;
            uint autoTuningStatus = 0;
            bool bReApply = false;

            // The status starts as NotInOverclocking and is set to InOverclocking before the
            // profile is read and applied.
            Assert.Equal(AtuOverclockState.NotInOverclocking, status.Read());
            status.Write(AtuOverclockState.InOverclocking);
            status.ReadOCProfilePath(ref path);
            oc.ReadDataFromProfile(path, ref dataClock, ref dataLED, ref dataFan, ref dataSetting);
            // Dropping ID 9 keeps it out of the restore, so it stays at the changed 805 while the
            // other three return to 100, 15 and 1200; this shows SetData applied only what it was
            // given.
            dataLED.RemoveAll(data => data.ApplicationId == 9);
            oc.SetData(ref dataSetting, ref dataClock, ref dataLED, ref dataFan, ref bReApply);

            new RegistryKeyHandle().ReadDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, "AutoTuningStatus", ref autoTuningStatus);
            Assert.Equal(1u, autoTuningStatus);
            Assert.Equal(new[] { "100", "805", "15", "1200" }, m_profileIds.Select(id => Value(id)));
            Assert.True(bReApply);
        }

        [Fact]
        public void SmiInfoReappliesTheStoredProfileWhileTheStateReadsNone()
        {
            SaveLikeETCall();
            new PreferencesControl().EnableOverclockConfigAlwaysRunAfterReboot(true);
            AutoOverclockStatus ocInfo = new AutoOverclockStatus();
            OverclockControl overclockMgr = new OverclockControl();
            List<SaveTunningConfigData> auto = new List<SaveTunningConfigData>(), owner = new List<SaveTunningConfigData>(), currentOwner = new List<SaveTunningConfigData>(),
                                        eztButton = new List<SaveTunningConfigData>(), firstEzTuner = new List<SaveTunningConfigData>();
            string path = string.Empty;
            bool bCheckStable = false;

            // The reboot preference is expected to read back as true before the replay starts.
            Assert.True(new PreferencesControl().IsOverclockConfigAlwaysRunAfterReboot());
            Assert.Equal(AutoOverclockState.None, ocInfo.Read());
            // The state is set to AutoTuning around the apply and back to None afterwards,
            // matching the None read at the start.
            ocInfo.Write(AutoOverclockState.AutoTuning);
            ocInfo.ReadOCProfilePath(ref path);
            overclockMgr.ReadDataFromProfile(path, ref auto, ref owner, ref currentOwner, ref eztButton, ref firstEzTuner);
            // As in the ATU test, ID 9 is left out, so the same result of 100, 805, 15 and 1200
            // shows that only the other three were restored.
            owner.RemoveAll(data => data.ApplicationId == 9);
            overclockMgr.SetData(ref eztButton, ref auto, ref owner, ref currentOwner, ref firstEzTuner, ref bCheckStable);
            ocInfo.Write(AutoOverclockState.None);

            Assert.Equal(new[] { "100", "805", "15", "1200" }, m_profileIds.Select(id => Value(id)));
        }

        [Fact]
        public void SmiInfoSetsThePentiumKVoltagesAndTheAutomaticQuickBoostLevel()
        {
            // The machine has a named processor, a bus clock of 100 and one MSR, an item for ID 3
            // with range 8 to 50, and four voltage items 0x1102 to 0x1105 whose Editable flag is
            // true only for the even IDs.
            TestMachine.Start("<Processor CPUID_PROCNAME=\"Intel(R) Pentium(R) CPU G3258\" BUSCLK_FREQUENCY=\"100\"/>" +
                              "<Msr><Reg Index=\"0xCE\" Value=\"0x10000000\"/></Msr>" +
                              Item(3, 0x24, 36, 8, 50) + String.Concat(new uint[] { 0x1102, 0x1103, 0x1104, 0x1105 }.Select(id => Item(id, 35, 1250, 0, 2000, 1, 1000, "Editable=\"" + (id % 2 == 0).ToString().ToLower() + "\"", defaultValue: 1000))));
            // Quick-boost level 3 is stored first, and GetCurrentLevel is expected to return that
            // same level.
            new RegistryKeyHandle().WriteDwordValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, "QBCurrentLevel", (uint)QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL3);
            OverclockControl overclockMgr = new OverclockControl();
            OverclockControlEx ocMgr = new OverclockControlEx();
            // RegQuickBoost lives in the SmiInfo program, so it is loaded by assembly name and
            // invoked through reflection. Invoke copies GetCurrentLevel's out argument back into
            // the one-element level array.
            Type regQuickBoostType = Assembly.Load("SmiInfo").GetType("SmiInfo.RegQuickBoost");
            object regqb = Activator.CreateInstance(regQuickBoostType, overclockMgr);
            object[] level = new object[1];
            string frequency = string.Empty;
            UInt64 perfControl = 0;

            Assert.True(overclockMgr.IsPentiumK && overclockMgr.IsAutoQuickBoost);

            regQuickBoostType.GetMethod("EstermateAllFrequency").Invoke(regqb, null);
            regQuickBoostType.GetMethod("GetCurrentLevel").Invoke(regqb, level);
            new RegistryKeyHandle().ReadStringValue(RegistryHive.LocalMachine, REG_SUBKEY_EASYTUNE, "QBLevel3Freq", out frequency);
            // "4.20 GHz" is 42 × the 100 MHz bus clock, the same 42 that the real-time level later
            // writes for ID 3.
            Assert.Equal("4.20 GHz", frequency);
            Assert.Equal(QUICK_BOOST_LEVEL.QUICK_BOOST_LEVEL3, level[0]);

            // AdjustVoltageForPentiumK: 0x1103 and 0x1105 back to their defaults, then 0x1102 and 0x1104 to index 1176.
            TuningConfigDataConverter converter = new TuningConfigDataConverter();
            List<TuningConfigData> voltages = new List<TuningConfigData>();
            ControlConfigDataCollection controls = new ControlConfigDataCollection();
            List<SaveTunningConfigData> saves = new List<SaveTunningConfigData>();
            ocMgr.GetVoltageData(ref voltages);
            converter.ToControlConfigData(ref voltages, ref controls);
            // Each pass marks only its own IDs as editable, so the convert and SetVoltageData
            // calls touch only those IDs. The final Editable flags are therefore those of the
            // second pass: true for 0x1102 and 0x1104, false for 0x1103 and 0x1105.
            foreach (uint[] pass in new[] { new uint[] { 0x1103, 0x1105 }, new uint[] { 0x1102, 0x1104 } })
            {
                foreach (ControlConfigData control in controls)
                {
                    control.IsEditable = pass.Contains(control.ApplicationId);
                    // Controls outside the pass keep their current index.
                    control.CurrentIndex = control.IsEditable ? (pass[0] == 0x1103 ? control.DefaultIndex : 1176) : control.CurrentIndex;
                }
                converter.ToSaveTunningConfigData(ref voltages, ref controls, ref saves);
                ocMgr.SetVoltageData(ref saves);
            }

            // AutoAdjustQuickBoost
            new QuickBoostControl(overclockMgr).SetLevel_RealTime((QUICK_BOOST_LEVEL)level[0]);

            NativeYccMethods.ReadMSR(0x199, out perfControl);
            Assert.Equal(new[] { "1176", "1000", "1176", "1000" }, new uint[] { 0x1102, 0x1103, 0x1104, 0x1105 }.Select(id => Value(id)));
            Assert.Equal(new[] { "true", "false", "true", "false" }, new uint[] { 0x1102, 0x1103, 0x1104, 0x1105 }.Select(id => Value(id, "Editable")));
            Assert.Equal("42", Value(3));
            // The level 3 ratio of 42 is expected in MSR 0x199 shifted left by 8, that is 42 << 8
            // = 0x2A00.
            Assert.Equal(42ul << 8, perfControl);
        }
    }
}
