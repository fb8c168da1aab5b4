using System;
using System.IO;

namespace Norrano.SystemManagement
{
    /// <summary>
    /// The folder of the running program, and the process's current directory.
    /// </summary>
    public class WorkingDirectory
    {
        /// <summary>
        /// bChange2ExeDirectory makes the program's folder the current directory at once.
        /// </summary>
        public WorkingDirectory(Boolean bChange2ExeDirectory)
        {
            if (bChange2ExeDirectory)
            {
                Change2ExeDirectory();
            }
        }

        public String ExeDirectory
        {
            get { return RetrieveExeDirectory(); }
        }

        public void Change2ExeDirectory()
        {
            Directory.SetCurrentDirectory(ExeDirectory);
        }

        /// <summary>
        /// The program's folder when bExeDirectory is set, else the current directory.
        /// </summary>
        public static String GetCurrentDirectory(Boolean bExeDirectory)
        {
            return bExeDirectory ? RetrieveExeDirectory() : Directory.GetCurrentDirectory();
        }

        private static String RetrieveExeDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
