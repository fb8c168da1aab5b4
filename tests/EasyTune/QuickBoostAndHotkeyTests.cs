/*
 * Covers the quick boost levels kept by RegQuickBoost and QuickBoostControl, the hotkey checker's
 * rules for key combinations, and the profile hotkey preferences. State in these tests outlives
 * one object: levels and preferences written by one instance are read back by a new one. One test
 * reaches the RegQuickBoost in the SmiInfo assembly by reflection, so that its start-up run writes
 * what the page side then reads.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using ModifierKeys = System.Windows.Input.ModifierKeys;
using Xunit;

using EasyTune;
using EasyTune.Utilities;
using Norrano.EasyTune.Common.Overclock.QuickBoost;
using Norrano.EasyTune.Common.Preferences;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;
using static Tests.Core.CoreTestItems;

namespace Tests.EasyTune
{
    public class QuickBoostAndHotkeyTests
    {
        [Fact]
        public void RegQuickBoostStoresEachLevelsEstimateAndTheCurrentLevel()
        {
            TestMachine.Start("<Processor BUSCLK_FREQUENCY=\"100\"/>" + Item(3, 0x24, 40, 8, 50));
            RegQuickBoost regQuickBoost = new RegQuickBoost(new OverclockAdvancedControl());
            QuickBoostLevels level;
            string frequency;

            // On a fresh machine the level is DEFAULT1 and quick boost is on, but QB1 stays off
            // until the estimates are made.
            regQuickBoost.GetCurrentLevel(out level);
            Assert.Equal(QuickBoostLevels.DEFAULT1, level);
            Assert.True(regQuickBoost.IsEnableQuickBoost());
            Assert.False(regQuickBoost.IsEnable(QuickBoostLevels.QB1_MODE1));

            // Making the estimates enables QB1 and auto tuning; ENERGYSAVE2's 0.80 GHz equals the
            // 100 MHz bus clock times the item's 8.
            regQuickBoost.EstermateAllFrequency();
            regQuickBoost.GetFrequency(QuickBoostLevels.QB3_MODE3, out frequency);
            Assert.Equal("4.60 GHz", frequency);
            regQuickBoost.GetFrequency(QuickBoostLevels.ENERGYSAVE2, out frequency);
            Assert.Equal("0.80 GHz", frequency);
            Assert.True(regQuickBoost.IsEnable(QuickBoostLevels.QB1_MODE1) && regQuickBoost.IsEnableAutoTuning());

            regQuickBoost.SetCurrentLevel(QuickBoostLevels.QB2_MODE2);
            regQuickBoost.GetCurrentLevel(out level);
            Assert.Equal(QuickBoostLevels.QB2_MODE2, level);
            // Moving to an energy saving level is expected to turn quick boost off.
            regQuickBoost.SetCurrentLevel(QuickBoostLevels.ENERGYSAVE2);
            Assert.False(regQuickBoost.IsEnableQuickBoost());

            // The item's last figure now equals its current 40. On the same object, new estimates
            // turn QB1 and auto tuning off and leave DEFAULT1 on.
            TestMachine.Start("<Processor BUSCLK_FREQUENCY=\"100\"/>" + Item(3, 0x24, 40, 8, 40));
            regQuickBoost.EstermateAllFrequency();
            Assert.False(regQuickBoost.IsEnable(QuickBoostLevels.QB1_MODE1) || regQuickBoost.IsEnableAutoTuning());
            Assert.True(regQuickBoost.IsEnable(QuickBoostLevels.DEFAULT1));
        }

        [Fact]
        public void AfterPowerSavingSmiInfosStartStoresPowerSavingForTheSmartBoostPage()
        {
            TestMachine.Start(Item(3, 0x24, 40, 8, 50) + Item(0x30, 0x01, 40, 8, 50) + Item(0x31, 0x01, 40, 8, 50));
            OverclockAdvancedControl overclockMgr = new OverclockAdvancedControl();
            // SmiInfo's RegQuickBoost is a different type from the one imported here, so it is
            // found by name and built with the same overclock control.
            Type regQuickBoostType = Assembly.Load("SmiInfo").GetType("SmiInfo.RegQuickBoost");
            QuickBoostLevels level;

            // Power Saving on the page, then SmiInfo at the next start.
            overclockMgr.SetSaving(1, 2);
            regQuickBoostType.GetMethod("EstermateAllFrequency").Invoke(Activator.CreateInstance(regQuickBoostType, overclockMgr), null);

            // A new RegQuickBoost made without a control reads the level that the SmiInfo run
            // stored.
            new RegQuickBoost().GetCurrentLevel(out level);
            Assert.Equal(QuickBoostLevels.BOOST_LEVEL_1, level);
            // With saving turned off, a QuickBoostControl on the same control reports DEFAULT1.
            overclockMgr.SetSaving(0, 2);
            Assert.Equal(QuickBoostLevels.DEFAULT1, new QuickBoostControl(overclockMgr).CurrentLevel);
        }

        [Fact]
        public void HotkeyCheckerTakesLettersDigitsAndFunctionKeysWithControlOrAltAndRejectsReservedOnes()
        {
            HotkeyCombinationChecker checker = new HotkeyCombinationChecker();

            // Letters, digits and function keys pass; Tab and a lone modifier key do not.
            Assert.True(checker.IsWhiteListKey(Key.K) && checker.IsWhiteListKey(Key.D7) && checker.IsWhiteListKey(Key.F12));
            Assert.False(checker.IsWhiteListKey(Key.Tab) || checker.IsWhiteListKey(Key.LeftCtrl));

            // The text lists Control, Alt and Shift in that order, not in the order the flags were
            // combined.
            Assert.Equal("Control + Alt + Shift + K", checker.ToKeyCombinationText(ModifierKeys.Shift | ModifierKeys.Alt | ModifierKeys.Control, Key.K));
            Assert.Equal("Alt + F5", checker.ToKeyCombinationText(ModifierKeys.Alt, Key.F5));
            // Shift as the only modifier, and Control together with Windows, both give empty text.
            Assert.Equal("", checker.ToKeyCombinationText(ModifierKeys.Shift, Key.K));
            Assert.Equal("", checker.ToKeyCombinationText(ModifierKeys.Control | ModifierKeys.Windows, Key.K));

            // The checker rejects this copy combination but allows Control + Alt + K.
            Assert.False(checker.IsAllowCombination("control + c"));
            Assert.True(checker.IsAllowCombination("Control + Alt + K"));
        }

        [Fact]
        public void ProfileHotkeyPreferencesKeepTheSlotsAndOneExportedProfile()
        {
            TestMachine.Start("");
            // Each block disposes its preferences, and the second reads through a new instance
            // what the first wrote.
            using (ProfileHotkeyPreferences preferences = new ProfileHotkeyPreferences())
            {
                preferences.Enable(true);
                preferences.Write((int)EnumProfileSlotNumber.ProfileSlot02, "Control + Alt + K");
                preferences.Write(@"Gaming\fast.xml", "Alt + F5");
            }

            using (ProfileHotkeyPreferences preferences = new ProfileHotkeyPreferences())
            {
                string slot1, slot2, profile, keys;

                preferences.Read((int)EnumProfileSlotNumber.ProfileSlot01, out slot1);
                preferences.Read((int)EnumProfileSlotNumber.ProfileSlot02, out slot2);
                // Only one external profile is kept, read back as its path and its keys; slot 1
                // was never written and reads empty.
                preferences.ReadExternalProfile(out profile, out keys);
                Assert.Equal(new[] { "", "Control + Alt + K", @"Gaming\fast.xml", "Alt + F5" }, new[] { slot1, slot2, profile, keys });
                Assert.True(preferences.IsEnable());

                preferences.DeleteExternalProfiles();
                preferences.ReadExternalProfile(out profile, out keys);
                Assert.Equal(new[] { "", "" }, new[] { profile, keys });
            }
        }
    }
}
