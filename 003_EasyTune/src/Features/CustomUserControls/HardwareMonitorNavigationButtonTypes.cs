/*
 * Two directions; Previous is 0 and therefore the default value.
 */
namespace EasyTune.Features.CustomUserControls
{
    //! Navigation type
    public enum HardwareMonitorNavigationButtonTypes
    {
        Previous, Next
    }
}
