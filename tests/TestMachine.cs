using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

using Microsoft.Win32;

using Norrano.NativeStructure;

namespace Tests
{
    /// <summary>
    /// The machine of a test: a device state file in a new temp folder, which NORRANO_DEVICE_STATE
    /// points the device stand-in at, and no HKLM\SOFTWARE\NORRANO key. Mono keeps the registry of
    /// a test run, and of the programs it starts, in a temp folder of its own.
    /// </summary>
    public static class TestMachine
    {
        static TestMachine()
        {
            string registry = Path.Combine(Path.GetTempPath(), "easytune-registry-" + Process.GetCurrentProcess().Id);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

        /// <summary>
        /// Writes &lt;DeviceState&gt;stateXml&lt;/DeviceState&gt; (format: stubs/Device DeviceState),
        /// points the stand-in at it and deletes the NORRANO key. Returns the state file's path.
        /// </summary>
        public static string Start(string stateXml)
        {
            string folder = Path.Combine(Path.GetTempPath(), "easytune-" + Guid.NewGuid().ToString("N"));
            string path = Path.Combine(folder, "device-state.xml");

            Directory.CreateDirectory(folder);
            File.WriteAllText(path, "<DeviceState>" + stateXml + "</DeviceState>");
            Environment.SetEnvironmentVariable(DeviceState.STR_ENV_STATE_FILE, path);
            ClearRegistry();
            return path;
        }

        public static void ClearRegistry()
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                baseKey.DeleteSubKeyTree(@"SOFTWARE\NORRANO", false);
            }
        }

        /// <summary>
        /// The state file as the programs left it.
        /// </summary>
        public static XElement State
        {
            get { return XElement.Load(DeviceState.FilePath); }
        }
    }
}
