/*
 * Pins the current process to chosen processors through the kernel32 affinity calls and can put
 * back the mask it found at construction. The constructor records the process and system masks.
 * SetProcessToOneOfProcessors and SetProcessAffinityMask apply new masks, and
 * RestoreProcessAffinityMask reapplies the recorded one, as the finalizer does for an object
 * that was never restored. Masks are held as 32-bit values, so only processors 0 to 31 can be
 * expressed.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Microsoft.Win32;

using Norrano.NativeAPI;
using Norrano.NativeStructure;

namespace Norrano.EnvironemntControl.Processor
{
    class ProcessorAffinity
    {
        /// <summary>
        /// Captured once in the constructor and never updated, so a restore always returns to the
        /// startup mask, even after several changes.
        /// </summary>
        private UInt32 m_orgProcessAffinityMask;
        private UInt32 m_orgSystemAffinityMask;    

        /// <summary>
        /// Constructor/Destructor
        /// </summary>
        public ProcessorAffinity()
        {
            m_orgProcessAffinityMask = 0;
            m_orgSystemAffinityMask = 0;
            try
            {
                // A failure here escapes the constructor as a Win32Exception.
                RetrieveProcessAffinityMask(out m_orgProcessAffinityMask, out m_orgSystemAffinityMask);
            }
            catch (Exception)
            {
                throw;
            }
        }

        ~ProcessorAffinity()
        {
            RestoreProcessAffinityMask();
        }



        public void SetProcessToOneOfProcessors(int processorIndex)
        {
            UInt32 dwProcAffinityMask = 1;

            // Index 0 and negative indexes both keep mask 1, which is processor 0. Index 3 gives
            // 1u << 3 = 8, binary 1000, which is processor 3. C# uses only the low five bits of a
            // uint shift count, so index 35 also yields 8.
            if (processorIndex > 0)
            {
                dwProcAffinityMask = 1u << processorIndex;
            }

            try
            {
                UpdateProcessAffinityMask(dwProcAffinityMask);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each set bit allows one processor; for example, 0x5 allows processors 0 and 2. A zero
        /// mask is rejected with ArgumentException.
        /// </summary>
        public void SetProcessAffinityMask(UInt32 processAffinityMask)
        {
            try
            {
                UpdateProcessAffinityMask(processAffinityMask);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the live masks, unlike the Original properties, which hold the startup values.
        /// </summary>
        public void GetProcessAffinityMask(out UInt32 pProcessAffinityMask, out UInt32 pSystemAffinityMask)
        {
            pProcessAffinityMask = 0;
            pSystemAffinityMask = 0;

            try
            {
                RetrieveProcessAffinityMask(out pProcessAffinityMask, out pSystemAffinityMask);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restore process affinity mask to default
        /// </summary>
        public void RestoreProcessAffinityMask()
        {
            try
            {
                // Reapplies the mask recorded at construction; once restored, the finalizer no
                // longer runs, so it cannot reset a mask that a later caller has set.
                UpdateProcessAffinityMask(this.OriginalProcessAffinityMask);
                GC.SuppressFinalize(this);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// The original process affinity mask.
        /// </summary>
        public UInt32 OriginalProcessAffinityMask
        {
            get
            {
                return m_orgProcessAffinityMask;
            }
        }
        
        public UInt32 OriginalSystemAffinityMask
        {
            get
            {
                return m_orgSystemAffinityMask;
            }
        }
        #region " Private functions "
        private void RetrieveProcessAffinityMask(out UInt32 pProcessAffinityMask, out UInt32 pSystemAffinityMask)
        {
            pProcessAffinityMask = 0;
            pSystemAffinityMask = 0;

            // Both masks are seeded with 1; the native call overwrites them on success.
            UIntPtr ProcessAffinityMask = new UIntPtr(1);
            UIntPtr SystemAffinityMask = new UIntPtr(1);
            IntPtr hProcessHandle = Process.GetCurrentProcess().Handle;

            try
            {
                // On failure, the Win32 error code is written to the console and raised as a
                // Win32Exception.
                if (true != NativeKernel32Api.GetProcessAffinityMask(
                                                        hProcessHandle,
                                                        ref ProcessAffinityMask,
                                                        ref SystemAffinityMask))
                {
                    int nError = Marshal.GetLastWin32Error();

                    Console.WriteLine("The last Win32 Error was: " + nError);

                    //This call is failed
                    throw new Win32Exception(nError,
                                                        "Error");
                }

                // Both masks are narrowed to 32 bits to match the fields and the public
                // signatures.
                pProcessAffinityMask = unchecked((UInt32)ProcessAffinityMask.ToUInt64());
                pSystemAffinityMask = unchecked((UInt32)SystemAffinityMask.ToUInt64());
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void UpdateProcessAffinityMask(UInt32 processAffinityMask)
        {
            // An empty mask would allow no processor, so it is refused before the native call is
            // made.
            if (processAffinityMask == 0)
            {
                throw new ArgumentException();
            }

            IntPtr hProcess = Process.GetCurrentProcess().Handle;
            UIntPtr dwProcAffinityMask = new UIntPtr(processAffinityMask);

            try
            {
                if (true != NativeKernel32Api.SetProcessAffinityMask(
                                                    hProcess,
                                                    dwProcAffinityMask))
                {
                    int nError = Marshal.GetLastWin32Error();

                    Console.WriteLine("The last Win32 Error was: " + nError);

                    //This call is failed
                    throw new Win32Exception(nError,
                                                        "Error");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
