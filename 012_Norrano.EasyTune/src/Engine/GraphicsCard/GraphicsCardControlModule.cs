using System;
using System.Collections.Generic;
using System.Linq;
using Norrano.Engine.GraphicsCard.Amd;
using Norrano.Engine.GraphicsCard.Nvidia;
using Norrano.GraphicsCard.Common.Protocols;

namespace Norrano.Engine.GraphicsCard
{
    /// <summary>
    /// The discrete graphics cards that the NVIDIA and AMD drivers report.
    /// </summary>
    public class GraphicsCardControlModule : IDisposable
    {
        #region Properties

        /// <summary>
        /// A driver reports at least one card.
        /// </summary>
        public bool Supported
        {
            get { return NvidiaGpuCount + AmdGpuCount > 0; }
        }

        public int NvidiaGpuCount
        {
            get { return GraphicsDriver.GetAdapters(NvidiaGeforceGraphicsModule.STR_VENDOR).Count; }
        }

        public int AmdGpuCount
        {
            get { return GraphicsDriver.GetAdapters(AmdRadeonGraphicsModule.STR_VENDOR).Count; }
        }

        #endregion

        #region Public Methods

        public void GetObjects(ref List<NvidiaGeforceGraphicsModule> pGpus)
        {
            pGpus = Enumerable.Range(0, NvidiaGpuCount).Select(index => new NvidiaGeforceGraphicsModule(index)).ToList();
        }

        public void GetObjects(ref List<AmdRadeonGraphicsModule> pGpus)
        {
            pGpus = Enumerable.Range(0, AmdGpuCount).Select(index => new AmdRadeonGraphicsModule(index)).ToList();
        }

        /// <summary>
        /// The module holds no driver handle: each call asks the driver anew.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
