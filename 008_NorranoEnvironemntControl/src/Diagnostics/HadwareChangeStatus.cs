/*
 * Enumerates detected hardware change kinds, with HwChange_None at 0 and five change categories
 * numbered 1 to 5.
 */
namespace Norrano.EnvironemntControl.Diagnostics
{
    public enum HadwareChangeStatus
    {
        HwChange_None = 0,
        HwChange_Processor = 1,
        HwChange_BiosVersion = 2,
        HwChange_MotherboardModel = 3,
        HwChange_OnBoardVGA = 4,
        HwChange_ExternalVGA = 5
    }
}
