/*
 * Identifies the mainboard. The constructor reads model and BIOS text through BdrStructure, reads
 * the dword at offset 0 of PCI bus 0 device 0x1F function 0 as a series number, maps that number
 * to a SeriesChipsets value, and fills the auto-tuning list. IsSupportAutoTuning reads the series
 * number again and looks it up in that list, which depends on the constructor having filled it.
 * GetSeriesChipsets runs the same read and mapping statically, without building an instance.
 */
using Norrano.EasyFunctions;
using Norrano.EnvironemntControl.Processor;
using Norrano.NativeAPI;
using System;
using System.Collections.Generic;
using System.Text;

namespace Norrano.EnvironemntControl.Mainboard
{
    internal class Motherboard
    {
        //==================================================================================================================
        //  Constant Definition
        //==================================================================================================================
        private const UInt32 VAL_Z97SERIES = 0x8cc48086;
        /// <summary>
        /// Each constant is compared as a whole 32-bit dword, exactly as
        /// RetrieveMotherboardSeriesNumber returns it, with the PCI device ID in the high 16 bits
        /// and the vendor ID in the low 16 bits.
        /// </summary>
        private const UInt32 VAL_H97SERIES = 0x8cc68086;
        private const UInt32 VAL_Z87SERIES = 0x8c448086;
        private const UInt32 VAL_Z85SERIES = 0x8c468086;
        private const UInt32 VAL_H81SERIES = 0x8c5c8086;
        private const UInt32 VAL_H86SERIES = 0x8c498086;
        private const UInt32 VAL_H87SERIES = 0x8c4a8086;
        private const UInt32 VAL_Q85SERIES = 0x8c4c8086;
        private const UInt32 VAL_Q87SERIES = 0x8c4e8086;
        private const UInt32 VAL_B85SERIES = 0x8c508086;
        /// <summary>
        /// RetrieveChipsetInfo has no branch for VAL_X79SERIES, so that number maps to Unknow.
        /// </summary>
        private const UInt32 VAL_X79SERIES = 0x1d418086;
        private const UInt32 VAL_X99SERIES = 0x88888086;

        //==================================================================================================================
        //  Global Variable Definition
        //==================================================================================================================
        private List<UInt32> m_autoTuningSupportList;

        //==================================================================================================================
        //  Interface Function Definition
        //==================================================================================================================
        public Motherboard()
        {
            // Board text, series number and chipset are read once here and kept in the properties.
            String modelText, biosText;
            UInt32 seriesNumber;
            SeriesChipsets chipsets;

            this.RetrieveBoardInfo(out modelText, out biosText);
            this.BiosVersion = biosText;
            this.Model = modelText;

            seriesNumber = 0;
            // A zero read leaves SeriesNumber at 0, which RetrieveChipsetInfo maps to Unknow.
            Motherboard.RetrieveMotherboardSeriesNumber(out seriesNumber);
            this.SeriesNumber = seriesNumber;

            chipsets = SeriesChipsets.Unknow;
            Motherboard.RetrieveChipsetInfo(seriesNumber, out chipsets);
            this.Chipset = chipsets;
            this.InitAutoTuningVariables();
        }

        public String Model
        {
            get;
            protected set;
        }

        public String BiosVersion
        {
            get;
            protected set;
        }

        public UInt32 SeriesNumber
        {
            get;
            protected set;
        }

        public SeriesChipsets Chipset
        {
            get;
            protected set;
        }

        /// <summary>
        /// Any exception from the port I/O during the check becomes false instead of propagating.
        /// </summary>
        public Boolean IsSupportAutoTuning()
        {
            Boolean bSupported = false;
            try
            {
                this.CheckAutoTuningSupportStatus(out bSupported);
            }
            catch (Exception)
            {
                bSupported = false;
            }

            return bSupported;
        }

        /// <summary>
        /// pChipsetInfo is set to Unknow before the hardware read, so a caller that catches an
        /// exception from the read still holds Unknow.
        /// </summary>
        public static void GetSeriesChipsets(ref SeriesChipsets pChipsetInfo)
        {
            UInt32 seriesNumber = 0;
            SeriesChipsets chipsets = SeriesChipsets.Unknow;

            pChipsetInfo = SeriesChipsets.Unknow;
            Motherboard.RetrieveMotherboardSeriesNumber(out seriesNumber);
            Motherboard.RetrieveChipsetInfo(seriesNumber, out chipsets);
            pChipsetInfo = chipsets;
        }

        //==================================================================================================================
        //  Function Name   : InitAutoTuningVariables
        //  Description     : Initialize auto-tuning variables.
        //  Date            : 2014/8/2
        //  Parameters      : None.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void InitAutoTuningVariables()
        {
            // The list is cleared before entries are added, so running this again does not create
            // duplicates.
            if (m_autoTuningSupportList == null)
                m_autoTuningSupportList = new List<UInt32>();

            if (m_autoTuningSupportList.Count > 0)
                m_autoTuningSupportList.Clear();

            #region Turing Supporting List

            // Four literal values sit beside the named constants, and support is decided by exact
            // dword equality with any entry.
            m_autoTuningSupportList.Add(0x1e448086);
            m_autoTuningSupportList.Add(0x1e498086);
            m_autoTuningSupportList.Add(0x1e4a8086);
            m_autoTuningSupportList.Add(0x1e478086);
            m_autoTuningSupportList.Add(VAL_Z87SERIES);
            m_autoTuningSupportList.Add(VAL_Z97SERIES);
            m_autoTuningSupportList.Add(VAL_H97SERIES);
            m_autoTuningSupportList.Add(VAL_X99SERIES);

            #endregion
        }

        //==================================================================================================================
        //  Function Name   : RetrieveBiosVersion
        //  Description     : Retrieve BIOS version.
        //  Date            : 2014/7/7
        //  Parameters      : pBiosVersion          [out]   :   BIOS version.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveBiosVersion(out String pBiosVersion)
        {
            // Both buffers have a capacity of 255. GBFunc is called with selector 16, and the
            // result is taken from the last buffer while the version buffer is discarded.
            StringBuilder versionBuffer = new StringBuilder(255);
            StringBuilder majorBuffer = new StringBuilder(255);

            pBiosVersion = String.Empty;
            try
            {
                NativeMbApi.GBFunc(16, 0, versionBuffer, majorBuffer);
                pBiosVersion = majorBuffer.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveModel
        //  Description     : Retrieve mainboard name.
        //  Date            : 2014/7/4
        //  Parameters      : pModel          [out]   :   Mainboard name.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void RetrieveModel(out String pModel)
        {
            // Same pattern as RetrieveBiosVersion with selector 2, taking the text from the last
            // buffer.
            StringBuilder versionBuffer = new StringBuilder(255);
            StringBuilder typeBuffer = new StringBuilder(255);

            pModel = String.Empty;
            try
            {
                NativeMbApi.GBFunc(2, 0, versionBuffer, typeBuffer);
                pModel = typeBuffer.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void RetrieveBoardInfo(out String pModel, out String pBiosVersion)
        {
            // The constructor takes both strings from this BdrStructure call.
            BdrStructure functor = new BdrStructure();
            functor.GetMotherboardInfo(out pModel, out pBiosVersion);
        }

        private static void RetrieveChipsetInfo(UInt32 seriesNumber, out SeriesChipsets pChipsetInfo)
        {
            // Zero means the PCI read returned nothing and maps to Unknow. On an Intel CPU only
            // the listed numbers map, with Z97 folded into Z87Series and H97 into H87Series, and
            // any other Intel number stays Unknow. On a non-Intel CPU every nonzero number maps to
            // AMD_A85X.
            pChipsetInfo = SeriesChipsets.Unknow;
            if (seriesNumber == 0)
                return;

            GenericCPU cpuFunctor = new GenericCPU();
            if (ProcessorVender.Intel == cpuFunctor.Vendor)
            {
                if (seriesNumber == VAL_Z87SERIES || seriesNumber == VAL_Z97SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_Z87Series;
                    return;
                }
                else if (seriesNumber == VAL_Z85SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_Z85Series;
                    return;
                }
                else if (seriesNumber == VAL_H81SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_H81Series;
                    return;
                }
                else if (seriesNumber == VAL_H86SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_H86Series;
                    return;
                }
                else if (seriesNumber == VAL_H87SERIES || seriesNumber == VAL_H97SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_H87Series;
                    return;
                }
                else if (seriesNumber == VAL_Q85SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_Q85Series;
                    return;
                }
                else if (seriesNumber == VAL_Q87SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_Q87Series;
                    return;
                }
                else if (seriesNumber == VAL_B85SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_B85Series;
                    return;
                }
                else if (seriesNumber == VAL_X99SERIES)
                {
                    pChipsetInfo = SeriesChipsets.Intel_X99Series;
                    return;
                }
            }
            else
            {
                pChipsetInfo = SeriesChipsets.AMD_A85X;
            }
        }

        //==================================================================================================================
        //  Function Name   : RetrieveMotherboardSeriesNumber
        //  Description     : Retrieve mainboard series number.
        //  Date            : 2014/7/11
        //  Parameters      : pSeriesNumber     [out]   :   H/W Health.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private static void RetrieveMotherboardSeriesNumber(out UInt32 pSeriesNumber)
        {
            UInt32 reg1 = 0;
            UInt32 reg2 = 0;
            UInt32 bus = 0;
            UInt32 dev = 0x1f;
            UInt32 fun = 0;
            UInt32 offset = 0;
            UInt32 dataEnableBit = 0x80000000;
            UInt32 data = 0;

            try
            {
                pSeriesNumber = 0;
                bus = 0;
                dev = 0x1f;
                fun = 0;
                offset = 0;

                // PCI configuration mechanism 1: an address with bit 31 set and bus, device,
                // function and register packed into it is written to port 0xCF8, and the dword is
                // then read from 0xCFC. Bus 0, device 0x1F, function 0 and offset 0 give
                // 0x80000000 | (0x1F << 11) = 0x8000F800.
                reg1 = dataEnableBit;
                reg1 |= (bus << 16) | (dev << 11) | (fun << 8) | offset;
                NativeYccMethods.gb_outpd(0xCF8, reg1);

                data = NativeYccMethods.gb_inpd(0xCFC);
                // A zero read leaves pSeriesNumber at 0.
                if (data == 0)
                    return;

                pSeriesNumber = data;
            }
            catch (Exception)
            {
                throw;
            }
        }

        //==================================================================================================================
        //  Function Name   : CheckAutoTuningSupportStatus
        //  Description     : Check auto-tuning support status.
        //  Date            : 2014/7/4
        //  Parameters      : bSupported          [out]   :   Auto-tuning support status.
        //  Return          : None.
        //  Modify          : None.
        //==================================================================================================================
        private void CheckAutoTuningSupportStatus(out Boolean bSupported)
        {
            UInt32 series = 0;

            bSupported = false;
            // With an empty list the answer is false and no hardware is touched. Otherwise the
            // current series number is compared with each entry until one matches.
            if (m_autoTuningSupportList.Count == 0)
                return;

            try
            {
                Motherboard.RetrieveMotherboardSeriesNumber(out series);
                foreach (UInt32 item in m_autoTuningSupportList)
                {
                    if (item == series)
                    {
                        bSupported = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
