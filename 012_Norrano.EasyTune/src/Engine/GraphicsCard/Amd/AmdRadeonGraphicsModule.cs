/*
 * Ties the index-th card of the AMD driver to GraphicsCardModule, which reads the adapter anew on
 * each call.
 */
using Norrano.GraphicsCard.Common;

namespace Norrano.Engine.GraphicsCard.Amd
{
    /// <summary>
    /// A Radeon card, through the AMD driver.
    /// </summary>
    public class AmdRadeonGraphicsModule : GraphicsCardModule
    {
        internal const string STR_VENDOR = "Amd";

        internal AmdRadeonGraphicsModule(int index)
            : base(STR_VENDOR, index)
        {
        }

        public void GetCurrentActivity(ref GraphicsPowerManagementActivity pActivity)
        {
            // Fills the caller's object in place; the ref itself is not reassigned.
            ReadCurrentActivity(pActivity);
        }
    }
}
