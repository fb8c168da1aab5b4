namespace Norrano.EasyTune.Common.Overclock.QuickBoost
{
    /// <summary>
    /// Quick Boost levels, with the codes that QBCurrentLevel stores: none, energy saving, the
    /// default, and three boost levels that raise the CPU ratio by 2, 4 and 6.
    /// </summary>
    public enum QuickBoostLevels
    {
        NONE = 0,
        BOOST_LEVEL_DISABLE = NONE,
        Unknown = NONE,
        ENERGYSAVE2 = 1,
        BOOST_LEVEL_1 = ENERGYSAVE2,
        Eco = ENERGYSAVE2,
        SmartBoostEcoMode = ENERGYSAVE2,
        DEFAULT1 = 2,
        BOOST_LEVEL_ALL = DEFAULT1,
        Default = DEFAULT1,
        Boost = DEFAULT1,
        SmartBoostDefault = DEFAULT1,
        QB1_MODE1 = 3,
        BOOST_LEVEL_3 = QB1_MODE1,
        Speed = QB1_MODE1,
        Turbo = QB1_MODE1,
        Super = QB1_MODE1,
        SmartBoostTurboMode = QB1_MODE1,
        QB2_MODE2 = 4,
        BOOST_LEVEL_4 = QB2_MODE2,
        QB3_MODE3 = 5,
        BOOST_LEVEL_5 = QB3_MODE3
    }
}
