/*
 * Runs the console programs and a library entry inside this process against the simulated machine,
 * then checks what they print and what they leave in the state file and the registry. Value reads
 * one attribute of the first Item with a given ApplicationId, and AutoTuneItems builds on it.
 * etocprofile applies a serialized list-of-lists profile, and ini_OC sets Quick Boost level four.
 * etinit acts on the processor setting record and the preferences.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock.QuickBoost;
using Norrano.EasyTune.Common.Preferences;
using Norrano.EasyTune.Overclock.QuickBoost;
using Norrano.EasyTune.Preferences;
using Norrano.StressTest.SettingRecords;
using Norrano.WinRegistry;
using Norrano.Xml;
using static Tests.Core.CoreTestItems;

namespace Tests.Core
{
    public class ProgramJobTests
    {
        internal static string Value(uint applicationId, string attribute = "CurrentValue")
        {
            // First throws when no item has the id. A missing attribute gives null through the
            // string cast.
            return (string)TestMachine.State.Elements("Item").First(e => (string)e.Attribute("ApplicationId") == applicationId.ToString()).Attribute(attribute);
        }

        private static string HotkeyStep(string output)
        {
            // Cuts the output at the hotkey step so the checks look only at that step and what
            // follows it. If the step is absent, IndexOf gives -1 and Substring throws.
            return output.Substring(output.IndexOf("Run EasyTuneHotkeyd.exe ..."));
        }

        [Fact]
        public void EtocprofileLaysTheProfileOverTheItemsAndAppliesThem()
        {
            // Item 0x1100 is not editable, yet the profile's 1300 is expected to be applied while
            // Editable stays false.
            string state = TestMachine.Start(Item(2, 0x01, 40, 8, 80) + Item(0x1100, 0x02, 1200, 800, 1500, 5, 1000, "Editable=\"false\"") +
                                             Item(9, 0x03, 800, 800, 3200, 133, 100) + Item(0x40, 0x04, 0, 0, 1));
            string profile = Path.Combine(Path.GetDirectoryName(state), "profile.xml");
            XmlGenerater.SerializeObjectToXML(new List<List<SaveTunningConfigData>>
            {
                new List<SaveTunningConfigData> { new SaveTunningConfigData { ApplicationId = 2, CurrentValue = 45, IsEditable = true },
                                                  new SaveTunningConfigData { ApplicationId = 0x1100, CurrentValue = 1300, IsEditable = true } },
                new List<SaveTunningConfigData> { new SaveTunningConfigData { ApplicationId = 9, CurrentValue = 1066, IsEditable = true },
                                                  new SaveTunningConfigData { ApplicationId = 0x40, CurrentValue = 1, IsEditable = true } }
            }, profile);

            // No argument and a blank argument both ask for a file name; a missing file gets its
            // own message.
            Assert.Equal("Enter file name for OC profile, please.\n\r", Run("etocprofile"));
            Assert.Equal("Enter file name for OC profile, please.\n\r", Run("etocprofile", " "));
            Assert.Equal("File not found.\n\r", Run("etocprofile", profile + ".missing"));
            Assert.EndsWith("Completed!\n\r", Run("etocprofile", profile));
            File.WriteAllText(profile + ".bad", "not a profile");
            // A file that is not a profile fails after the program's opening output, so only the
            // ending is compared.
            Assert.EndsWith("Failed to load profile.\n\r", Run("etocprofile", profile + ".bad"));
            string directory = Directory.GetCurrentDirectory();
            // A bare file name resolves against the current directory, so the test moves to the
            // profile's folder. The finally block restores the old directory even if the run
            // throws.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(state));
            try
            {
                Assert.EndsWith("Completed!\n\r", Run("etocprofile", "profile.xml"));
            }
            finally
            {
                Directory.SetCurrentDirectory(directory);
            }

            Assert.Equal(new[] { "45", "1300", "1066", "1" }, new uint[] { 2, 0x1100, 9, 0x40 }.Select(id => Value(id)));
            Assert.Equal("false", Value(0x1100, "Editable"));
        }

        [Fact]
        public void EtlibSetsQuickBoostLevelFourOnEveryRatioItem()
        {
            // Item 3 is expected to move from 40 to 44, and item 4 from 39 to its maximum of 42.
            TestMachine.Start(Item(3, 0x24, 40, 8, 50) + Item(4, 0x24, 39, 8, 42));

            new ET_LIB.OC_Cls().ini_OC();

            Assert.Equal(new[] { "44", "42" }, new[] { Value(3), Value(4) });
            Assert.Equal(QuickBoostLevels.QB2_MODE2, new QuickBoostControl().CurrentLevel);
        }

        [Fact]
        public void EtinitRegistersRunOnceAndStartsWhatTheRecordsAsk()
        {
            // Empty state. The three etinit runs build on the record and preferences left by the
            // steps before them, so their order matters.
            TestMachine.Start("");
            ProcessorSettingRecord record = new ProcessorSettingRecord();
            string runOnce = string.Empty;

            // A recorded ratio of 6 is expected to make etinit clear both the run flag and the
            // voltage-reset flag and report running AutoTune.exe.
            record.EnableRunFlag(true);
            record.WriteRatio(6);
            string lowRatio = Run("etinit");
            bool bReset = !record.IsEnableRunFlag() && !record.IsEnableVoltageResetFlag();

            // A recorded ratio of 40 is expected to be kept and read back unchanged, without the
            // hotkey program being started.
            record.EnableRunFlag(true);
            record.WriteRatio(40);
            string goodRatio = Run("etinit");
            uint ratio;
            record.ReadRatio(out ratio);

            // After Reset only the preferences ask for work. Always-run-after-reboot should start
            // etocfile.exe, and the hotkey preference should put the quoted EasyTuneHotkeyd.exe
            // into the hotkey step.
            record.Reset();
            new PreferencesControl().EnableOverclockConfigAlwaysRunAfterReboot(true);
            new ProfileHotkeyPreferences().Enable(true);
            string preferences = Run("etinit");

            // The runs are expected to register etro.exe, beside the test binaries, as the
            // EasyTune value under the RunOnce key.
            new RegistryKeyHandle().ReadStringValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", "EasyTune", out runOnce);
            Assert.Equal(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "etro.exe"), runOnce);
            Assert.True(bReset);
            Assert.Contains("run AutoTune.exe", lowRatio);
            Assert.Equal(40u, ratio);
            Assert.Contains("AutoTune.exe", goodRatio);
            Assert.DoesNotContain("EasyTuneHotkeyd.exe'", HotkeyStep(goodRatio));
            Assert.Contains("run etocfile.exe", preferences);
            Assert.Contains("EasyTuneHotkeyd.exe'", HotkeyStep(preferences));
        }
    }
}
