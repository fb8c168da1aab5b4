using System.Linq;
using System.Xml.Linq;

using Norrano.NativeStructure;

namespace Tests.EnvironemntControl
{
    /// <summary>
    /// Device state parts of the boards that the 008 tests run on (format: stubs/Device DeviceState).
    /// </summary>
    static class EnvBoard
    {
        /// <summary>
        /// A Haswell processor: signature 0x306C3, 4 cores, 4000 MHz at 100 MHz BCLK.
        /// </summary>
        public const string IntelCpu = "<Processor CPUID_PROCNAME='Intel(R) Core(TM) i7-4790K CPU' CPUID_CORES='4' CPUID_THREADS='4'"
            + " CPU_FREQUENCY='4000.00' BUSCLK_FREQUENCY='100.00' CPU_RATIO='40' CPUID_CODENAME='Haswell' CPUID_SOCKET='LGA1150'/>"
            + "<Cpuid Function='1' Eax='0x306C3'/>";

        public const string AmdCpu = "<Processor CPUID_PROCNAME='AMD FX-8350' CPUID_CORES='4' CPUID_THREADS='4' CPUID_EXTFAMILY='15' CPUID_EXTMODEL='2'/>"
            + "<Cpuid Function='1' Eax='0x600F20'/>";

        /// <summary>
        /// The environment controller registers: the ITE ID, tachometers 1-4 on (1500, 1000, 900 and
        /// 1350 RPM), FAN_CTL1-3 in SmartGuardian mode, TMPIN1-3 at 40, 45 and 50 degrees, seven
        /// voltages, and the first SmartGuardian curve: off 0, start 40, full 70, PWM 51, slope 3.25.
        /// </summary>
        public const string EcRegisters = "58=90 00=10 13=77 0C=10 0D=C2 18=01 0E=A3 19=02 0F=EE 1A=02 80=F4 81=01"
            + " 29=28 2A=2D 2B=32 20=64 21=A7 22=A7 23=A7 24=50 25=5A 26=6E 15=82 16=80 17=81 7F=80"
            + " 60=00 61=28 62=46 63=33 64=1A 65=03 66=00";

        /// <summary>
        /// An Intel board of the group (0 = none) with an IT8620E at 0x2E whose controller is at 0xA30;
        /// ec overrides or adds controller registers, as "index=value" hex pairs.
        /// </summary>
        public static string Board(string group, string ec = "", string cpu = IntelCpu, string chipId = "86 20")
        {
            string[] id = chipId.Split(' ');
            return cpu + "<Board Model='Z97X-UD3H' Bios='F8' Group='" + group + "'/>"
                + "<IndexPort Address='0x2E' Bank='0x07'>" + Reg("", "20=" + id[0] + " 21=" + id[1] + " 22=01")
                + Reg("4", "60=0A 61=30") + "</IndexPort>"
                + "<IndexPort Address='0xA35'>" + Reg("", (ec + " " + EcRegisters).Trim()) + "</IndexPort>";
        }

        /// <summary>
        /// The second chip of an A-group board: an IT8790F at 0x4E, its controller at 0xB30 (fans
        /// 1350 and 1125 RPM, 55 degrees, VIN5 1.2 V) and its H2RAM window at 0xFF0A0000, with
        /// firmware 1.2 and a one-slope curve for fan control 0: start 30, full 60, PWM 40, slope 2.5.
        /// </summary>
        public static readonly string SecondChip = "<IndexPort Address='0x4E' Bank='0x07'>" + Reg("", "20=87 21=90") + Reg("4", "60=0B 61=30")
            + Reg("15", "F0=0A F1=00") + "</IndexPort><IndexPort Address='0xB35'>" + Reg("", "58=90 00=10 13=70 0D=F4 18=01 0E=58 19=02 29=37 25=64")
            + "</IndexPort><Memory Address='0xFF0A0A00' Bytes='0102'/><Memory Address='0xFF0A0900' Bytes='020101" + new string('0', 58)
            + "0100001E3C2814020000'/>";

        /// <summary>
        /// Register elements from "index=value" hex pairs.
        /// </summary>
        public static string Reg(string bank, string pairs)
        {
            return string.Concat(pairs.Split(' ').Select(p => p.Split('=')).Select(p =>
                "<Reg" + (bank.Length > 0 ? " Bank='" + bank + "'" : "") + " Index='0x" + p[0] + "' Value='0x" + p[1] + "'/>"));
        }
        /// <summary>
        /// A register of the index port at address, as the state file holds it now.
        /// </summary>
        public static ulong Register(ulong address, ulong index)
        {
            return TestMachine.State.Elements("IndexPort").Where(p => DeviceState.Number(p, "Address") == address)
                .Elements("Reg").Where(r => DeviceState.Number(r, "Index") == index).Select(r => DeviceState.Number(r, "Value")).First();
        }
        /// <summary>
        /// The bytes of the memory at address, as hex, as the state file holds them now.
        /// </summary>
        public static string Memory(ulong address)
        {
            return TestMachine.State.Elements("Memory").Where(m => DeviceState.Number(m, "Address") == address).Select(m => (string)m.Attribute("Bytes")).First();
        }
        /// <summary>
        /// Deletes the Profile and Log folders that 008 keeps beside the program.
        /// </summary>
        public static void ClearProfiles()
        {
            foreach (string folder in new[] { "Profile", "Log" })
            {
                string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, folder);
                if (System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.Delete(path, true);
                }
            }
        }
    }
}
