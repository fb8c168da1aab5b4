// Stand-in for DynamicDataDisplay's viewport restrictions (outside chart library): the plotter's
// visible area is the bounds of its points.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    public static class FitToDataRestriction
    {
        public static Rect Apply(IEnumerable<Point> points)
        {
            double left = double.MaxValue, right = double.MinValue;
            double bottom = double.MaxValue, top = double.MinValue;
            foreach (Point point in points)
            {
                left = Math.Min(left, point.X);
                right = Math.Max(right, point.X);
                bottom = Math.Min(bottom, point.Y);
                top = Math.Max(top, point.Y);
            }

            if (left > right)
            {
                return Rect.Empty;
            }
            return new Rect(left, bottom, right - left, top - bottom);
        }
    }
}
