/*
 * Drives an SMBus host controller through I/O ports at IoPort plus fixed offsets, reading or
 * writing a byte or a 16-bit word at a register of a slave device. A helper also packs a PCI bus,
 * device, function and register into a configuration address. Each transfer calls CheckBusy and
 * writes the two address bytes to offsets 4 and 3. It then writes 0xFF to offset 0, loads offset
 * 5, writes a command byte to offset 2, sleeps 10 ms and calls CheckBusy again before it reads
 * offset 5. Writes check themselves by reading the same register back.
 */
using System;
using System.Threading;

using Norrano.NativeAPI;

namespace Norrano.EnvironemntControl.BusProtocol
{
    internal static class PciFunctionAddress
    {
        /// <summary>
        /// Masks the device to 5 bits, the function to 3 bits and the register to 8 bits, leaves
        /// the bus unmasked and sets bit 31. For example, bus 0, device 31, function 3 and register
        /// 0x40 give 0x8000FB40.
        /// </summary>
        public static uint ToAddress(uint busNumber, uint deviceNumber, uint functionNumber, uint registerOffset)
        {
             return (busNumber << 16) | ((deviceNumber & 0x1F) << 11) | ((functionNumber & 0x07) << 8) | (registerOffset & 0xff) | 0x80000000;
        }
    }

    internal class SMBusCommand
    {
        /// <summary>
        /// With an IoPort of zero, every transfer returns 0 or false without touching the ports.
        /// </summary>
        public SMBusCommand()
        {
            this.IoPort = 0u;
        }

        public SMBusCommand(uint ioPort)
        {
            this.IoPort = ioPort;
        }

        public uint IoPort { get; set; }

        /// <summary>
        /// Returns 0 when IoPort is zero or when the host is still busy before or after the
        /// transfer, so a failure looks the same as a register that really holds 0. Convert.ToByte
        /// throws OverflowException for values above 255.
        /// </summary>
        public Byte ReadByte(uint address, uint deviceIndex)
        {
            Byte btRet = 0x0;
            Byte bySMBusRegAddr = 0x0;
            Byte bySMBusSlvAddr = 0x0;

            try
            {
                if (this.IoPort == 0x0)
                {
                    return btRet;
                }

                if (this.CheckBusy())
                {
                    return btRet;
                }

                bySMBusRegAddr = Convert.ToByte(address);
                // The read path sends the address plus one to IoPort+4, while writes send it
                // unchanged; for example, 0x5C is sent as 0x5D here. An address of 0xFF wraps to
                // 0x00.
                bySMBusRegAddr++;
                bySMBusSlvAddr = Convert.ToByte(deviceIndex);
                NativeYccMethods.gb_outp(this.IoPort + 4, bySMBusRegAddr);
                NativeYccMethods.gb_outp(this.IoPort + 3, bySMBusSlvAddr);
                NativeYccMethods.gb_outp(this.IoPort + 0, 0xff);	// clear status
                NativeYccMethods.gb_outp(this.IoPort + 5, 0xff);
                //port_cfg = 0x48
                NativeYccMethods.gb_outp(this.IoPort + 2, 0x48);

                // A fixed wait for the transfer to finish; CheckBusy itself spins without
                // sleeping.
                Thread.Sleep(10);

                if (this.CheckBusy())
                {
                    return btRet;
                }

                btRet = NativeYccMethods.gb_inp(this.IoPort + 5);
            }
            catch
            {
                throw;
            }

            return btRet;
        }

        /// <summary>
        /// Returns true only when the byte read back through ReadByte equals newValue. False covers
        /// a zero IoPort, a host that is still busy, and a mismatch.
        /// </summary>
        public Boolean WriteByte(uint address, uint deviceIndex, Byte newValue)
        {
            Boolean blnRet = false;
            Byte bySMBusRegAddr = 0x0;
            Byte bySMBusSlvAddr = 0x0;
            Byte _newValue = 0x0;

            try
            {
                if (this.IoPort == 0x0)
                {
                    return blnRet;
                }

                if (this.CheckBusy())
                {
                    return blnRet;
                }

                bySMBusRegAddr = Convert.ToByte(address);
                bySMBusSlvAddr = Convert.ToByte(deviceIndex);

                _newValue = newValue;
                NativeYccMethods.gb_outp(this.IoPort + 4, bySMBusRegAddr);
                NativeYccMethods.gb_outp(this.IoPort + 3, bySMBusSlvAddr);
                NativeYccMethods.gb_outp(this.IoPort + 0, 0xff);	// clear status
                NativeYccMethods.gb_outp(this.IoPort + 5, _newValue);
                NativeYccMethods.gb_outp(this.IoPort + 2, 0x48);
                Thread.Sleep(10);

                if (this.CheckBusy())
                {
                    return blnRet;
                }

                // Passes the address without the increment, so ReadByte adds one itself and
                // addresses the device the same way every read does.
                Byte bytOut = this.ReadByte(bySMBusRegAddr, bySMBusSlvAddr);

                blnRet = (bytOut == _newValue);
            }
            catch
            {
                throw;
            }

            return blnRet;
        }

        /// <summary>
        /// Follows the same sequence as ReadByte, but with command byte 0x4C and a 16-bit read from
        /// IoPort+5; failures return 0.
        /// </summary>
        public UInt16 ReadWord(uint address, uint deviceIndex)
        {
            UInt16 wtRet = 0x0;
            Byte bySMBusRegAddr = 0x0;
            Byte bySMBusSlvAddr = 0x0;

            try
            {
                if (this.IoPort == 0x0)
                {
                    return wtRet;
                }

                if (this.CheckBusy())
                {
                    return wtRet;
                }

                bySMBusRegAddr = Convert.ToByte(address);
                bySMBusRegAddr++;
                bySMBusSlvAddr = Convert.ToByte(deviceIndex);
                NativeYccMethods.gb_outp(this.IoPort + 4, bySMBusRegAddr);
                NativeYccMethods.gb_outp(this.IoPort + 3, bySMBusSlvAddr);
                NativeYccMethods.gb_outp(this.IoPort + 0, 0xff);
                NativeYccMethods.gb_outp(this.IoPort + 5, 0xff);
                NativeYccMethods.gb_outp(this.IoPort + 2, 0x4c);

                Thread.Sleep(10);

                if (this.CheckBusy())
                {
                    return wtRet;
                }

                wtRet = NativeYccMethods.gb_inpw(this.IoPort + 5);
            }
            catch
            {
                throw;
            }

            return wtRet;
        }

        /// <summary>
        /// Writes the word with a 16-bit port write and confirms it through ReadWord, which again
        /// adds one to the address byte.
        /// </summary>
        public Boolean WriteWord(uint address, uint deviceIndex, UInt16 newValue)
        {
            Boolean blnRet = false;
            Byte bySMBusRegAddr = 0x0;
            Byte bySMBusSlvAddr = 0x0;
            UInt16 _newValue = 0x0;

            try
            {
                if (this.IoPort == 0x0)
                {
                    return blnRet;
                }

                if (this.CheckBusy())
                {
                    return blnRet;
                }

                bySMBusRegAddr = Convert.ToByte(address);
                bySMBusSlvAddr = Convert.ToByte(deviceIndex);

                _newValue = newValue;
                NativeYccMethods.gb_outp(this.IoPort + 4, bySMBusRegAddr);
                NativeYccMethods.gb_outp(this.IoPort + 3, bySMBusSlvAddr);
                NativeYccMethods.gb_outp(this.IoPort + 0, 0xff);	// clear status
                NativeYccMethods.gb_outpw(this.IoPort + 5, _newValue);
                NativeYccMethods.gb_outp(this.IoPort + 2, 0x4c);

                Thread.Sleep(10);

                if (this.CheckBusy())
                {
                    return blnRet;
                }

                UInt16 wtOut = 0x0;

                wtOut = this.ReadWord(bySMBusRegAddr, bySMBusSlvAddr);

                blnRet = (wtOut == _newValue);
            }
            catch
            {
                throw;
            }

            return blnRet;
        }

        /// <summary>
        /// Returns false as soon as bit 0 of IoPort reads clear, and true when the host is still
        /// busy after the poll budget runs out. Each poll first writes 0x1 back to IoPort. The
        /// limit is a count of polls, not a time, because the loop has no delay.
        /// </summary>
        private Boolean CheckBusy()
        {
            Boolean blnRet = false; 
            int Timeout = 400;

            try
            {
                NativeYccMethods.gb_outp(this.IoPort, 0x1);

                while ((NativeYccMethods.gb_inp(this.IoPort) & 0x1) != 0x0)    /* host busy ? */
                {
                    NativeYccMethods.gb_outp(this.IoPort, 0x1);

                    // The decrement comes before the test, so the loop body runs at most 400 times
                    // before it gives up.
                    if ((Timeout = Timeout - 1) == 0)
                    {
                        blnRet = true;

                        break;
                    }
                }
            }
            catch
            {
                throw;
            }

            return blnRet;
        }
    }
}
