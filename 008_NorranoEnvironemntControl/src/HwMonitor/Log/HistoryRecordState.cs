/*
 * Lists the recording states Stop, Recording, Pause and Resume as 0 to 3.
 */
using Norrano.EasyFunctions;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    public enum HistoryRecordState
    {
        Stop = 0,
        Recording = 1,
        Pause = 2,
        Resume = 3
    }
}
