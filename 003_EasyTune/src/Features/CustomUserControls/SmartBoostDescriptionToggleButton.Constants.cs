/*
 * Text constants for the toggle button: the zero-frequency placeholder that marks a missing
 * reading, and the default CPU and graphics titles.
 */
namespace EasyTune.Features.CustomUserControls {
    
    
    /// <summary>
    /// SmartBoostDescriptionToggleButton
    /// </summary>
    public partial class SmartBoostDescriptionToggleButton
    {
        
        #region Private Constants

        private const string STR_EMPTY_FREQUENCY = "0.00 MHz";
        private const string STR_TITLE_CPU = "CPU";
        private const string STR_TITLE_GPU = "GPU/DDR";

        #endregion
    }
}
