/*
 * Selects the fan mode: OnOffMode is zero and thus the default, and SmartGuardianMode is one.
 */
namespace Norrano.EnvironemntControl.Sensor
{
    enum IT87XX_MODE_SELECTION
    {
        OnOffMode = 0,
        SmartGuardianMode = 1,
    }
}
