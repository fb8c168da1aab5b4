using System;
using System.Diagnostics;
using System.IO;

namespace Norrano.SystemManagement
{
    /// <summary>
    /// Starts a program by its path, and finds or ends its running processes: the one it started,
    /// else every process of the program's name.
    /// </summary>
    public class AppProcess
    {
        #region FIELD VARS
        private Process m_process;
        #endregion

        #region CONSTRUCTORS
        public AppProcess()
        {
            this.FilePath = String.Empty;
            this.Arguments = String.Empty;
        }

        public AppProcess(String filePath)
            : this()
        {
            Initialize(filePath);
        }
        #endregion

        #region PROPERTIES
        public String FilePath { get; protected set; }

        public String Arguments { get; set; }

        public Boolean Exists
        {
            get { return File.Exists(this.FilePath); }
        }
        #endregion

        #region PUBLIC METHODS
        public void Initialize(String filePath)
        {
            this.FilePath = filePath;
        }

        /// <summary>
        /// Starts the program in its own folder; throws when it cannot be started.
        /// </summary>
        public void Start()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(this.FilePath, this.Arguments);
            startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(this.FilePath));
            m_process = Process.Start(startInfo);
        }

        public Boolean IsProcessExist()
        {
            if (m_process != null)
            {
                return !m_process.HasExited;
            }

            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(this.FilePath)).Length > 0;
        }

        public void Kill()
        {
            Process[] processes = (m_process != null) ? new Process[] { m_process } : Process.GetProcessesByName(Path.GetFileNameWithoutExtension(this.FilePath));
            foreach (Process process in processes)
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
        }
        #endregion
    }
}
