namespace AutoTune.Utilities.Processor
{
    internal enum IntelCodeNames
    {
        Unknown,
        
        Silvermont,

        SandyBridge,
        IvyBridge,
        SandyBridgeE,
        IvyBridgeE,
        
        Haswell,
        Broadwell,
        HaswellE,
        BroadwellE,
        
        Skylake
    }

    internal enum IntelSocketTypes
    { 
        Unknown,

        LGA2011,
        LGA2011_3,

        LGA1155,

        LGA1150,

        LGA1151
    }

    internal enum AmdCodeNames
    { 
        Unknown,

        Deneb,

        Zambezi,
        Trinity,

        Richland,
        Kaveri
    }

    internal enum AmdSocketTypes
    { 
        Unknown,

        AM3,
        AM3Plus,
        FM2,
        FM2Plus
    }

    internal static class ProcessorConverter
    {
        public static void ToCodeName(uint processorSignature, out IntelCodeNames pDieCodeName)
        {
            RetrieveCodeName(processorSignature, out pDieCodeName);
        }

        public static void ToCodeName(uint processorSignature, out IntelCodeNames pDieCodeName, out IntelSocketTypes pSocketType)
        {
            RetrieveCodeName(processorSignature, out pDieCodeName);
            RetrieveSocketType(pDieCodeName, out pSocketType);
        }

        public static void ToSocketType(IntelCodeNames dieCodeName, out IntelSocketTypes pSocketType)
        {
            RetrieveSocketType(dieCodeName, out pSocketType);
        }

        private static void RetrieveCodeName(uint processorSignature, out IntelCodeNames pDieCodeName)
        {
            uint dieCodeNameFlag = 0;

            pDieCodeName = IntelCodeNames.Unknown;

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
            else if (0x000506E0 == dieCodeNameFlag)
            {
                pDieCodeName = IntelCodeNames.Skylake;
            }
            else
            {
                pDieCodeName = IntelCodeNames.Unknown;
            }
        }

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

            if (0 == processorSignature)
            {
                return;
            }

            CalcExtendedFamilyAndModel(processorSignature, out extendedFamily, out extendedModel, out stepping);
            RetrieveCodeName(extendedFamily, extendedModel, out pDieCodeName, out pSocketType);
        }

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

            pExtendedFamily = ((processorSignature >> 20) & 0xFF) + ((processorSignature >> 8) & 0x0F);
            pExtendedModel = (((processorSignature >> 16) & 0x0F) << 4) + ((processorSignature >> 4) & 0x0F);
            pStepping = processorSignature & 0x0F;
        }
    }
}
