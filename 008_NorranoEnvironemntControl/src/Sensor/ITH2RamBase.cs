using System;
using System.Runtime.InteropServices;
using Norrano.NativeAPI;

namespace Norrano.EnvironemntControl.Sensor
{
    /// <summary>
    /// Base of the H2RAM drivers: the embedded controller of the IT879x chips shares a memory
    /// window with the host at 0xFFxx0000 (xx = the H2RAM address bits). A derived class names its
    /// offset in that window and reads or writes it while the window is mapped.
    /// </summary>
    internal abstract class ITH2RamBase : IT87XX
    {
        #region Properties
        /// <summary>
        /// True when the controller answers and its firmware serves this function.
        /// </summary>
        public bool Supported { get; protected set; }

        /// <summary>
        /// Bits 23:16 of the H2RAM window address, from the chip's configuration.
        /// </summary>
        public ushort H2RamAddressBits { get; protected set; }

        /// <summary>
        /// Physical address of this driver's part of the window.
        /// </summary>
        public uint H2RamBaseAddress { get; protected set; }

        /// <summary>
        /// Address where that part is mapped, 0 while unmapped.
        /// </summary>
        public ulong H2RamPhysicalAddress { get; protected set; }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Takes the chip and the window; returns true when the controller answers.
        /// </summary>
        protected bool InitH2Ram(Chip chipId, ushort baseAddress, ushort gpioAddress, ushort h2ramAddressBits, byte version, int ecSpaceOffset)
        {
            if (chipId != Chip.IT8790F && chipId != Chip.IT8791E)
            {
                throw new NotSupportedException();
            }

            InitAddresses(chipId, baseAddress, gpioAddress, version);
            Supported = false;
            H2RamAddressBits = h2ramAddressBits;
            H2RamBaseAddress = (0xFF000000 | ((uint)h2ramAddressBits << 16)) + (uint)ecSpaceOffset;
            H2RamPhysicalAddress = 0;

            return CheckEnvironmentController();
        }

        /// <summary>
        /// Maps bufferSize bytes of the window, or unmaps it.
        /// </summary>
        protected void EnableShareMemory(bool bEnable, int bufferSize)
        {
            if (H2RamPhysicalAddress != 0)
            {
                NativeYccMethods.UnMapMemEx(H2RamPhysicalAddress);
                H2RamPhysicalAddress = 0;
            }

            if (bEnable)
            {
                H2RamPhysicalAddress = NativeYccMethods.MapMemEx(H2RamBaseAddress, (ulong)bufferSize);
                if (H2RamPhysicalAddress == 0)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Maps the window for the time of one access.
        /// </summary>
        protected void AccessShareMemory(int bufferSize, Action access)
        {
            try
            {
                EnableShareMemory(true, bufferSize);
                access();
            }
            finally
            {
                EnableShareMemory(false, bufferSize);
            }
        }

        protected byte ReadByteEx(int offset, out bool bOK)
        {
            bOK = H2RamPhysicalAddress != 0;

            return bOK ? Marshal.ReadByte(ToPointer(offset)) : (byte)0;
        }

        protected uint ReadUInt32Ex(int offset, out bool bOK)
        {
            bOK = H2RamPhysicalAddress != 0;

            return bOK ? (uint)Marshal.ReadInt32(ToPointer(offset)) : 0;
        }

        protected void WriteByteEx(int offset, byte value)
        {
            Marshal.WriteByte(ToPointer(offset), value);
        }

        protected void WriteUInt32Ex(int offset, uint value)
        {
            Marshal.WriteInt32(ToPointer(offset), (int)value);
        }
        #endregion

        #region Private Methods
        private IntPtr ToPointer(int offset)
        {
            if (H2RamPhysicalAddress == 0)
            {
                throw new InvalidOperationException();
            }

            return new IntPtr((long)H2RamPhysicalAddress + offset);
        }
        #endregion
    }
}
