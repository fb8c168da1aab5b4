/*
 * Stand-in for the graphics drivers' query interfaces (the discrete cards' driver libraries and the
 * integrated graphics driver): the adapters are the state's Gpu elements (see DeviceState), in file
 * order, with the clocks they run at now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace Norrano.GraphicsCard.Common.Protocols
{
    /// <summary>
    /// One graphics adapter; the clocks are in MHz.
    /// </summary>
    public class GraphicsAdapter
    {
        public String Vendor { get; set; }
        public String ProductName { get; set; }
        public UInt32 EngineClock { get; set; }
        public UInt32 MemoryClock { get; set; }
    }

    public static class GraphicsDriver
    {
        /// <summary>
        /// The adapters whose Vendor is the given one (Nvidia, Amd or Intel), ignoring case.
        /// </summary>
        public static List<GraphicsAdapter> GetAdapters(String vendor)
        {
            return DeviceState.Root.Elements("Gpu")
                              .Where(e => String.Compare(DeviceState.Text(e, "Vendor"), vendor, true) == 0)
                              .Select(e => new GraphicsAdapter
                              {
                                  Vendor = DeviceState.Text(e, "Vendor"),
                                  ProductName = DeviceState.Text(e, "Name"),
                                  EngineClock = (UInt32)DeviceState.Number(e, "EngineClock"),
                                  MemoryClock = (UInt32)DeviceState.Number(e, "MemoryClock")
                              }).ToList();
        }
    }
}
