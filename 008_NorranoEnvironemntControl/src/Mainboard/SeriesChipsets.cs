/*
 * Identifies chipset series: Unknow is 0, Intel series take 1 to 11 and AMD chipsets take 12 to
 * 15, so a value's range shows its vendor. Every value is explicit, so reordering members does not
 * change stored numbers.
 */
namespace Norrano.EnvironemntControl.Mainboard
{
    enum SeriesChipsets
    {
        Unknow = 0,
        Intel_Z97Series = 1,
        Intel_H97Series = 2,
        Intel_Z87Series = 3,
        Intel_Z85Series = 4,
        Intel_H81Series = 5,
        Intel_H86Series = 6,
        Intel_H87Series = 7,
        Intel_Q85Series = 8,
        Intel_Q87Series = 9,
        Intel_B85Series = 10,
        Intel_X99Series = 11,
        /// <summary>
        /// A85X
        /// </summary>
        AMD_A85X = 12,
        /// <summary>
        /// A75 chipset
        /// </summary>
        AMD_A75 = 13,
        /// <summary>
        ///  A55 Chipset
        /// </summary>
        AMD_A55 = 14,
        /// <summary>
        /// A88X
        /// </summary>
        AMD_A88X = 15
    }
}
