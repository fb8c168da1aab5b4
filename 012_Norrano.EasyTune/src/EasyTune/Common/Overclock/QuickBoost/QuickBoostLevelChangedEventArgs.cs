using System;

namespace Norrano.EasyTune.Common.Overclock.QuickBoost
{
    /// <summary>
    /// The data of a Quick Boost level change.
    /// </summary>
    public class QuickBoostLevelChangedEventArgs : EventArgs
    {
    }
}
