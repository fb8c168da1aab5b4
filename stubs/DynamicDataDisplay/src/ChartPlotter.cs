// Stand-in for DynamicDataDisplay's ChartPlotter (outside chart library, a renderer): draws each
// line graph plainly as a polyline over the bounds of all its points, with the horizontal axis
// below and a legend of the descriptions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class ChartPlotter : Grid
    {
        private static readonly Brush[] m_lineBrushes = { Brushes.RoyalBlue, Brushes.Red, Brushes.Green, Brushes.Orange, Brushes.Purple, Brushes.Brown };

        private Canvas m_graphCanvas = new Canvas() { ClipToBounds = true };
        private StackPanel m_legendPanel = new StackPanel() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(4) };
        private List<KeyValuePair<IPointDataSource, Polyline>> m_lineGraphs = new List<KeyValuePair<IPointDataSource, Polyline>>();
        private HorizontalDateTimeAxis m_horizontalAxis;

        public ChartPlotter()
        {
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Children.Add(m_graphCanvas);
            Children.Add(m_legendPanel);
            m_graphCanvas.SizeChanged += (sender, e) => Redraw();
        }

        public HorizontalDateTimeAxis HorizontalAxis
        {
            get
            {
                return m_horizontalAxis;
            }
            set
            {
                if (m_horizontalAxis != null)
                {
                    Children.Remove(m_horizontalAxis);
                }
                m_horizontalAxis = value;
                if (m_horizontalAxis != null)
                {
                    SetRow(m_horizontalAxis, 1);
                    Children.Add(m_horizontalAxis);
                }
                Redraw();
            }
        }

        internal void AddLine(IPointDataSource dataSource, double lineThickness, string description)
        {
            // This stub cycles through six fixed brushes in the order lines are added, while the
            // library's AddLineGraph without a color picks a random hue.
            Brush lineBrush = m_lineBrushes[m_lineGraphs.Count % m_lineBrushes.Length];
            Polyline line = new Polyline() { Stroke = lineBrush, StrokeThickness = lineThickness };

            m_graphCanvas.Children.Add(line);
            m_legendPanel.Children.Add(new TextBlock() { Text = description, Foreground = lineBrush });
            m_lineGraphs.Add(new KeyValuePair<IPointDataSource, Polyline>(dataSource, line));
            dataSource.DataChanged += (sender, e) => Redraw();
            Redraw();
        }

        /// <summary>
        /// Every data or size change refits all points to the canvas here, whereas the library's
        /// plotter keeps a viewport that the user can pan and zoom with the mouse.
        /// </summary>
        private void Redraw()
        {
            Rect bounds = FitToDataRestriction.Apply(m_lineGraphs.SelectMany(graph => graph.Key.GetPoints()));
            if (bounds.IsEmpty)
            {
                return;
            }

            double width = m_graphCanvas.ActualWidth;
            double height = m_graphCanvas.ActualHeight;

            foreach (KeyValuePair<IPointDataSource, Polyline> graph in m_lineGraphs)
            {
                PointCollection screenPoints = new PointCollection();
                foreach (Point point in graph.Key.GetPoints())
                {
                    screenPoints.Add(new Point(Scale(point.X, bounds.Left, bounds.Width, width),
                                               height - Scale(point.Y, bounds.Top, bounds.Height, height)));
                }
                graph.Value.Points = screenPoints;
            }

            if (m_horizontalAxis != null)
            {
                m_horizontalAxis.SetRange(bounds.Left, bounds.Right);
            }
        }

        /// <summary>
        /// Places a value on a screen length; a range of one value is drawn in the middle.
        /// </summary>
        private static double Scale(double value, double minimum, double range, double length)
        {
            return (range > 0) ? (value - minimum) / range * length : length / 2;
        }
    }

    public static class ChartPlotterExtensions
    {
        /// <summary>
        /// This returns nothing, unlike the library's AddLineGraph, which returns the LineGraph it
        /// added.
        /// </summary>
        public static void AddLineGraph(this ChartPlotter plotter, IPointDataSource dataSource, double lineThickness, string description)
        {
            plotter.AddLine(dataSource, lineThickness, description);
        }
    }
}
