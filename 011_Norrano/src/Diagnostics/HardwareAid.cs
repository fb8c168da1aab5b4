using System;

using Microsoft.Win32;

using Norrano.EnvironemntControl.Processor;
using Norrano.WinRegistry;

namespace Norrano.Diagnostics
{
    /// <summary>
    /// The hardware record of a product in SOFTWARE\NORRANO\&lt;product&gt;\Verification, the key
    /// that MotherboardVerification keeps: the processor's vendor and CPUID signature as the
    /// programs last recorded them, and whether the hardware is to be treated as changed.
    /// </summary>
    public class HardwareAid
    {
        #region CONSTANTS
        private const String STR_DEFAULT_PRODUCT_NAME = "EasyTune";
        private const String STR_FOLDER_NAME = "Verification";
        private const String REG_PROCESSOR_VENDOR = "ProcessorVendor";
        private const String REG_PROCESSOR_SIGNATURE = "ProcessorSignature";
        private const String REG_DIFFERENT_STATE = "DifferentState";
        private const UInt32 CPUID_1 = 0x00000001;
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// The recorded processor; an empty vendor and 0 when none is recorded.
        /// </summary>
        public void Read(out String pVendor, out UInt32 pSignature)
        {
            String subkey = SubkeyOf(STR_DEFAULT_PRODUCT_NAME);
            RegistryKeyHandle registry = new RegistryKeyHandle();

            pSignature = 0;
            registry.ReadStringValue(RegistryHive.LocalMachine, subkey, REG_PROCESSOR_VENDOR, out pVendor);
            registry.ReadDwordValue(RegistryHive.LocalMachine, subkey, REG_PROCESSOR_SIGNATURE, ref pSignature);
        }

        public void WriteProcessor(String vendor, UInt32 signature)
        {
            String subkey = SubkeyOf(STR_DEFAULT_PRODUCT_NAME);
            RegistryKeyHandle registry = new RegistryKeyHandle();

            registry.WriteStringValue(RegistryHive.LocalMachine, subkey, REG_PROCESSOR_VENDOR, vendor);
            registry.WriteDwordValue(RegistryHive.LocalMachine, subkey, REG_PROCESSOR_SIGNATURE, signature);
        }

        /// <summary>
        /// True when the state was written as changed, or when a processor is recorded and the
        /// running one, when the driver tells it, has another signature.
        /// </summary>
        public static Boolean IsDifferentState(String productName)
        {
            String subkey = SubkeyOf(productName);
            RegistryKeyHandle registry = new RegistryKeyHandle();
            UInt32 state = 0;
            UInt32 signature = 0;
            UInt32 runningSignature = ReadRunningSignature();

            registry.ReadDwordValue(RegistryHive.LocalMachine, subkey, REG_DIFFERENT_STATE, ref state);
            registry.ReadDwordValue(RegistryHive.LocalMachine, subkey, REG_PROCESSOR_SIGNATURE, ref signature);

            return state != 0 || (signature != 0 && runningSignature != 0 && signature != runningSignature);
        }

        /// <summary>
        /// Writes the state; false also records the running processor as the known one.
        /// </summary>
        public static void WriteDifferentState(String productName, Boolean bDifferent)
        {
            String subkey = SubkeyOf(productName);
            RegistryKeyHandle registry = new RegistryKeyHandle();

            registry.WriteDwordValue(RegistryHive.LocalMachine, subkey, REG_DIFFERENT_STATE, bDifferent ? 1u : 0u);
            if (!bDifferent)
            {
                registry.WriteDwordValue(RegistryHive.LocalMachine, subkey, REG_PROCESSOR_SIGNATURE, ReadRunningSignature());
            }
        }
        #endregion

        #region PRIVATE METHODS
        private static String SubkeyOf(String productName)
        {
            String rootKey;
            String mainKey;
            String subkey;

            RegistryNorranoKeyPath.Get(productName, STR_FOLDER_NAME, true, out rootKey, out mainKey, out subkey);
            return subkey;
        }

        /// <summary>
        /// The running processor's signature, CPUID function 1 EAX; 0 when the driver cannot tell.
        /// </summary>
        private static UInt32 ReadRunningSignature()
        {
            UInt32 eax = 0;
            UInt32 ebx = 0;
            UInt32 ecx = 0;
            UInt32 edx = 0;
            Boolean bRead = false;

            if (Opcode.Open())
            {
                bRead = Opcode.CpuidTx(CPUID_1, 0, out eax, out ebx, out ecx, out edx, 1);
                Opcode.Close();
            }

            return bRead ? eax : 0;
        }
        #endregion
    }
}
