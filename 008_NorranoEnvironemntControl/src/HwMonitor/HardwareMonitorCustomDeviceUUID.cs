using System;

namespace Norrano.EnvironemntControl.HwMonitor
{
    /// <summary>
    /// Hardwar monitor custom devices for frequency of CPU, frequency of BCLK, frequency of Multipilier, frequency ofMemory
    /// </summary>
    enum HardwareMonitorCustomDeviceUUID
    {
        None = 0,
        /// <summary>
        /// CPU frequency
        /// </summary>
        CpuFrequecny = 1001,
        /// <summary>
        /// CPU BCLK
        /// </summary>
        CpuBclk = 1002,
        /// <summary>
        /// CPU Multipilier
        /// </summary>
        CpuMultipilier = 1003,
        /// <summary>
        /// Memory freqency
        /// </summary>
        MemFrequecny = 1004,
        /// <summary>
        /// Intel read Energy Unit sensors
        /// </summary>
        CpuEnergyPackage = 1005,
        CpuEnergyDram = 1006,
        CpuEnergyCores = 1007,
        CpuEnergyGraphics = 1008
    }
}
