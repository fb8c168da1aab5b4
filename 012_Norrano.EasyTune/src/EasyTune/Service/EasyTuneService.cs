/*
 * Queries and starts one Windows service through ServiceController; each member opens and disposes
 * its own controller, so no handle outlives a call.
 */
using System;
using System.Linq;
using System.ServiceProcess;

namespace Norrano.EasyTune.Service
{
    /// <summary>
    /// The EasyTune overclock service, through the Windows service manager.
    /// </summary>
    public class EasyTuneService
    {
        private const string STR_SERVICE_NAME = "EasyTuneService";

        public ServiceControllerStatus Status
        {
            get
            {
                using (ServiceController service = new ServiceController(STR_SERVICE_NAME))
                {
                    return service.Status;
                }
            }
        }

        public bool IsInstall()
        {
            // Compares against every installed service's name ignoring case, so a difference in
            // letter case still counts as installed.
            return ServiceController.GetServices().Any(service => String.Compare(service.ServiceName, STR_SERVICE_NAME, true) == 0);
        }

        public void Start()
        {
            using (ServiceController service = new ServiceController(STR_SERVICE_NAME))
            {
                service.Start();
            }
        }
    }
}
