/*
 * Kinds of hardware reading, numbered 0 to 3 in declaration order.
 */
namespace EasyTune.Features.CustomUserControls
{
    public enum HardwareComponentEmphasisCategories
    {
        Clock, Voltage, Temperature, FanSpeed
    }
}
