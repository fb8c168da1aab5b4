/*
 * Maps an Intel CPUID signature to a die code name, and a code name to a socket. RetrieveCodeName
 * compares the signature, without its stepping nibble, against a fixed list of values.
 * RetrieveSocketType then works only from the resulting name, so a signature's socket follows from
 * its code name alone. Signatures that match nothing, and names that have no socket case, give
 * Unknown.
 */
namespace Norrano.Processor.Intel
{
    public enum IntelCodeNames
    {
        Unknown,
        NULL_VALUE = Unknown,
        
        Silvermont,

        SandyBridge,
        IvyBridge,
        SandyBridgeE,
        IvyBridgeE,
        
        Haswell,
        Broadwell,
        HaswellE,
        /// <summary>
        /// Haswell_E and Broadwell_E are aliases with the same values as HaswellE and BroadwellE,
        /// so they hit the same switch cases.
        /// </summary>
        Haswell_E = HaswellE,
        BroadwellE,
        Broadwell_E = BroadwellE,
        
        Skylake,
        Skylake_X,
        Kabylake,
        Kabylake_X,
        Coffeelake,
        Cometlake,
        Icelake
    }

    public enum IntelSocketTypes
    { 
        Unknown,

        LGA2011,
        LGA2011_3,

        LGA1155,

        LGA1150,

        LGA1151
    }

    public static class IntelCPUParser
    {
        /// <summary>
        /// Fills only the code name; use the three-argument overload or ToSocketType to get the
        /// socket.
        /// </summary>
        public static void ToCodeName(uint processorSignature, out IntelCodeNames pDieCodeName)
        {
            RetrieveCodeName(processorSignature, out pDieCodeName);
        }

        /// <summary>
        /// The two outputs always agree, since the socket comes from the name just found; an
        /// Unknown name gives an Unknown socket.
        /// </summary>
        public static void ToCodeName(uint processorSignature, out IntelCodeNames pDieCodeName, out IntelSocketTypes pSocketType)
        {
            RetrieveCodeName(processorSignature, out pDieCodeName);
            RetrieveSocketType(pDieCodeName, out pSocketType);
        }

        /// <summary>
        /// Accepts any code name, so a caller can find the socket without having a signature.
        /// </summary>
        public static void ToSocketType(IntelCodeNames dieCodeName, out IntelSocketTypes pSocketType)
        {
            RetrieveSocketType(dieCodeName, out pSocketType);
        }

        private static void RetrieveCodeName(uint processorSignature, out IntelCodeNames pDieCodeName)
        {
            uint dieCodeNameFlag = 0;

            pDieCodeName = IntelCodeNames.Unknown;

            // Clearing bits 0-3 drops the stepping, so every stepping of a model matches one
            // constant. All other bits, including the processor type bits 12-13, must match
            // exactly, so a signature with those bits set ends up Unknown. For 0x000306C3 the flag
            // is 0x000306C0, which gives Haswell.
            dieCodeNameFlag = processorSignature & 0xfffffff0;
            if (0x000206A0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.SandyBridge;
            }
            else if (0x00030670 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.Silvermont;
            }
            else if (0x000306A0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.IvyBridge;
            }
            else if (0x000206D0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.SandyBridgeE;
            }
            else if (0x000306E0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.IvyBridgeE;
            }
            else if (0x000306C0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.Haswell;
            }
            else if (0x000306F0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.HaswellE;
            }
            else if (0x000406F0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.BroadwellE;
            }
            else if (0x000506E0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.Skylake;
            }
            else if (0x00050650 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.Skylake_X;
            }
            else if (0x000906E0 == dieCodeNameFlag)
            {
                // Kaby Lake and Coffee Lake share the model; Coffee Lake starts at stepping 0xA.
                pDieCodeName = ((processorSignature & 0x0F) < 0x0A) ? IntelCodeNames.Kabylake : IntelCodeNames.Coffeelake;
            }
            else if (0x000A0650 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.Cometlake;
            }
            else if (0x000706E0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.Icelake;
            }
            else
            {
                // Reached for any masked value that is not listed, including 0, so no signature
                // throws.
                pDieCodeName = IntelCodeNames.Unknown;
            }
        }

        /// <summary>
        /// Only SandyBridge, IvyBridge, their E variants, Haswell, HaswellE and Skylake get a
        /// socket here. Every other name, among them Silvermont, BroadwellE, Skylake_X, Kabylake,
        /// Coffeelake, Cometlake and Icelake, gives Unknown.
        /// </summary>
        private static void RetrieveSocketType(IntelCodeNames dieCodeName, out IntelSocketTypes pSocketType)
        {
            pSocketType = IntelSocketTypes.Unknown;

            switch (dieCodeName)
            {
                case IntelCodeNames.SandyBridgeE:
                case IntelCodeNames.IvyBridgeE:

                    pSocketType = IntelSocketTypes.LGA2011;
                    break;

                case IntelCodeNames.Haswell:

                    pSocketType = IntelSocketTypes.LGA1150;
                    break;

                case IntelCodeNames.HaswellE:

                    pSocketType = IntelSocketTypes.LGA2011_3;
                    break;

                case IntelCodeNames.SandyBridge:
                case IntelCodeNames.IvyBridge:

                    pSocketType = IntelSocketTypes.LGA1155;
                    break;

                case IntelCodeNames.Skylake:

                    pSocketType = IntelSocketTypes.LGA1151;
                    break;

                default:

                    pSocketType = IntelSocketTypes.Unknown;
                    break;
            }
        }
    }
}
