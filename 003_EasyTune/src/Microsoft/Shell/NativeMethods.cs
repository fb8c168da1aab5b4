/*
 * Splits a command-line string into arguments using the shell's CommandLineToArgvW. It copies each
 * native wide-string pointer in the returned array into a managed string array. The native block
 * is released with LocalFree in a finally block, so the release also runs when copying throws. A
 * message-handler delegate is declared alongside.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace Microsoft.Shell
{
    /// <summary>Provides access to native methods.</summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        #region DllImport
        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", SetLastError = false, CharSet = CharSet.Unicode, PreserveSig = true)]
        static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] String cmdLine, out Int32 numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        static extern IntPtr _LocalFree(IntPtr hMem);
        #endregion


        public static String[] CommandLineToArgvW(String cmdLine)
        {
            IntPtr argv = IntPtr.Zero;


            try
            {
                Int32 argc = 0;


                argv = _CommandLineToArgvW(cmdLine, out argc);


                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }


                var args = new String[argc];

                for (var i = 0; i < args.Length; i++)
                {
                    // Element i of the native pointer array starts i pointer-widths in, so in a
                    // 64-bit process the third argument (i = 2) is read at offset 16.
                    IntPtr p = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));

                    args[i] = Marshal.PtrToStringUni(p);
                }


                return args;
            }
            finally
            {
                _LocalFree(argv);
            }
        }

        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out Boolean handled);
    }
}
