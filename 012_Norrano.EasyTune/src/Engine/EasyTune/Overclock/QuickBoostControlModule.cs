using Norrano.EasyTune.Overclock.QuickBoost;

namespace Norrano.Engine.EasyTune.Overclock
{
    /// <summary>
    /// The engine's QuickBoostControl.
    /// </summary>
    public class QuickBoostControlModule : QuickBoostControl
    {
    }
}
