using Microsoft.Win32;
using Xunit;

using EasyTune.Utilities;

namespace Tests.EasyTune
{
    public class WarningTests
    {
        [Fact]
        public void WarningPreferencesKeepDoNotShowAgainAndTheDecisionUnderTheWarningKey()
        {
            TestMachine.Start("");
            OverclockWarningPreferences preferences = new OverclockWarningPreferences();

            Assert.False(preferences.IsEnableDoNotShowAgain() || preferences.IsEnableDecision());
            preferences.EnableDoNotShowAgain(true);
            preferences.EnableDecision(false);

            OverclockWarningPreferences next = new OverclockWarningPreferences();
            Assert.True(next.IsEnableDoNotShowAgain());
            Assert.False(next.IsEnableDecision());
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\NORRANO\EasyTune\warning"))
            {
                Assert.Equal(new object[] { 1, 0 }, new[] { key.GetValue("DoNotShowAgain"), key.GetValue("Decision") });
            }
        }
    }
}
