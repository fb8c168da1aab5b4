/*
 * Fixed numeric codes for application features, with zero as Unknown.
 */
namespace EasyTune
{
    public enum AppFeatures
    {
        Unknown = 0,

        SmartBoost = 1,
        AdvancedProcessorOC = 2,
        AdvancedMemoryOC = 3,
        AdvancedPower = 4,
        Hotkey = 5
    }
}
