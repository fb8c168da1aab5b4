/*
 * Creates a quick-boost controller and, when it reports support, sets it to level 4; also defines
 * a record of a title, string parameters and two selection indices.
 */
using System;
using System.Collections.ObjectModel;
using Norrano.EasyTune.Overclock;
using Norrano.EasyTune.Overclock.QuickBoost;

namespace ET_LIB
{
    class TuningVariable
    {
        public int ApplicationID { get; set; }
        public string Title { get; set; }
        public ObservableCollection<string> Parameters { get; set; }
        public int CurrentSelectIndex { get; set; }
        public int DefaultSelectIndex { get; set; }
    }
    public class OC_Cls
    {
        private OverclockControlEx m_ocMgr = null;
        private QuickBoostControl m_quickBoostMgr = null;
        private ObservableCollection<TuningVariable> m_voltageSrc = null;
        public int QB_LV;
        public void ini_OC()
        {
            try
            {
                // If this constructor throws, the empty catch below discards the exception and
                // m_quickBoostMgr keeps its previous value.
                m_quickBoostMgr = new QuickBoostControl();
                // When IsSupport is false, the controller stays created but no level is set.
                if (m_quickBoostMgr.IsSupport)
                {
                    m_quickBoostMgr.SetLevel(QUICK_BOOST_LEVEL.QB_LEVEL_4);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
