/*
 * Holds a processor's identification as plain properties with no logic: text values for names,
 * cache sizes and CPUID-style fields, integers for core and thread counts. With no constructor,
 * every String property stays null until assigned.
 */
using System;

namespace Norrano.EnvironemntControl.Mainboard
{
    /// <summary>
    /// The processor's identification as SystemInfoControl reports it; ProcessorInfoConverter
    /// turns it to and from XML.
    /// </summary>
    public class ProcessorInfo
    {
        public String Name { get; set; }

        public String CodeName { get; set; }

        public String TDP { get; set; }

        public String Socket { get; set; }

        public String Technology { get; set; }

        public String CoreVoltage { get; set; }

        public String Specification { get; set; }

        public String Family { get; set; }

        public String Model { get; set; }

        public String Stepping { get; set; }

        public String ExtFamily { get; set; }

        public String ExtModel { get; set; }

        public String Revision { get; set; }

        public String Instrcutions { get; set; }

        public String L1DataCache { get; set; }

        public String L1Trace { get; set; }

        public String L2Cache { get; set; }

        public String L3Cache { get; set; }

        /// <summary>
        /// CoreCount and ThreadCount are the only numeric properties, so when never set they read 0
        /// rather than null.
        /// </summary>
        public Int32 CoreCount { get; set; }

        public Int32 ThreadCount { get; set; }
    }
}
