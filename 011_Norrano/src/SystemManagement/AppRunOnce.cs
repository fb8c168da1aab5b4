using System;

using Microsoft.Win32;

using Norrano.WinRegistry;

namespace Norrano.SystemManagement
{
    /// <summary>
    /// Registers a program to run once at the next logon, under HKLM ...\CurrentVersion\RunOnce.
    /// </summary>
    public class AppRunOnce
    {
        private const String REG_SUBKEY_RUNONCE = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";

        public void Write(String valueName, String filePath)
        {
            RegistryKeyHandle registry = new RegistryKeyHandle();
            registry.WriteStringValue(RegistryHive.LocalMachine, REG_SUBKEY_RUNONCE, valueName, filePath);
        }
    }
}
