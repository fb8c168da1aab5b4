/*
 * Watches one directory, without subdirectories, for files matching a name filter and forwards
 * each Created or Changed notification through FileChanged. The constructors build and start a
 * FileSystemWatcher at once. If the watcher reports an error, a new one is built from the stored
 * WatchFilePath and FilterString. Dispose turns events off and releases the watcher. Deletions and
 * renames are not forwarded.
 */
using System;
using System.IO;

namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    /// <summary>
    /// 監控檔案異動
    /// </summary>
    /// <remarks>
    /// detection that the change of log file
    /// </remarks>
    public class MonitorLogRecordFileChange : IDisposable
    {   
        /// <summary>
        /// Event of File change notity handle
        /// </summary>
        public event FileSystemEventHandler FileChanged;

        /// <summary>
        /// Replaced by a new instance each time InitFileSystemWatcher runs, including after an
        /// Error event, and null after Dispose.
        /// </summary>
        private FileSystemWatcher m_fileWatcher;

        /// <summary>
        /// The path of wait for monitor file change
        /// </summary>
        public string WatchFilePath
        {
            get;
            protected set;
        }

        /// <summary>
        /// String of filter for filename with extension
        /// </summary>
        public string FilterString
        {
            get;
            protected set;
        }

        /// <summary>
        /// Initial class of MonitorRecord
        /// </summary>
        /// <remarks>
        /// 監控檔案異動類別的建構式
        /// </remarks>
        public MonitorLogRecordFileChange()
        {
            // Defaults to the application's base directory and every file name.
            InitObjects(AppDomain.CurrentDomain.BaseDirectory, "*.*");
        }

        /// <summary>
        /// Initial class of MonitorRecord with preset value
        /// </summary>
        /// <param name="watchFilePath">The path of wait for monitor file change</param>
        /// <param name="filterString">String of filter for filename with extension</param>
        public MonitorLogRecordFileChange(string watchFilePath, string filterString)
        {
            // An empty path or filter creates no watcher, so FileChanged never fires. A null
            // argument throws NullReferenceException at the Length check.
            InitObjects(watchFilePath, filterString);
        }        

        /// <summary>
        /// Dispose for destructor to free the resources
        /// </summary>
		/// <remarks>
		/// IDisposable interface
		/// </remarks>	
        public void Dispose()
        {            
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose memory all unmanaged resourcess
        /// </summary>
        /// <param name="disposing"></param>
		/// <remarks>
		/// 釋放記憶體
		/// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // m_fileWatcher is set to null, so a second Dispose does nothing. The false path has
            // no work because the class has no finalizer.
            if (disposing == true && m_fileWatcher != null)
            {
                // Raising is turned off first so no handler starts while the watcher is being
                // disposed.
                m_fileWatcher.EnableRaisingEvents = false;
                m_fileWatcher.Dispose();
                m_fileWatcher = null;
            }
        }

        /// <summary>
        /// Initial monitor record with preset value
        /// </summary>
        /// <param name="watchFilePath">The path of wait for monitor file change</param>
        /// <param name="filterString">String of filter for filename with extension</param>
        /// <remarks>
        /// 監控檔案異動類別的建構式
        /// </remarks>
        private void InitObjects(string watchFilePath, string filterString)
        {
            // Attendancd controller for file system
            InitFileSystemWatcher(watchFilePath, filterString);
        }

        /// <summary>
        /// 初始化檔案監控物件
        /// </summary>
		/// <remarks>
		/// 初始化檔案監控物件
		/// </remarks>
        private void InitFileSystemWatcher()
        {
            // Reuses the values stored by the last successful InitFileSystemWatcher(string,
            // string).
            InitFileSystemWatcher(this.WatchFilePath, this.FilterString);
        }

        /// <summary>
        /// Initial object member attributes
        /// </summary>
        /// <param name="watchFilePath">The path of wait for monitor file change</param>
        /// <param name="filterString">String of filter for filename with extension</param>
        /// <remarks>
        /// 初始化檔案監控物件
        /// </remarks>
        private void InitFileSystemWatcher(string watchFilePath, string filterString)
        {
            if (watchFilePath.Length == 0
             || filterString.Length == 0)
            {
                return;
            }

            // Path and filter are stored before the watcher is built so the Error handler can
            // rebuild with the same values. The FileSystemWatcher constructor throws
            // ArgumentException if the directory does not exist.
            WatchFilePath    = watchFilePath;
            FilterString     = filterString;

            // Release the previous watcher, if any, before building its replacement.
            if (m_fileWatcher != null)
            {
                m_fileWatcher.EnableRaisingEvents = false;
                m_fileWatcher.Error   -= new System.IO.ErrorEventHandler(FileWatcher_Error);
                m_fileWatcher.Changed -= new FileSystemEventHandler(FileWatcher_OnDirectoryChanged);
                m_fileWatcher.Created -= new FileSystemEventHandler(FileWatcher_OnDirectoryChanged);
                m_fileWatcher.Dispose();
                m_fileWatcher = null;
            }

            m_fileWatcher    = new FileSystemWatcher(WatchFilePath);

            // LastAccess and Security changes also raise Changed, so a file that is only read, or
            // whose permissions change, is still forwarded as a change.
            m_fileWatcher.NotifyFilter = NotifyFilters.LastWrite
                                        | NotifyFilters.LastAccess
                                        | NotifyFilters.CreationTime
                                        | NotifyFilters.Security;

            m_fileWatcher.IncludeSubdirectories = false; // ex. filterString = "*.txt"
            m_fileWatcher.Filter                = filterString;

            // Add event handlers
            m_fileWatcher.Error     += new System.IO.ErrorEventHandler(FileWatcher_Error);
            // Created and Changed share one handler, so subscribers can tell them apart only
            // through e.ChangeType.
            m_fileWatcher.Changed   += new FileSystemEventHandler(FileWatcher_OnDirectoryChanged);
            m_fileWatcher.Created   += new FileSystemEventHandler(FileWatcher_OnDirectoryChanged);
            
            // Start watching ...
            m_fileWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Handler of File change watcher for Error event
        /// </summary>
        /// <param name="sender">FileSystemWatcher object</param>
        /// <param name="e">File change watcher Error event</param>
		/// <remarks>
		/// 監控檔案物件對於快取不足事件的處理器
		/// </remarks>
        private void FileWatcher_Error(object sender, ErrorEventArgs e)
        {
            // The watcher raises Error, for example, when its internal buffer overflows. A fresh
            // watcher is started from the stored path and filter, and changes during the gap are
            // not reported.
            InitFileSystemWatcher();
        }     
        
        /// <summary>
        /// Event of Watcher change File in Directory;
        /// </summary>
        /// <param name="source">watcher object</param>
        /// <param name="e">watcher event</param>
        private void FileWatcher_OnDirectoryChanged(object source, FileSystemEventArgs e)
        {
            if (FileChanged == null)
            {
                return;
            }

            // Runs on a thread-pool thread of the watcher, and source is the FileSystemWatcher
            // rather than this object.
            FileChanged( source, e);
        }
    }
}
