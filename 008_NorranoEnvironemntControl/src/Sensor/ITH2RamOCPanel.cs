/*
 * Reads and writes a table of overclocking-panel control records that lives in a 512-byte
 * shared-memory window of an IT8790F or IT8791E embedded controller. The constructor probes the
 * chip through its index/data register pair and then the firmware version, and it leaves Supported
 * false unless every probe passes. Every public method returns at once when Supported is false.
 * Each public path that touches the table opens the window with EnableShareMemory(true), works
 * through the private slot helpers and closes the window in a finally block, so those helpers
 * assume the window is already open. The table holds DeviceControlMaxCount slots of 32 bytes, each
 * a run of 32-bit fields stored most significant byte first. Every slot access uses the same
 * index-to-offset arithmetic and the ToLittleEndian byte swap.
 */
namespace Norrano.EnvironemntControl.Sensor
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Class for OC panel h2ram
    /// </summary>
    /// <remarks>This class is not thread-safe.</remarks>
    internal class ITH2RamOCPanel : ITH2RamBase
    {
        #region private constant

        /// <summary>
        /// Bytes per table slot. Slot n starts at n * 32, so slot 3 starts at 96 and slot 15 at
        /// 480.
        /// </summary>
        private const int VAL_MAX_CTRL_CHUNK_SIZE = 32;     // 2 ^ 5
        /// <summary>
        /// Becomes AppilcationIdCount once the chip is supported. CheckSupport4ApplicationID also
        /// accepts exactly nine application IDs.
        /// </summary>
        private const int VAL_MAX_CTRL_COUNT = 9;

        /// <summary>
        /// Added to the H2Ram window address that the constructor builds from the address bits.
        /// </summary>
        private const int EC_SPACE_OFFSET_BASE = 0x0B00;    // 2048 + 768;    
        /// <summary>
        /// Size of the shared window passed to EnableShareMemory and the span ClearMemory zeroes.
        /// It equals the 16 slots set by RetrieveBasicConfig times 32 bytes each.
        /// </summary>
        private const int MAX_EC_SPACE_BUFFER_SIZE = 512;

        /// <summary>
        /// Field offsets inside one 32-byte slot. Each field is a 32-bit value, so bytes 28 to 31
        /// of a slot are never written by this class. The ID at offset 0 is read and written at the
        /// slot base itself.
        /// </summary>
        private const int EC_SPACE_OFFSET_CTRL_ID = 0;
        private const int EC_SPACE_OFFSET_CTRL_PRECISION = 4;
        private const int EC_SPACE_OFFSET_CTRL_CURRENT = 8;
        private const int EC_SPACE_OFFSET_CTRL_INCREMENT = 12;
        private const int EC_SPACE_OFFSET_CTRL_MINIMUM = 16;
        private const int EC_SPACE_OFFSET_CTRL_MAXIMUM = 20;
        private const int EC_SPACE_OFFSET_CTRL_ATTRIBUTE = 24;

        /// <summary>
        /// Bit positions inside the attribute field. EnableSoftwareRefreshBitInShareMemory changes
        /// bit 30 and RemoveRefreshBitInShareMemory changes bit 31.
        /// </summary>
        private const int ATTRIBUTE_BITPOS_SW_REFRESHBIT = 30;
        private const int ATTRIBUTE_BITPOS_EC_REFRESHBIT = 31;

        #endregion

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the ITH2RamOCPanel class.
        /// </summary>
        /// <param name="chip">An value that indicates the type of embedded controller.</param>
        /// <param name="baseAddress">The index/data pair base address to IO controller.</param>
        /// <param name="gpioAddress">The GPIO base address to IO controller.</param>
        /// <param name="h2ramAddressBits">A value that indicates the Hi nibble of H2Ram base address.</param>
        /// <param name="version">A value that indicates the version number.</param>
        public ITH2RamOCPanel(Chip chip, ushort baseAddress, ushort gpioAddress, ushort h2ramAddressBits, byte version)
        {
            var bSupport = false;
            var mainVersion = 0;
            var subVersion = 0;

            // Only these two chips are accepted. Any other chip throws NotSupportedException
            // before any register is read.
            if (chip == Chip.IT8790F || chip == Chip.IT8791E)
            {
                bSupport = true;
            }

            if (!bSupport)
            {
                throw new NotSupportedException();
            }

            this.BaseAddress = baseAddress;
            this.chip = chip;
            this.Version = version;
            // The chip is reached through an index/data pair at baseAddress + 5 and baseAddress +
            // 6, so a base of 0x2E0 gives 0x2E5 and 0x2E6.
            this.AddressRegister = (ushort)(baseAddress + 0x05);
            this.DataRegister = (ushort)(baseAddress + 0x06);
            this.GpioAddress = gpioAddress;
            // Supported stays false on every early return below, which makes every public method a
            // no-op for this instance.
            this.Supported = false;

            // check IDL0h flag
            bool bOK;
            // Register 0x58 must read back 0x90 on a successful read, or construction ends with
            // the chip unsupported.
            var bValue = this.ReadByte(0x58, out bOK);
            if (!(bOK && bValue == 0x90))
            {
                return;
            }

            // trap status
            bValue = this.ReadByte(0x00, out bOK);
            // Bit 4 (mask 0x10) of register 0x00 must be set or construction stops. The value is
            // tested before bOK, and bOK gates only the setup that follows.
            if ((bValue & 0x10) == 0)
            {
                // non-trap
                return;
            }

            if (bOK)
            {
                this.H2RamAddressBits = h2ramAddressBits;
                var baseAddr = (uint) h2ramAddressBits;
                // The address bits are shifted into bits 16 and up under a fixed 0xFF000000
                // prefix. For example, bits 0x0E give 0xFF0E0000, and adding 0x0B00 gives
                // 0xFF0E0B00.
                baseAddr = 0xFF000000 | (baseAddr << 16);
                baseAddr += EC_SPACE_OFFSET_BASE;
                this.H2RamBaseAddress = baseAddr;
                this.H2RamPhysicalAddress = 0;

                // The version comes from a separate ITH2RamFirmwareVersion probe. A result of 0.0
                // means that probe failed, was unsupported or reported zero.
                this.RetrieveFirmwareVersion(out mainVersion, out subVersion);

                if (mainVersion == 0 && subVersion == 0)
                {
                    return;
                }

                var applicationIdCount = 0;
                var deviceControlMaxCount = 0;
                this.RetrieveBasicConfig(mainVersion, subVersion, out applicationIdCount, out deviceControlMaxCount);
                this.AppilcationIdCount = applicationIdCount;
                this.DeviceControlMaxCount = deviceControlMaxCount;

                // This line is reached only with a nonzero version. For that case
                // RetrieveBasicConfig gives 9 IDs, so Supported ends true.
                this.Supported = applicationIdCount > 0;
            }
        }

        #endregion

        #region property

        /// <summary>
        /// Count of accepted application IDs. It is 9 once the chip is supported and stays 0 when
        /// the constructor returns early.
        /// </summary>
        public int AppilcationIdCount { get; protected set; }

        /// <summary>
        /// Number of 32-byte slots every table scan walks. It is 16 once the chip is supported and
        /// 0 otherwise.
        /// </summary>
        public int DeviceControlMaxCount { get; protected set; }

        #endregion

        #region public method

        /// <summary>
        /// Zeroes the whole 512-byte window. Any exception is swallowed, so the caller cannot tell
        /// whether the clear finished, and the window is closed in every case.
        /// </summary>
        public void Clear()
        {
            if (!this.Supported)
            {
                return;
            }

            try
            {
                this.EnableShareMemory(true);

                this.ClearMemory();
            }
            catch
            {
            }
            finally
            {
                // 關閉 H2Ram 共用記憶體功能
                this.EnableShareMemory(false);
            }
        }

        /// <summary>
        /// Reports whether slot 0 holds an accepted application ID. The update path applies the
        /// same test before it writes anything.
        /// </summary>
        public bool IsInitMemory()
        {
            var bInitMemory = false;
            if (!this.Supported)
            {
                return bInitMemory;
            }

            try
            {
                // Opening the window sits inside the try, so a throw there also yields false, and
                // the finally still closes the window.
                this.EnableShareMemory(true);

                bInitMemory = this.CheckInitMemory();
            }
            catch
            {
                bInitMemory = false;
            }
            finally
            {
                // 關閉 H2Ram 共用記憶體功能
                this.EnableShareMemory(false);
            }

            return bInitMemory;
        }

        /// <summary>
        /// 覆寫進共享記憶體
        /// </summary>
        /// <param name="deviceControlConfigDatas">一系列的設備設置的資料</param>
        public void WriteData(ref List<OCPanel.OCPanelConfigData> deviceControlConfigDatas)
        {
            if (!this.Supported)
            {
                return;
            }

            // Passes false, so slots that already exist are updated in place rather than the table
            // being rebuilt.
            this.WriteData(false, ref deviceControlConfigDatas);
        }

        /// <summary>
        /// 寫進共享記憶體
        /// </summary>
        /// <param name="bClearMemory">true 時會先清空共享記憶體</param>
        /// <param name="deviceControlConfigDatas">一系列的設備設置的資料</param>
        public void WriteData(bool bClearMemory, ref List<OCPanel.OCPanelConfigData> deviceControlConfigDatas)
        {
            if (!this.Supported)
            {
                return;
            }

            try
            {
                this.EnableShareMemory(true);

                // With bClearMemory, the table is rebuilt: all 512 bytes are zeroed, then the
                // list, sorted by ApplicationID, fills slots 0, 1, 2 and so on. Without it, only
                // slots already holding an ID present in the list are rewritten. Nothing is
                // written at all unless slot 0 already holds an accepted ID.
                if (bClearMemory)
                {
                    this.ClearMemory();
                    this.CreateDataInShareMemory(ref deviceControlConfigDatas);
                }
                else
                {
                    this.UpdateDataInShareMemory(ref deviceControlConfigDatas);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the window whether or not the body threw. Exceptions from the write still
                // reach the caller.
                this.EnableShareMemory(false);
            }
        }

        public void ReadData(ref List<OCPanel.OCPanelConfigData> pDeviceControlConfigDatas)
        {
            // Uses the unfiltered mode, which returns every slot holding an accepted ID.
            this.ReadData(false, ref pDeviceControlConfigDatas);
        }

        /// <summary>
        /// Fills the caller's list from the table. With bRefreshBit false, every slot holding an
        /// accepted ID is copied. With it true, the slots are read into a temporary list, and only
        /// entries whose Attribute makes OCPanelConvert.ToType set its last out flag are copied.
        /// isSupport and controlType receive ToType's other outputs and are not used further.
        /// </summary>
        public void ReadData(
            bool bRefreshBit, ref List<OCPanel.OCPanelConfigData> pDeviceControlConfigDatas)
        {
            bool isSupport = false;
            OCPanel.OCPanelControlType controlType = OCPanel.OCPanelControlType.Frequency;
            bool bSupport = false;

            if (!this.Supported)
            {
                return;
            }

            try
            {
                this.EnableShareMemory(true);

                if (!bRefreshBit)
                {
                    this.RetrieveDataFromShareMemory(ref pDeviceControlConfigDatas);
                }
                else
                {
                    // The caller's list is emptied up front because filtered entries are appended
                    // to it, not merged.
                    if (pDeviceControlConfigDatas != null)
                    {
                        pDeviceControlConfigDatas.Clear();
                    }

                    var deviceControlConfigDatas = new List<OCPanel.OCPanelConfigData>();
                    this.RetrieveDataFromShareMemory(ref deviceControlConfigDatas);
                    foreach (var deviceControlConfigData in deviceControlConfigDatas)
                    {
                        OCPanel.OCPanelConvert.ToType(deviceControlConfigData.Attribute, out isSupport, out controlType, out bSupport);
                        if (bSupport)
                        {
                            pDeviceControlConfigDatas.Add(deviceControlConfigData);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                this.EnableShareMemory(false);
            }
        }

        public void ClearRefreshBit(OCPanel.OCPanelApplicationID targetApplicationID)
        {
            if (!this.Supported)
            {
                return;
            }

            // An ID outside the nine accepted ones is ignored without opening the window.
            if (!this.CheckSupport4ApplicationID(targetApplicationID))
            {
                return;
            }

            var targetApplicationIDs = new List<OCPanel.OCPanelApplicationID>();
            targetApplicationIDs.Add(targetApplicationID);
            // Hands off to the list overload, which opens the window once for a full slot scan.
            this.ClearRefreshBit(ref targetApplicationIDs);
        }

        public void ClearRefreshBit(ref List<OCPanel.OCPanelConfigData> deviceControlConfigDatas)
        {
            if (!this.Supported)
            {
                return;
            }

            if (deviceControlConfigDatas == null)
            {
                return;
            }

            if (deviceControlConfigDatas.Count == 0)
            {
                return;
            }

            var targetApplicationIDs = new List<OCPanel.OCPanelApplicationID>();

            // Only accepted IDs are collected. Duplicates do no harm because the scan only tests
            // membership with IndexOf.
            foreach (var deviceControlConfigData in deviceControlConfigDatas)
            {
                if (this.CheckSupport4ApplicationID(deviceControlConfigData.ApplicationID))
                {
                    var applicationID = (OCPanel.OCPanelApplicationID)deviceControlConfigData.ApplicationID;
                    targetApplicationIDs.Add(applicationID);
                }
            }

            if (targetApplicationIDs.Count == 0)
            {
                return;
            }

            this.ClearRefreshBit(ref targetApplicationIDs);
        }

        public void ClearRefreshBit(ref List<OCPanel.OCPanelApplicationID> targetApplicationIDs)
        {
            int applicationId = 0;
            bool bExist = false;
            OCPanel.OCPanelApplicationID applicationID = OCPanel.OCPanelApplicationID.Unknown;

            if (!this.Supported)
            {
                return;
            }

            if (targetApplicationIDs == null)
            {
                return;
            }

            if (targetApplicationIDs.Count == 0)
            {
                return;
            }

            try
            {
                this.EnableShareMemory(true);

                // Every slot is scanned, not just up to the first match, so several slots holding
                // the same ID all get bit 31 cleared. Slots whose stored ID is not accepted are
                // skipped without any write.
                for (int index = 0; index < this.DeviceControlMaxCount; index++)
                {
                    // retrieve control device type
                    this.RetrieveApplicatioIdFromShareMemory(index, out applicationId);
                    if (this.CheckSupport4ApplicationID(applicationId))
                    {
                        applicationID = (OCPanel.OCPanelApplicationID)applicationId;
                        bExist = targetApplicationIDs.IndexOf(applicationID) != -1;
                        if (bExist)
                        {
                            this.RemoveRefreshBitInShareMemory(index);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                this.EnableShareMemory(false);
            }
        }

        /// <summary>
        /// Mirrors the scan in ClearRefreshBit, but sets the software refresh bit (bit 30) in every
        /// slot whose ID is in the list and leaves bit 31 as it is.
        /// </summary>
        public void RaiseSoftwareRefreshBit(ref List<OCPanel.OCPanelApplicationID> targetApplicationIDs)
        {
            int applicationId = 0;
            bool bExist = false;
            OCPanel.OCPanelApplicationID applicationID = OCPanel.OCPanelApplicationID.Unknown;

            if (!this.Supported)
            {
                return;
            }

            if (targetApplicationIDs == null)
            {
                return;
            }

            if (targetApplicationIDs.Count == 0)
            {
                return;
            }

            try
            {
                this.EnableShareMemory(true);

                for (int index = 0; index < this.DeviceControlMaxCount; index++)
                {
                    // retrieve control device type
                    this.RetrieveApplicatioIdFromShareMemory(index, out applicationId);
                    if (this.CheckSupport4ApplicationID(applicationId))
                    {
                        applicationID = (OCPanel.OCPanelApplicationID)applicationId;

                        bExist = targetApplicationIDs.IndexOf(applicationID) != -1;
                        if (bExist)
                        {
                            this.EnableSoftwareRefreshBitInShareMemory(index, true);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                this.EnableShareMemory(false);
            }
        }

        #endregion

        /// <summary>
        /// All shared-window access in this class goes through this overload with the full 512-byte
        /// size.
        /// </summary>
        private void EnableShareMemory(bool bEnable)
        {
            this.EnableShareMemory(bEnable, MAX_EC_SPACE_BUFFER_SIZE);
        }

        /// <summary>
        /// Reports 0.0 when the probe is unsupported, reports 0.0 itself, or throws. This leaves
        /// the constructor a single value to test for failure.
        /// </summary>
        private void RetrieveFirmwareVersion(out int pMainVersion, out int pSubVersion)
        {
            pMainVersion = 0;
            pSubVersion = 0;

            try
            {
                // The probe is built with the same chip, ports, address bits and version as this
                // instance.
                var version = new ITH2RamFirmwareVersion(this.chip, this.BaseAddress, this.GpioAddress, this.H2RamAddressBits, this.Version);

                if (!version.Supported)
                {
                    return;
                }

                if (version.MainVersion == 0 && version.SubVersion == 0)
                {
                    return;
                }

                pMainVersion = version.MainVersion;
                pSubVersion = version.SubVersion;
            }
            catch
            {
                pMainVersion = 0;
                pSubVersion = 0;
            }
        }

        private void RetrieveBasicConfig(
            int mainVersion, int subVersion, out int pApplicationIdCount, out int pDeviceControlMaxCount)
        {
            pApplicationIdCount = 0;
            pDeviceControlMaxCount = 0;

            if (mainVersion == 0 && subVersion == 0)
            {
                return;
            }

            // Both counts are fixed for any nonzero version: 9 IDs and 16 slots. A version of 0.0
            // leaves both at zero.
            pApplicationIdCount = VAL_MAX_CTRL_COUNT;
            pDeviceControlMaxCount = 16;
        }

        /// <summary>
        /// Reads the 32-bit ID at a slot base and swaps it to host order. A read exception, or an
        /// ID above int.MaxValue (which makes Convert.ToInt32 throw OverflowException), yields 0.
        /// </summary>
        private void RetrieveApplicatioIdFromShareMemory(int indexControlDeviceTable, out int pApplicationID)
        {
            int deviceBase = 0;
            int dwordOffset = 0;
            UInt32 dwBigEndianValue = 0;
            UInt32 dwLittleEndianValue = 0;
            bool bOK = false;

            pApplicationID = 0;

            if (!this.Supported)
            {
                return;
            }

            try
            {
                // 計算位置
                if (indexControlDeviceTable == 0)
                {
                    deviceBase = 0;
                }
                else
                {
                    // Index 0 and the multiply give the same base. Index 5 gives 5 * 32 = 160.
                    deviceBase = indexControlDeviceTable * VAL_MAX_CTRL_CHUNK_SIZE;
                }

                dwordOffset = deviceBase;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                // On a little-endian host, ToLittleEndian reverses the four bytes of the value
                // read. The write path stores each field most significant byte first.
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);

                pApplicationID = Convert.ToInt32(dwBigEndianValue);
            }
            catch
            {
                pApplicationID = 0;
            }
        }

        /// <summary>
        /// Rebuilds the caller's list from the slots in slot order. A null list is left alone, and
        /// a non-empty one is cleared first.
        /// </summary>
        private void RetrieveDataFromShareMemory(ref List<OCPanel.OCPanelConfigData> pDeviceControlConfigDatas)
        {
            if (!this.Supported)
            {
                return;
            }

            if (pDeviceControlConfigDatas == null)
            {
                return;
            }

            if (pDeviceControlConfigDatas.Count > 0)
            {
                pDeviceControlConfigDatas.Clear();
            }

            try
            {
                // Every slot is visited, so a gap in the table does not end the read.
                for (int index = 0; index < this.DeviceControlMaxCount; index++)
                {
                    // retrieve control device type
                    var deviceControlConfigData = new OCPanel.OCPanelConfigData();
                    this.RetrieveDataFromShareMemory(index, ref deviceControlConfigData);

                    // A slot whose ID is not accepted comes back from the per-slot reader with
                    // ApplicationID 0 and is dropped here.
                    if (deviceControlConfigData.ApplicationID != 0)
                    {
                        pDeviceControlConfigDatas.Add(deviceControlConfigData);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void CreateDataInShareMemory(ref List<OCPanel.OCPanelConfigData> deviceControlConfigDatas)
        {
            if (!this.Supported)
            {
                return;
            }

            if (deviceControlConfigDatas == null)
            {
                return;
            }

            if (deviceControlConfigDatas.Count == 0)
            {
                return;
            }

            // More entries than slots throws ArgumentException before anything is written. A null
            // or empty list writes nothing.
            if (deviceControlConfigDatas.Count > this.DeviceControlMaxCount)
            {
                throw new ArgumentException();
            }

            try
            {
                // Sorts the caller's own list in place, so the caller sees the new order. Sorted
                // entry k goes to slot k: three entries fill slots 0 to 2, and the rest keep the
                // zeros ClearMemory left.
                deviceControlConfigDatas.Sort((x, y) => x.ApplicationID.CompareTo(y.ApplicationID));

                for (int index = 0; index < deviceControlConfigDatas.Count; index++)
                {
                    var deviceControlConfigData = deviceControlConfigDatas[index];
                    // A null entry leaves its slot unwritten.
                    if (deviceControlConfigData != null)
                    {
                        // Update Data
                        this.UpdateDataInShareMemory(index, deviceControlConfigData);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void UpdateDataInShareMemory(ref List<OCPanel.OCPanelConfigData> deviceControlConfigDatas)
        {
            int deviceBase = 0;
            int dwordOffset = 0;

            if (!this.Supported)
            {
                return;
            }

            if (deviceControlConfigDatas == null)
            {
                return;
            }

            if (deviceControlConfigDatas.Count == 0)
            {
                return;
            }

            if (deviceControlConfigDatas.Count > this.DeviceControlMaxCount)
            {
                throw new ArgumentException();
            }

            try
            {
                // Nothing is written unless slot 0 already holds an accepted ID, so this path
                // never lays out a fresh table.
                if (!this.CheckInitMemory())
                {
                    return;
                }

                deviceControlConfigDatas.Sort((x, y) => x.ApplicationID.CompareTo(y.ApplicationID));

                // All slots are scanned regardless of list size. Slot positions come from what is
                // already stored, and a list entry whose ID appears in no slot is not written by
                // this path.
                for (int index = 0; index < this.DeviceControlMaxCount; index++)
                {
                    int deleteFind = 0;
                    int applicationID = 0;
                    bool bOK = false;
                    UInt32 dwLittleEndianValue = 0;

                    // Find this ConfigData from the data list 
                    if (index == 0)
                    {
                        deviceBase = 0;
                    }
                    else
                    {
                        deviceBase = index * VAL_MAX_CTRL_CHUNK_SIZE;
                    }

                    dwordOffset = deviceBase;
                    dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                    this.ToLittleEndian(dwLittleEndianValue, out applicationID);

                    // The stored ID decides which list entry goes back into this slot. An IndexOf
                    // result of -1 leaves the slot untouched, and a match rewrites all seven
                    // fields from that entry.
                    if (this.CheckSupport4ApplicationID(Convert.ToInt32(applicationID)))
                    {
                        // Updata data
                        deleteFind = OCPanel.FindData.IndexOf(applicationID, ref deviceControlConfigDatas);

                        if (deleteFind != -1)
                        {
                            var deviceControlConfigData = deviceControlConfigDatas[deleteFind];
                            if (deviceControlConfigData != null)
                            {
                                // Update Data
                                this.UpdateDataInShareMemory(index, deviceControlConfigData);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void UpdateDataInShareMemory(int indexControlDeviceTable, OCPanel.OCPanelConfigData deviceControlConfigData)
        {
            int deviceBase = 0;
            int dwordOffset = 0;

            // An index greater than DeviceControlMaxCount returns without writing anything.
            if (indexControlDeviceTable > this.DeviceControlMaxCount)
            {
                return;
            }

            try
            {
                // 計算位置
                if (indexControlDeviceTable == 0)
                {
                    deviceBase = 0;
                }
                else
                {
                    deviceBase = indexControlDeviceTable * VAL_MAX_CTRL_CHUNK_SIZE;
                }

                byte[] applicationIDByte = BitConverter.GetBytes(deviceControlConfigData.ApplicationID);
                byte[] precisionByte = BitConverter.GetBytes(deviceControlConfigData.ValueRange.Precision);
                byte[] currentValueByte = BitConverter.GetBytes(deviceControlConfigData.CurrentValue);
                byte[] increment = BitConverter.GetBytes(deviceControlConfigData.ValueRange.Increment);
                byte[] maximum = BitConverter.GetBytes(deviceControlConfigData.ValueRange.Maximum);
                byte[] minimum = BitConverter.GetBytes(deviceControlConfigData.ValueRange.Minimum);
                byte[] attribute = BitConverter.GetBytes(deviceControlConfigData.Attribute);

                // BitConverter returns bytes in host order, so on a little-endian host each array
                // is reversed. A 32-bit CurrentValue of 0x123 lands as 00 00 01 23 at offsets 8 to
                // 11 of the slot.
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(applicationIDByte);
                    Array.Reverse(precisionByte);
                    Array.Reverse(currentValueByte);
                    Array.Reverse(increment);
                    Array.Reverse(maximum);
                    Array.Reverse(minimum);
                    Array.Reverse(attribute);
                }

                // Base
                dwordOffset = deviceBase;
                // Bytes go out one WriteByteEx call at a time. A slot at base 160 takes its ID at
                // offsets 160 to 163.
                this.WriteByteEx(dwordOffset, applicationIDByte[0]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, applicationIDByte[1]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, applicationIDByte[2]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, applicationIDByte[3]);

                // Move to CONTROL_TYPE_NONE_PRECISION 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_PRECISION;
                this.WriteByteEx(dwordOffset, precisionByte[0]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, precisionByte[1]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, precisionByte[2]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, precisionByte[3]);

                // Move to CONTROL_TYPE_NONE_VALUE 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_CURRENT;
                this.WriteByteEx(dwordOffset, currentValueByte[0]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, currentValueByte[1]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, currentValueByte[2]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, currentValueByte[3]);

                // Move to CONTROL_TYPE_NONE_INCREMENT 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_INCREMENT;
                this.WriteByteEx(dwordOffset, increment[0]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, increment[1]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, increment[2]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, increment[3]);

                // Move to CONTROL_TYPE_NONE_MIN 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_MINIMUM;
                // Minimum goes at offset 16 and maximum at 20, the same positions the per-slot
                // reader uses.
                this.WriteByteEx(dwordOffset, minimum[0]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, minimum[1]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, minimum[2]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, minimum[3]);

                // Move to CONTROL_TYPE_NONE_MAX 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_MAXIMUM;
                this.WriteByteEx(dwordOffset, maximum[0]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, maximum[1]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, maximum[2]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, maximum[3]);

                // Move to CONTROL_TYPE_NONE_ATTRIBUTE
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_ATTRIBUTE;
                // The attribute carries both refresh bits at positions 30 and 31. Rewriting a slot
                // here replaces their stored state with the entry's Attribute.
                this.WriteByteEx(dwordOffset, attribute[0]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, attribute[1]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, attribute[2]);
                dwordOffset++;
                this.WriteByteEx(dwordOffset, attribute[3]);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Read-modify-write of one slot's attribute: read it, swap to host order, pass it through
        /// ZeroBit at position 31, swap back and write. The swap is its own inverse, so the bytes
        /// return in the order they were read.
        /// </summary>
        private void RemoveRefreshBitInShareMemory(int indexControlDeviceTable)
        {
            int deviceBase = 0;
            int dwordOffset = 0;
            bool bOK = false;
            uint dwLittleEndianValue = 0;
            uint dwBigEndianValue = 0;
            uint value = 0;

            // An index greater than DeviceControlMaxCount returns without touching memory.
            if (indexControlDeviceTable > this.DeviceControlMaxCount)
            {
                return;
            }

            try
            {
                // 計算位置
                if (indexControlDeviceTable == 0)
                {
                    deviceBase = 0;
                }
                else
                {
                    deviceBase = indexControlDeviceTable * VAL_MAX_CTRL_CHUNK_SIZE;
                }

                // Move to CONTROL_TYPE_NONE_ATTRIBUTE
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_ATTRIBUTE;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);
                value = Utilities.BitWiseHelper.ZeroBit(dwBigEndianValue, ATTRIBUTE_BITPOS_EC_REFRESHBIT);
                this.ToLittleEndian(value, out dwLittleEndianValue);
                this.WriteUInt32Ex(dwordOffset, dwLittleEndianValue);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same read-modify-write as RemoveRefreshBitInShareMemory, but on bit 30. The flag chooses
        /// BitSet or ZeroBit, and this class only passes true.
        /// </summary>
        private void EnableSoftwareRefreshBitInShareMemory(int indexControlDeviceTable, bool bEnableSoftwareRefreshBit)
        {
            int deviceBase = 0;
            int dwordOffset = 0;
            bool bOK = false;
            uint dwLittleEndianValue = 0;
            uint dwBigEndianValue = 0;
            uint value = 0;

            if (indexControlDeviceTable > this.DeviceControlMaxCount)
            {
                return;
            }

            try
            {
                // 計算位置
                if (indexControlDeviceTable == 0)
                {
                    deviceBase = 0;
                }
                else
                {
                    deviceBase = indexControlDeviceTable * VAL_MAX_CTRL_CHUNK_SIZE;
                }

                // Move to CONTROL_TYPE_NONE_ATTRIBUTE
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_ATTRIBUTE;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);
                if (bEnableSoftwareRefreshBit)
                {
                    value = Utilities.BitWiseHelper.BitSet(dwBigEndianValue, ATTRIBUTE_BITPOS_SW_REFRESHBIT);
                }
                else
                {
                    value = Utilities.BitWiseHelper.ZeroBit(dwBigEndianValue, ATTRIBUTE_BITPOS_SW_REFRESHBIT);
                }

                this.ToLittleEndian(value, out dwLittleEndianValue);
                this.WriteUInt32Ex(dwordOffset, dwLittleEndianValue);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills one entry from a slot. ApplicationID is reset to 0 first and stays 0 when the
        /// stored ID is not accepted, in which case no other field is changed. The list reader
        /// filters on that 0.
        /// </summary>
        private void RetrieveDataFromShareMemory(int indexControlDeviceTable, ref OCPanel.OCPanelConfigData deviceControlConfigData)
        {
            int deviceBase = 0;
            int dwordOffset = 0;
            uint dwLittleEndianValue = 0;
            uint dwBigEndianValue = 0;
            bool bOK = false;
            int applicationID = 0;

            deviceControlConfigData.ApplicationID = 0;

            if (indexControlDeviceTable > this.DeviceControlMaxCount)
            {
                return;
            }

            try
            {
                // 計算位置
                if (indexControlDeviceTable == 0)
                {
                    deviceBase = 0;
                }
                else
                {
                    deviceBase = indexControlDeviceTable * VAL_MAX_CTRL_CHUNK_SIZE;
                }

                // Move to CONTROL_TYPE_ID
                dwordOffset = deviceBase;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);

                // A stored ID above int.MaxValue makes Convert.ToInt32 throw OverflowException,
                // which the catch passes on to the caller.
                applicationID = Convert.ToInt32(dwBigEndianValue);
                if (!this.CheckSupport4ApplicationID(applicationID))
                {
                    return;
                }

                deviceControlConfigData.ApplicationID = applicationID;

                // Move to CONTROL_TYPE_NONE_PRECISION 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_PRECISION;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);
                deviceControlConfigData.ValueRange.Precision = dwBigEndianValue;

                // Move to CONTROL_TYPE_NONE_VALUE 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_CURRENT;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);
                deviceControlConfigData.CurrentValue = dwBigEndianValue;

                // Move to CONTROL_TYPE_NONE_INCREMENT 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_INCREMENT;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);
                deviceControlConfigData.ValueRange.Increment = dwBigEndianValue;

                // Move to CONTROL_TYPE_NONE_MIN 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_MINIMUM;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);
                deviceControlConfigData.ValueRange.Minimum = dwBigEndianValue;

                // Move to CONTROL_TYPE_NONE_MAX 
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_MAXIMUM;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);
                deviceControlConfigData.ValueRange.Maximum = dwBigEndianValue;

                // Move to CONTROL_TYPE_NONE_ATTRIBUTE
                dwordOffset = deviceBase + EC_SPACE_OFFSET_CTRL_ATTRIBUTE;
                dwLittleEndianValue = this.ReadUInt32Ex(dwordOffset, out bOK);
                this.ToLittleEndian(dwLittleEndianValue, out dwBigEndianValue);
                // The attribute keeps both refresh bits. ReadData's filtered mode hands this value
                // to OCPanelConvert.ToType.
                deviceControlConfigData.Attribute = dwBigEndianValue;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reverses the four bytes of a 32-bit value on a little-endian host: 0x12345678 becomes
        /// 0x78563412. On a big-endian host the value comes back unchanged. Zero returns early,
        /// since its reversal is also zero. The same routine serves both reads and writes.
        /// </summary>
        private void ToLittleEndian(uint sourceValue, out uint destiunationValue)
        {
            destiunationValue = 0;

            if (sourceValue == 0)
            {
                return;
            }

            byte[] values = BitConverter.GetBytes(sourceValue);
            // Writes the value's host-order bytes to console output as hyphen-separated hex, for
            // example 78-56-34-12 for 0x12345678 on a little-endian host.
            Console.WriteLine(BitConverter.ToString(values));

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(values);
            }

            destiunationValue = BitConverter.ToUInt32(values, 0);
        }

        /// <summary>
        /// Same swap, but returns Int32, so a result with its top bit set comes back negative:
        /// 0x00000080 becomes 0x80000000, which is int.MinValue.
        /// </summary>
        private void ToLittleEndian(uint sourceValue, out int destiunationValue)
        {
            destiunationValue = 0;

            if (sourceValue == 0)
            {
                return;
            }

            byte[] values = BitConverter.GetBytes(sourceValue);
            Console.WriteLine(BitConverter.ToString(values));

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(values);
            }

            destiunationValue = BitConverter.ToInt32(values, 0);
        }

        /// <summary>
        /// Writes 0x00 to each of the 512 window bytes, one WriteByteEx call per byte. The caller
        /// must already have opened the window.
        /// </summary>
        private void ClearMemory()
        {
            try
            {
                for (int offset = 0; offset < MAX_EC_SPACE_BUFFER_SIZE; offset++)
                {
                    this.WriteByteEx(offset, 0x00);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Checks only slot 0 because the create path fills slots from 0 upward. Any error yields
        /// false.
        /// </summary>
        private bool CheckInitMemory()
        {
            bool bInit = false;

            int applicationId = 0;

            try
            {
                this.RetrieveApplicatioIdFromShareMemory(0, out applicationId);
                bInit = this.CheckSupport4ApplicationID(applicationId);
            }
            catch
            {
                bInit = false;
            }

            return bInit;
        }

        /// <summary>
        /// Casts to the enum and defers to the switch. An int with no matching case, including one
        /// outside the enum, gives false.
        /// </summary>
        private bool CheckSupport4ApplicationID(int applicationID)
        {
            var bSupport = false;
            try
            {
                var targetApplicationID = (OCPanel.OCPanelApplicationID)applicationID;
                bSupport = this.CheckSupport4ApplicationID(targetApplicationID);
            }
            catch
            {
                bSupport = false;
            }

            return bSupport;
        }

        private bool CheckSupport4ApplicationID(OCPanel.OCPanelApplicationID applicationID)
        {
            var bSupport = false;
            try
            {
                var targetApplicationID = applicationID;
                // Nine IDs are accepted. Port80 falls through to false, like any value without a
                // case.
                switch (targetApplicationID)
                {
                    case OCPanel.OCPanelApplicationID.CpuVcore:
                    case OCPanel.OCPanelApplicationID.VppChannelABCtrl:
                    case OCPanel.OCPanelApplicationID.VppChannelCDCtrl:
                    case OCPanel.OCPanelApplicationID.DdrChanelABCtrl:
                    case OCPanel.OCPanelApplicationID.DdrChanelCDCtrl:
                    case OCPanel.OCPanelApplicationID.CpuRatio:
                    case OCPanel.OCPanelApplicationID.CpuBclk:
                    case OCPanel.OCPanelApplicationID.CpuFrequency4HardwareMonitor:
                    case OCPanel.OCPanelApplicationID.CpuRatio4HardwareMonitor:
                        bSupport = true;
                        break;
                    case OCPanel.OCPanelApplicationID.Port80:
                        break;
                }
            }
            catch
            {
                bSupport = false;
            }

            return bSupport;
        }
    }
}
