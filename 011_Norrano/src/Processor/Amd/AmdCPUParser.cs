/*
 * Maps an AMD CPUID signature to a die code name and socket. ToCodeName turns away 0,
 * CalcExtendedFamilyAndModel splits the signature into family and model, and RetrieveCodeName
 * picks the pair from them. Both outputs are Unknown for a zero signature or for any family other
 * than 0x10 and 0x15.
 */
namespace Norrano.Processor.Amd
{
    public enum AmdCodeNames
    { 
        Unknown,
        /// <summary>
        /// NULL_VALUE has the same value as Unknown, so either name compares equal to an unset
        /// result.
        /// </summary>
        NULL_VALUE = Unknown,

        Deneb,

        Zambezi,
        Trinity,

        Richland,
        Kaveri
    }

    public enum AmdSocketTypes
    { 
        Unknown,
        NULL_VALUE = Unknown,

        AM3,
        AM3Plus,
        FM2,
        FM2Plus
    }

    public static class AmdCPUParser
    {
        /// <summary>
        /// Gives only the code name; the socket is still worked out by the other overload and then
        /// dropped.
        /// </summary>
        public static void ToCodeName(uint processorSignature, out AmdCodeNames pDieCodeName)
        {
            AmdSocketTypes socketType;

            ToCodeName(processorSignature, out pDieCodeName, out socketType);
        }

        public static void ToCodeName(uint processorSignature, out AmdCodeNames pDieCodeName, out AmdSocketTypes pSocketType)
        {
            uint extendedFamily = 0;
            uint extendedModel = 0;
            uint stepping = 0;

            pDieCodeName = AmdCodeNames.Unknown;
            pSocketType = AmdSocketTypes.Unknown;

            // A zero signature leaves both outputs at Unknown without being decoded.
            if (0 == processorSignature)
            {
                return;
            }

            CalcExtendedFamilyAndModel(processorSignature, out extendedFamily, out extendedModel, out stepping);
            RetrieveCodeName(extendedFamily, extendedModel, out pDieCodeName, out pSocketType);
        }

        /// <summary>
        /// Family 0x10 always gives Deneb on AM3. Family 0x15 is split by model range, and models
        /// 0x20 to 0x2F and those above 0x3F fall through to Zambezi on AM3Plus.
        /// </summary>
        private static void RetrieveCodeName(uint extendedFamily, uint extendedModel, out AmdCodeNames pDieCodeName, out AmdSocketTypes pAmdSocket)
        {
            switch (extendedFamily)
            {
                case 0x10:

                    pDieCodeName = AmdCodeNames.Deneb;
                    pAmdSocket = AmdSocketTypes.AM3;
                    break;

                case 0x15:
                    if (extendedModel < 0x10)
                    {
                        pDieCodeName = AmdCodeNames.Kaveri;
                        pAmdSocket = AmdSocketTypes.FM2;
                    }
                    else if (0x10 <= extendedModel && 0x1F >= extendedModel)
                    {
                        pDieCodeName = AmdCodeNames.Trinity;
                        pAmdSocket = AmdSocketTypes.FM2;
                    }
                    else if (0x30 <= extendedModel && 0x3F >= extendedModel)
                    {
                        pDieCodeName = AmdCodeNames.Kaveri;
                        pAmdSocket = AmdSocketTypes.FM2Plus;
                    }
                    else
                    {
                        pDieCodeName = AmdCodeNames.Zambezi;
                        pAmdSocket = AmdSocketTypes.AM3Plus;
                    }
                    break;

                default:

                    pDieCodeName = AmdCodeNames.Unknown;
                    pAmdSocket = AmdSocketTypes.Unknown;
                    break;
            }
        }
        
        private static void CalcExtendedFamilyAndModel(uint processorSignature, out uint pExtendedFamily, out uint pExtendedModel, out uint pStepping)
        {
            pExtendedFamily = 0;
            pExtendedModel = 0;
            pStepping = 0;

            if (0 == processorSignature)
            {
                return;
            }

            // The family adds the extended family byte (bits 20-27) to the base family nibble
            // (bits 8-11). The model puts the extended model nibble (bits 16-19) above the base
            // model nibble (bits 4-7). For 0x00610F01 the family is 0x6 + 0xF = 0x15 and the model
            // is (0x1 << 4) + 0x0 = 0x10, which RetrieveCodeName turns into Trinity on FM2.
            pExtendedFamily = ((processorSignature >> 20) & 0xFF) + ((processorSignature >> 8) & 0x0F);
            pExtendedModel = (((processorSignature >> 16) & 0x0F) << 4) + ((processorSignature >> 4) & 0x0F);
            pStepping = processorSignature & 0x0F;
        }
    }
}
