/*
 * Defines Intel package power SKU unit kinds and energy sensor types; the Unknown unit is 0xFF,
 * outside the 0 to 2 range.
 */
using Norrano.Utilities;

namespace Norrano.EnvironemntControl.Processor.Intel
{
    enum IntelPackagePowerSkuUnits
    {
        Time = 0,
        Energy = 1,
        Power = 2,
        Unknown = 0xFF
    }

    enum IntelEnergySensorTypes
    {
        CpuPackage = 0x00,
        CpuDRAM = 0x01,
        CpuCores = 0x02,
        CpuGraphics = 0x03
    }
}
