/*
 * Declares the single-instance modes: NotInited is the default zero value, and ForEveryUser is the
 * only other choice.
 */
namespace Norrano.Shell
{
    using System.ServiceProcess;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using Norrano.StressTest.Encoder;
    using Norrano.StressTest.EncoderGen11;
    using Norrano.StressTest.EncoderGen12;
    using Norrano.Processor;
    using Norrano.StressTest.Processor;

    #region Public Enumerator.
    public enum SingleInstanceModes
    {
        NotInited,
        ForEveryUser,
    }
    #endregion
}
