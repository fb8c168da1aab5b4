// Stand-in for DynamicDataDisplay (outside chart library): maps its XAML namespace to the stand-in plotter.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]
