/*
 * Checks how the feature buttons pick their style key, and how the processor page's tuning groups
 * go from read, to control lists, to a write. The processor test reads four groups in a fixed
 * order and changes one entry. It then writes all four save lists in one SetData call, where only
 * one list has content.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

using EasyTune;
using EasyTune.Themes.Buttons.AppFuncButtons;
using Norrano.EasyTune.Common;
using Norrano.EasyTune.Overclock;
using Norrano.SkinColor;
using static Tests.Core.CoreTestItems;

namespace Tests.EasyTune
{
    public class PageTests
    {
        [Fact]
        public void MenuButtonsTakeTheStyleOfTheirFeatureAndTheProductsSkin()
        {
            // The key joins the feature name, Gaming or Standard for the product type, and
            // AppFuncButtonStyle; an unknown feature gives an empty key.
            Assert.Equal("SmartBoostGamingAppFuncButtonStyle", AppFuncButtonConverter.GetResourceKeyword(AppFeatures.SmartBoost, MotherboardProductTypes.IsGamingUnit));
            Assert.Equal("HotkeyStandardAppFuncButtonStyle", AppFuncButtonConverter.GetResourceKeyword(AppFeatures.Hotkey, MotherboardProductTypes.Default));
            Assert.Equal("", AppFuncButtonConverter.GetResourceKeyword(AppFeatures.Unknown, MotherboardProductTypes.Default));
        }

        /// <summary>
        /// The processor page's apply: the groups it lays out, and only the changed ones written.
        /// </summary>
        [Fact]
        public void ProcessorPageWritesTheChangedGroupAndReportsTheReboot()
        {
            TestMachine.Start(Item(1, 0x21, 100, 80, 120) + Item(3, 0x24, 40, 8, 50) + Item(4, 0x24, 40, 8, 50) + Item(0x1100, 0x23, 1200, 800, 1500, 5));
            OverclockAdvancedControl overclock = new OverclockAdvancedControl();
            TuningConfigDataConverter converter = new TuningConfigDataConverter();
            // This array's order fixes what each index means in the parallel datas, controls and
            // saves arrays below, and matches the argument order of SetData.
            OVERCLOCK_CONTROL_TYPE[] groups = { OVERCLOCK_CONTROL_TYPE.FREQUENCY, OVERCLOCK_CONTROL_TYPE.MULTIPLIER_CONTROL,
                                                OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE, OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_GRAPHICS };
            List<TuningConfigData>[] datas = groups.Select(g => new List<TuningConfigData>()).ToArray();
            ControlConfigDataCollection[] controls = groups.Select(g => new ControlConfigDataCollection()).ToArray();
            List<SaveTunningConfigData>[] saves = groups.Select(g => new List<SaveTunningConfigData>()).ToArray();
            bool bReboot = false;

            for (int i = 0; i < groups.Length; i++)
            {
                overclock.GetData(groups[i], ref datas[i]);
                converter.ToControlConfigData(ref datas[i], ref controls[i]);
            }
            // The 0x21 item lands in the frequency group, both 0x24 items in the multiplier group,
            // the 0x23 item in voltage, and nothing in graphics.
            Assert.Equal(new[] { 1, 2, 1, 0 }, controls.Select(c => c.Count));

            // The second multiplier entry is the Item with id 4; index 37 is expected to write 45,
            // the third value checked below.
            controls[1][1].CurrentIndex = 37;
            converter.ToSaveTunningConfigData(ref datas[1], ref controls[1], ref saves[1]);
            // saves 0, 2 and 3 are still empty here, since only group 1 was converted.
            overclock.SetData(ref saves[0], ref saves[1], ref saves[2], ref saves[3], ref bReboot);
            // RenewControlConfigData brings the controls up to date with what was saved, which is
            // why IsChanged is false afterwards.
            converter.RenewControlConfigData(ref saves[1], ref datas[1], ref controls[1]);

            Assert.True(bReboot);
            Assert.False(controls[1][1].IsChanged);
            Assert.Equal(new[] { "100", "40", "45" }, TestMachine.State.Elements("Item").Take(3).Select(e => (string)e.Attribute("CurrentValue")));
        }
    }
}
