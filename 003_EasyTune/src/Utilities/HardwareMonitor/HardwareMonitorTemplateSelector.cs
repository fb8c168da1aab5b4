/*
 * Picks the WPF data template for each hardware monitor reading so that the main CPU rows stand
 * out. Each sensor type maps to a CPU title. A reading whose title equals that title, ignoring
 * case, gets the emphasis template, and any other reading gets the normal one. Both templates are
 * looked up as resources from the container.
 */
namespace EasyTune.Utilities.HardwareMonitor
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using Norrano.EnvironemntControl.HwMonitor;
    
    public class HardwareMonitorTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Overridable method that returns a DataTemplate based on custom logic.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement el = null;
            DataTemplate ret = null;
            string compareStr = string.Empty;
            bool isEmphasis = false;

            el = container as FrameworkElement;


            // Null is returned when the container is not a FrameworkElement or the item is not
            // monitored data, and WPF then uses its default template.
            if (el != null && item != null && item is HardwareMonitoredData)
            {
                HardwareMonitoredData hwmdata = item as HardwareMonitoredData;

                // Other sensor types compare against an empty string.
                switch (hwmdata.Type)
                {
                    case SensorTypes.Voltage:
                        compareStr = "CPU Vcore";
                        break;
                    case SensorTypes.Temperature:
                        compareStr = "CPU";
                        break;
                    case SensorTypes.Fan:
                        compareStr = "CPU Fan";
                        break;
                    default:
                        compareStr = string.Empty;
                        break;
                }

                if (hwmdata.Type != SensorTypes.Voltage)
                {
                    // Titles must match exactly, so "CPU" emphasizes a temperature titled "cpu"
                    // but not "CPU Package".
                    if (0 == string.Compare(hwmdata.Title, compareStr, true, CultureInfo.InvariantCulture))
                        isEmphasis = true;
                }
                else // Both "CPU Vcore" and "CPU VRIN" should be emphasized
                {
                    if (0 == string.Compare(hwmdata.Title, compareStr, true, CultureInfo.InvariantCulture))
                        isEmphasis = true;
                    else
                    {
                        // Voltage gets a second name to try, so a title of "cpu vrin" is
                        // emphasized too.
                        compareStr = "CPU VRIN";
                        if (0 == string.Compare(hwmdata.Title, compareStr, true, CultureInfo.InvariantCulture))
                            isEmphasis = true;
                    }
                }

                // FindResource searches up from the container to the application resources and
                // throws if the key is missing.
                if (isEmphasis)
                    ret = el.FindResource("HardwareMonitorEmphasisDataTemplate") as DataTemplate;
                else
                    ret = el.FindResource("HardwareMonitorDataTemplate") as DataTemplate;
            }

            return ret;
        }
    }
}
