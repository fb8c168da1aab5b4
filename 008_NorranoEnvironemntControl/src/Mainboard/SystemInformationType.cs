/*
 * Enumerates four system information categories, clock, processor, motherboard and memory,
 * numbered 0 to 3.
 */
using System;
using System.Management;
using System.Management.Instrumentation;
using Microsoft.Win32;

namespace Norrano.EnvironemntControl.Mainboard
{
    public enum SystemInformationType
    {
        Clock = 0,
        Processor = 1,
        Motherboard= 2,
        Memory = 3
    }
}
