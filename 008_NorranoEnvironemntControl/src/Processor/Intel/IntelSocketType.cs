/*
 * Lists Intel socket types numbered 1 to 4, with Unknown as zero.
 */
namespace Norrano.EnvironemntControl.Processor.Intel
{
    enum IntelSocketType
    {
        Unknown = 0,
        LGA2011 = 1,
        LGA2011_3 = 2,
        LGA1155 = 3,
        LGA1150 = 4
    }
}
