/*
 * Lists AMD processor code names, with Unknown as the zero default.
 */
namespace Norrano.EnvironemntControl.Processor.Amd
{
    enum AmdCodeName
    {
        Unknown = 0,
        Zambezi = 1,
        Trinity = 2,
        Richland = 3,
    }
}
