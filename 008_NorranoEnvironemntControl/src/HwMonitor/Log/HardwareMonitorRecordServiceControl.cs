/*
 * Wraps a ServiceController for the Windows service named by STR_NAME_SERVICE, offering start,
 * stop, pause, continue, status and install checks. The controller is created once in the
 * constructor, and Start, Stop and Status refresh its cached state before reading it. Start and
 * Stop wait up to VAL_TIMEOUT_WAIT_FOR_STATUS seconds and swallow errors from the request itself,
 * while Pause and Continue poll once a second for the same number of tries and let exceptions
 * reach the caller.
 */
namespace Norrano.EnvironemntControl.HwMonitor.Log
{
    using System;
    using System.ServiceProcess;
    using System.Threading;


    /// <summary>
    /// This class encapsulate the service control for Norrano.EnvironmentControl.HardwareMonitor.dll service.
    /// </summary>
    public class HardwareMonitorRecordServiceControl
    {
        #region Member Variables

        // The Norrano.EnvironmentControl.HardwareMonitor.dll service name
        private const string STR_NAME_SERVICE = "HwmRecordService";

        // Wait service status change timeout in second unit.
        private const int VAL_TIMEOUT_WAIT_FOR_STATUS = 3;

        // The service controller object
        private ServiceController m_serviceMgr;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// The controller is bound to the name set here; changing ServiceName later through the
        /// protected setter does not retarget it, because InitObjects only creates a controller
        /// when none exists.
        /// </summary>
        public HardwareMonitorRecordServiceControl()
        {
            this.ServiceName = STR_NAME_SERVICE;
            this.InitObjects(this.ServiceName);
        }
        #endregion

        #region Public Properties

        public string ServiceName
        {
            get;
            protected set;
        }
        /// <summary>
        /// Refresh is needed because ServiceController caches Status; with no controller, Stopped
        /// is reported, and for a service that is not installed the read throws.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {

                if (this.m_serviceMgr == null)
                {
                    return ServiceControllerStatus.Stopped;
                }

                this.m_serviceMgr.Refresh();

                return this.m_serviceMgr.Status;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Start service.
        /// </summary>
        public void Start()
        {
            if (this.m_serviceMgr == null)
            {
                return;
            }

            this.m_serviceMgr.Refresh();
            // Only a Stopped service is started, so calling Start on a running, paused or pending
            // service does nothing. The Refresh and status read sit outside the try, so their
            // exceptions reach the caller; IsInstall can be checked first.
            if (this.m_serviceMgr.Status != ServiceControllerStatus.Stopped)
            {
                return;
            }

            try
            {
                this.m_serviceMgr.Start();
                // If Running is not reached within 3 seconds, WaitForStatus throws, and the empty
                // catch swallows that along with any failure from Start, so the caller sees no
                // error and should read Status to confirm.
                this.m_serviceMgr.WaitForStatus(ServiceControllerStatus.Running,
                                              TimeSpan.FromSeconds(VAL_TIMEOUT_WAIT_FOR_STATUS));

                Console.WriteLine("The {0} service status is now set to {1}.",
                    this.ServiceName, this.m_serviceMgr.Status.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stop service.
        /// </summary>
        public void Stop()
        {
            if (this.m_serviceMgr == null)
            {
                return;
            }

            this.m_serviceMgr.Refresh();
            // Any state other than Stopped, including paused or pending, leads to a stop request.
            if (this.m_serviceMgr.Status == ServiceControllerStatus.Stopped)
            {
                return;
            }

            try
            {
                this.m_serviceMgr.Stop();
                this.m_serviceMgr.Refresh();

                this.m_serviceMgr.WaitForStatus(ServiceControllerStatus.Stopped,
                    TimeSpan.FromSeconds(VAL_TIMEOUT_WAIT_FOR_STATUS));

                Console.WriteLine("The {0} service status is now set to {1}.",
                    this.ServiceName, this.m_serviceMgr.Status.ToString());
            }
            catch
            {
            }

        }
        public void Continue()
        {
            if (this.m_serviceMgr == null)
            {
                return;
            }

            if (this.m_serviceMgr.CanPauseAndContinue == false)
            {
                return;
            }
            this.m_serviceMgr.Continue();
            int waited = 0;
            // Polls at most three times, one second apart, so the call returns after about three
            // seconds even if the service is still Paused; nothing in this method catches
            // exceptions.
            while (this.m_serviceMgr.Status == ServiceControllerStatus.Paused
                   && waited < VAL_TIMEOUT_WAIT_FOR_STATUS)
            {
                Thread.Sleep(1000);
                this.m_serviceMgr.Refresh();
                waited++;
            }

            Console.WriteLine("Status = {0}", this.m_serviceMgr.Status);
        }

        public void Pause()
        {
            if (this.m_serviceMgr == null)
            {
                return;
            }

            if (this.m_serviceMgr.CanPauseAndContinue == false)
            {
                return;
            }
            this.m_serviceMgr.Pause();
            int waited = 0;
            // Waits the same way until Paused; Pause is requested without first checking the
            // current state.
            while (this.m_serviceMgr.Status != ServiceControllerStatus.Paused
                   && waited < VAL_TIMEOUT_WAIT_FOR_STATUS)
            {
                Thread.Sleep(1000);
                this.m_serviceMgr.Refresh();
                waited++;
            }
            Console.WriteLine("Status = {0}", this.m_serviceMgr.Status);
        }

        /// <summary>
        /// Indicate service has installed or not.
        /// </summary>
        /// <returns>The service is existing or not.</returns>
        public bool IsInstall()
        {
            bool bValue = false;

            if (this.m_serviceMgr == null)
            {
                return false;
            }

            try
            {
                // Reading Status makes the controller query the service; any exception, such as
                // for a missing service, counts as not installed.
                ServiceControllerStatus s = this.m_serviceMgr.Status;

                bValue = true;
            }
            catch
            {
                bValue = false;
            }

            return bValue;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize service controller.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        private void InitObjects(string serviceName)
        {
            // The constructor's call always finds the field null, so the controller is created
            // exactly once.
            if (this.m_serviceMgr == null)
            {
                this.m_serviceMgr = new ServiceController(serviceName);
            }
        }
        #endregion
    }
}
