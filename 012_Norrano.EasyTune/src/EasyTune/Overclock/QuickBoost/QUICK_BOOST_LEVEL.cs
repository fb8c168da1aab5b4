namespace Norrano.EasyTune.Overclock.QuickBoost
{
    /// <summary>
    /// Quick Boost levels, with the codes that QBCurrentLevel stores (the same as QuickBoostLevels).
    /// </summary>
    public enum QUICK_BOOST_LEVEL
    {
        QUICK_BOOST_LEVEL_DISABLE = 0,
        NORMAL = QUICK_BOOST_LEVEL_DISABLE,
        QUICK_BOOST_LEVEL_ESAVING = 1,
        MINI = QUICK_BOOST_LEVEL_ESAVING,
        QUICK_BOOST_LEVEL_DEFAULT = 2,
        HIGH = QUICK_BOOST_LEVEL_DEFAULT,
        QUICK_BOOST_LEVEL1 = 3,
        TURBO = QUICK_BOOST_LEVEL1,
        QUICK_BOOST_LEVEL2 = 4,
        QB_LEVEL_4 = QUICK_BOOST_LEVEL2,
        QUICK_BOOST_LEVEL3 = 5
    }
}
