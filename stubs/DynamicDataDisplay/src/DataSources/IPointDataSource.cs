// Stand-in for DynamicDataDisplay's point data source (outside chart library): the points a line
// graph draws, and the event that makes it draw them again.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        event EventHandler DataChanged;

        IEnumerable<Point> GetPoints();
    }
}
