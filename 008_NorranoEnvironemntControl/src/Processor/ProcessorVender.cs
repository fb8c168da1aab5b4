/*
 * Distinguishes processor vendors, with Intel as zero and thus the default.
 */
namespace Norrano.EnvironemntControl.Processor
{
    enum ProcessorVender
    {
        Intel = 0,
        AMD = 1
    }
}
