namespace Norrano.EasyTune.AutoTuning
{
    /// <summary>
    /// What applies overclock settings at the moment; None when nothing does.
    /// </summary>
    public enum AutoOverclockState
    {
        None = 0,
        AutoTuning = 1,
        AutoQuickBoost = 2
    }

    /// <summary>
    /// ATU's view of the same state: in overclocking while anything applies settings.
    /// </summary>
    public enum AtuOverclockState
    {
        NotInOverclocking = AutoOverclockState.None,
        InOverclocking = AutoOverclockState.AutoTuning
    }

    public enum AutoTuningStatus
    {
        CPU_T_OC = 1
    }
}
