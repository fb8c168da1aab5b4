using System;
using System.Globalization;
using System.Linq;
using Norrano.EnvironemntControl.Mainboard;
using Norrano.GraphicsCard.Common.Protocols;

namespace Norrano.Engine.EnvironmentControl.Mainboard
{
    /// <summary>
    /// The engine's SystemInfoControl, which also tells the clocks that the monitor shows: the
    /// processor's, the memory's (GetDDRCurrentFrequency) and the integrated graphics' ("#.## MHz").
    /// </summary>
    public class SystemInfoControlModule : SystemInfoControl, IDisposable
    {
        #region Constants

        private const string STR_INTEGRATED_GRAPHICS_VENDOR = "Intel";
        private const string STR_FREQUENCY_FORMAT = "{0:0.00} MHz";

        #endregion

        #region Public Methods

        /// <summary>
        /// The processor and memory clocks, and the integrated graphics' engine clock and the clock
        /// of its memory aperture.
        /// </summary>
        public void GetCurrentProcessorFrequency(out String pProcessorFrequency, out String pIntegratedGraphicsFrequency,
                                                 out String pApertureFrequency, out String pMemoryFrequency)
        {
            String bclkFrequency = String.Empty;
            String multiplier = String.Empty;
            GraphicsAdapter integratedGraphics = RetrieveIntegratedGraphics();

            GetCurrentProcessorFrequency(out pProcessorFrequency, out bclkFrequency, out multiplier);
            GetDDRCurrentFrequency(out pMemoryFrequency);

            pIntegratedGraphicsFrequency = ToFrequencyText((integratedGraphics == null) ? 0 : integratedGraphics.EngineClock);
            pApertureFrequency = ToFrequencyText((integratedGraphics == null) ? 0 : integratedGraphics.MemoryClock);
        }

        public void GetCurrentIntegratedGraphicsFrequency(out String pFrequency)
        {
            GraphicsAdapter integratedGraphics = RetrieveIntegratedGraphics();

            pFrequency = ToFrequencyText((integratedGraphics == null) ? 0 : integratedGraphics.EngineClock);
        }

        /// <summary>
        /// The module holds no handle of its own: each call reads the device anew.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region Private Methods

        private static GraphicsAdapter RetrieveIntegratedGraphics()
        {
            return GraphicsDriver.GetAdapters(STR_INTEGRATED_GRAPHICS_VENDOR).FirstOrDefault();
        }

        private static String ToFrequencyText(Double frequency)
        {
            return String.Format(CultureInfo.InvariantCulture, STR_FREQUENCY_FORMAT, frequency);
        }

        #endregion
    }
}
