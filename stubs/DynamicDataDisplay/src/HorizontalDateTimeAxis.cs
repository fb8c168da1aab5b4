// Stand-in for DynamicDataDisplay's HorizontalDateTimeAxis (outside chart library): converts times
// to the plotter's X values and back, and labels the first and the last time shown.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class HorizontalDateTimeAxis : Grid
    {
        private TextBlock m_minimumTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left };
        private TextBlock m_maximumTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right };

        public HorizontalDateTimeAxis()
        {
            Children.Add(m_minimumTextBlock);
            Children.Add(m_maximumTextBlock);
        }

        public double ConvertToDouble(DateTime dateTime)
        {
            return dateTime.Ticks;
        }

        private DateTime ConvertFromDouble(double value)
        {
            return new DateTime((long)value);
        }

        internal void SetRange(double minimum, double maximum)
        {
            m_minimumTextBlock.Text = ConvertFromDouble(minimum).ToLongTimeString();
            m_maximumTextBlock.Text = ConvertFromDouble(maximum).ToLongTimeString();
        }
    }
}
