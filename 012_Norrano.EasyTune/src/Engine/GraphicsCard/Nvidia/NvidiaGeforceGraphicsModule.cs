/*
 * Ties the index-th card of the NVIDIA driver to GraphicsCardModule, which asks the driver anew on
 * each call.
 */
using Norrano.GraphicsCard.Common;

namespace Norrano.Engine.GraphicsCard.Nvidia
{
    /// <summary>
    /// A GeForce card, through the NVIDIA driver.
    /// </summary>
    public class NvidiaGeforceGraphicsModule : GraphicsCardModule
    {
        internal const string STR_VENDOR = "Nvidia";

        internal NvidiaGeforceGraphicsModule(int index)
            : base(STR_VENDOR, index)
        {
        }

        public void GetCurrentActivity(ref GraphicsPowerManagementActivityEx pActivity)
        {
            // Sets only EngineClock, on the caller's object in place; the ref is not reassigned.
            ReadCurrentActivity(pActivity);
        }
    }
}
