/*
 * Lists AMD socket types, with Unknown as the zero default.
 */
namespace Norrano.EnvironemntControl.Processor.Amd
{
    enum AmdSocketType
    {
        Unknown = 0,
        AM3Plus = 1,
        FM2 = 2,
        FM2Plus = 3
    }
}
