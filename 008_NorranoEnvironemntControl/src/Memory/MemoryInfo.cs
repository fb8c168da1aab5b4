using System;
using System.Collections.Generic;

namespace Norrano.EnvironemntControl.Memory
{
    /// <summary>
    /// The DRAM type of a module, as coded in byte 2 of its SPD.
    /// </summary>
    public enum MODULE_TYPE
    {
        Unknown = 0x00,
        SDRAM = 0x04,
        DDR2SDRAM = 0x08,
        DDR3SDRAM = 0x0B,
        DDR4SDRAM = 0x0C
    }

    /// <summary>
    /// What the SPD of one memory module tells; spddump.exe writes one MemoryInfo element per slot.
    /// </summary>
    public class MemoryInfo
    {
        /// <summary>
        /// Initializes a new instance of the MemoryInfo class.
        /// </summary>
        public MemoryInfo()
        {
            Title = String.Empty;
            Type = String.Empty;
            Capacity = String.Empty;
            MaxFrequency = String.Empty;
            Manufacture = String.Empty;
            Date = String.Empty;
            Module_Type = MODULE_TYPE.Unknown;
        }

        /// <summary>
        /// The slot name, e.g. "DIMM 1".
        /// </summary>
        public String Title { get; set; }

        public String Type { get; set; }

        public String Capacity { get; set; }

        public String MaxFrequency { get; set; }

        public String Manufacture { get; set; }

        public String Date { get; set; }

        public MODULE_TYPE Module_Type { get; set; }
    }

    /// <summary>
    /// The memory modules of the board, one entry per filled slot.
    /// </summary>
    public class MemoryInfoCollection : List<MemoryInfo>
    {
        /// <summary>
        /// Drops the slots for which no module was read.
        /// </summary>
        public void RemoveNullitem()
        {
            this.RemoveAll(item => item == null);
        }
    }
}
