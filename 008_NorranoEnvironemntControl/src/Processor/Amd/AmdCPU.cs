/*
 * Builds the AMD processor description on top of the base-class CPU data. It makes sure a CPUID
 * signature is present, then derives a die code name and socket from the extended family and model
 * strings that the base constructor filled in. It then writes the socket name to the registry.
 * Construction fails with PlatformNotSupportedException for any extended family other than 0x15,
 * so an instance only exists for that family.
 */
namespace Norrano.EnvironemntControl.Processor.Amd
{
    using System;

    using Microsoft.Win32;
    using Norrano.WinRegistry; 

    internal class AmdCPU : GenericCPU
    {
        public AmdCPU()
        {
            UInt32   pProcessorSignature = 0;
            AmdCodeName    pCodeName = AmdCodeName.Unknown;
            AmdSocketType  pAmdSocket = AmdSocketType.Unknown;



            // The base constructor has already tried to read the signature. A zero here means that
            // read failed or returned 0, so it is retried once inside its own Opcode open/close
            // pair.
            if (this.ProcessorSignature == 0)
            {
                Opcode.Open();
                     RetrieveProcessorSignature(out pProcessorSignature);
                Opcode.Close();

                this.ProcessorSignature = pProcessorSignature;
            }
            else
            {
               pProcessorSignature = this.ProcessorSignature;
            }


            this.RetrieveCodeName(out pCodeName, out pAmdSocket);

            this.DieCodeName = pCodeName;

            this.SocketType = pAmdSocket;

            // Only the socket is persisted on this path, and the value stored is the enum name,
            // e.g. "FM2Plus".
            this.UpdateSocketType4Register(this.SocketType);
        }

        #region Property Declarations
        public AmdCodeName    DieCodeName  { get; set; }

        public AmdSocketType  SocketType   { get; set; }

        #endregion

        /// <summary>
        /// ExtFamily and ExtModel are parsed as hexadecimal text. For example, ExtModel "13" gives
        /// 0x13, which falls in 0x10–0x1F and yields Trinity on FM2, while "38" yields Trinity on
        /// FM2Plus. Any other model in family 0x15, such as "02", yields Zambezi on AM3Plus.
        /// </summary>
        protected void RetrieveCodeName(out AmdCodeName pDieCodeName, out AmdSocketType pAmdSocket)
        {
            int pExtendedFamily = 0;
            int pExtendedModel = 0;

            pDieCodeName = AmdCodeName.Unknown;
            pAmdSocket = AmdSocketType.Unknown;

            pExtendedFamily = Convert.ToInt32(ExtFamily, 16);
            pExtendedModel = Convert.ToInt32(ExtModel, 16);


            //Check if the processor is based on producter line of Zambezi platform
            if (pExtendedFamily == 0x15)
            {
                //Check the extended model range
                if (pExtendedModel >= 0x10 &&
                    pExtendedModel <= 0x1F)
                {
                    pDieCodeName = AmdCodeName.Trinity;
                    pAmdSocket = AmdSocketType.FM2;
                }
                else if (pExtendedModel >= 0x30 && pExtendedModel <= 0x3F)
                {
                    pDieCodeName = AmdCodeName.Trinity;
                    pAmdSocket = AmdSocketType.FM2Plus;
                }
                else
                {
                    pDieCodeName = AmdCodeName.Zambezi;
                    pAmdSocket = AmdSocketType.AM3Plus;
                }
            }
            else
            {
                throw new PlatformNotSupportedException();
            }
        }

        /// <summary>
        /// Writes the enum name as a string value under REG_EASYTUNE_KEY in HKEY_LOCAL_MACHINE, the
        /// same key the socket is written to.
        /// </summary>
        protected void UpdateCodeName4Register(AmdCodeName codeName)
        {
            RegistryKeyHandle regKey = new RegistryKeyHandle();

            regKey.WriteStringValue(RegistryHive.LocalMachine, REG_EASYTUNE_KEY, REG_CPU_NAME,
                                    codeName.ToString());
        }

        protected void UpdateSocketType4Register(AmdSocketType socketType)
        {
            RegistryKeyHandle regKey = new RegistryKeyHandle();

            regKey.WriteStringValue(RegistryHive.LocalMachine, REG_EASYTUNE_KEY, REG_CPU_SOCKET,
                                    socketType.ToString());
        }
    }
}
