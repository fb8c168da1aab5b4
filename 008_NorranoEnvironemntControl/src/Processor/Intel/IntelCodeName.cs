/*
 * Lists Intel processor code names numbered 1 to 7, with Unknown as zero.
 */
namespace Norrano.EnvironemntControl.Processor.Intel
{
    enum IntelCodeName
    {
        Unknown = 0,
        Silvermont = 1,
        SandyBridge = 2,
        IvyBridge = 3,
        SandyBridgeE = 4,
        IvyBridgeE = 5,
        Haswell = 6,
        HaswellE = 7
    }
}
