using System;
using Norrano.GraphicsCard.Common;
using Norrano.GraphicsCard.Common.Protocols;

namespace Norrano.Engine.GraphicsCard
{
    /// <summary>
    /// One graphics card of a vendor, the index-th that its driver reports; every call asks the
    /// driver anew.
    /// </summary>
    public abstract class GraphicsCardModule
    {
        #region Variables

        private String m_vendor;
        private int m_index;

        #endregion

        protected GraphicsCardModule(String vendor, int index)
        {
            m_vendor = vendor;
            m_index = index;
        }

        #region Properties

        public String ProductName
        {
            get { return Adapter.ProductName; }
        }

        private GraphicsAdapter Adapter
        {
            get { return GraphicsDriver.GetAdapters(m_vendor)[m_index]; }
        }

        #endregion

        #region Protected Methods

        protected void ReadCurrentActivity(GraphicsPowerManagementActivity pActivity)
        {
            pActivity.EngineClock = Adapter.EngineClock;
        }

        #endregion
    }
}
