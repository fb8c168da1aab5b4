/*
 * Checks what survives a restart in the overclock warning's two choices and in the hardware record
 * kept for the check point. Each test starts a simulated machine, writes through one object and
 * reads through a new one, so only what was persisted can pass.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

using EasyTune.Utilities;
using Norrano.Diagnostics;
using Norrano.EnvironemntControl.Mainboard;
using Tests.EnvironemntControl;

namespace Tests.EasyTune
{
    public class WarningTests
    {
        [Fact]
        public void WarningPreferencesKeepDoNotShowAgainAndTheDecisionUnderTheWarningKey()
        {
            TestMachine.Start("");
            OverclockWarningPreferences preferences = new OverclockWarningPreferences();

            // Both choices start off on a fresh machine.
            Assert.False(preferences.IsEnableDoNotShowAgain() || preferences.IsEnableDecision());
            preferences.EnableDoNotShowAgain(true);
            preferences.EnableDecision(false);

            OverclockWarningPreferences next = new OverclockWarningPreferences();
            Assert.True(next.IsEnableDoNotShowAgain());
            Assert.False(next.IsEnableDecision());
            // The values are read straight from the 32-bit view of the local machine hive, where
            // they are expected as the integers 1 and 0.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\NORRANO\EasyTune\warning"))
            {
                Assert.Equal(new object[] { 1, 0 }, new[] { key.GetValue("DoNotShowAgain"), key.GetValue("Decision") });
            }
        }

        /// <summary>
        /// The record that the check point's first start makes through 008 is the one that
        /// HardwareAid compares the running processor with (CheckPointManagement itself is WPF).
        /// </summary>
        [Fact]
        public void TheFirstStartsProcessorRecordIsWhatTheNextStartComparesWith()
        {
            string state = TestMachine.Start(EnvBoard.Board("0"));
            MotherboardVerification verification = new MotherboardVerification();

            // No record exists until CreateHardwareRegInfo makes one; straight after that, the
            // stored and running processors match.
            Assert.False(verification.IsHardwareRegInfoExist());
            verification.CreateHardwareRegInfo();
            Assert.False(HardwareAid.IsDifferentState("EasyTune"));

            // Another processor is told at the next start, until OK records it.
            File.WriteAllText(state, File.ReadAllText(state).Replace("0x306C3", "0x0906EA"));
            // Changing the processor's id in the state file leaves the record in place but makes
            // the state differ.
            Assert.True(new MotherboardVerification().IsHardwareRegInfoExist());
            Assert.True(HardwareAid.IsDifferentState("EasyTune"));
            HardwareAid.WriteDifferentState("EasyTune", false);
            Assert.False(HardwareAid.IsDifferentState("EasyTune"));
        }
    }
}
