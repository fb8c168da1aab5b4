/*
 * Starts, stops and checks the hotkey helper process through an AppProcess built for its
 * executable name. Start launches it only when it is not already running, and Stop kills it only
 * when it is running. Each method does nothing, or reports false, when the process wrapper is
 * null.
 */
namespace EasyTune.Utilities
{
    /// <summary>
    /// Management hotkey AP. 
    /// </summary>
    class HotkeyDaemonProcessManagement
    {
        #region Constant values

        const string STR_DAEMON_EXE     = "EasyTuneHotkeyd.exe";
        const string STR_DAEMON_NAME    = "EasyTuneHotkeyd";

        #endregion

        #region Members
        Norrano.SystemManagement.AppProcess m_appProcess = null;
        #endregion

        #region Constructors

        public HotkeyDaemonProcessManagement()
        {
            // The wrapper is created once here and reused by every method.
            m_appProcess = new Norrano.SystemManagement.AppProcess(STR_DAEMON_EXE);
        }

        #endregion Constructors
        
        #region Functions

        public void Start()
        {
            if (m_appProcess == null)
            {
                return;
            }

            // Prevents launching a second instance when the daemon is already running.
            if (m_appProcess.IsProcessExist())
            {
                return;
            }

            m_appProcess.Start();
        }
        public void Stop()
        {
            if (m_appProcess == null)
            {
                return;
            }

            // Skips Kill when no process exists.
            if (!m_appProcess.IsProcessExist())
            {
                return;
            }

            m_appProcess.Kill();
        }
        public bool IsProcessExist()
        {
            if (m_appProcess == null)
            {
                return false;
            }

            return m_appProcess.IsProcessExist();
        }
        #endregion
    }
}
