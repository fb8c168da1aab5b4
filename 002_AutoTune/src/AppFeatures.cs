/*
 * Lists the feature identifiers the app tells apart; Unknown is the zero default value.
 */
namespace AutoTune
{
    public enum AppFeatures
    {
        Unknown,
        Description,
        ResetCountdown,
        Countdown,
        StressTesting,
        ResultSummary,
    }
}
