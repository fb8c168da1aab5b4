/*
 * Builds the row and column layout of a Grid as equal star-sized cells, optionally with a fixed
 * 2-pixel line between neighbours, and loads the image that fills such a line. DefineColumns and
 * DefineRows replace the grid's existing definitions and create the grid when handed null, which
 * is why it is passed by ref. With split lines, content cells sit at even indices and lines at odd
 * ones, so a caller puts an image from CreateSplitline in each odd column or row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Norrano.UserControls.ControlHelper
{
    public static class GridAreaFunctions
    {
        public static void DefineColumns(int columnCount, bool bSplitLine,ref Grid pNewGrid)
        {
            // A count of zero leaves the grid untouched, even a null one, and its existing columns
            // are kept.
            if (columnCount == 0)
                return;
            
            if (pNewGrid == null)
                pNewGrid = new Grid();

            if (pNewGrid.ColumnDefinitions.Count > 0)
                pNewGrid.ColumnDefinitions.Clear();

            // With 3 columns and split lines the grid gets five columns: star, 2 px, star, 2 px,
            // star, so the content cells are at indices 0, 2 and 4.
            for (int i = 0; i < columnCount; i++)
            {
                #region define splitline column
                if (bSplitLine && i != 0)
                {
                    ColumnDefinition splitLineColumn = new ColumnDefinition();
                    splitLineColumn.Width = new System.Windows.GridLength(2f, GridUnitType.Pixel);
                    pNewGrid.ColumnDefinitions.Add(splitLineColumn);  // add new column with specified width
                }
                #endregion

                #region define normal column
                ColumnDefinition normalColumn = new ColumnDefinition();
                normalColumn.Width = new System.Windows.GridLength(1f, GridUnitType.Star);
                pNewGrid.ColumnDefinitions.Add(normalColumn);
                #endregion
            }
        }

        public static void DefineRows(int rowCount, bool bSplitLine, ref Grid pNewGrid)
        {
            if (rowCount == 0)
                return;

            if (pNewGrid == null)
                pNewGrid = new Grid();

            if (pNewGrid.RowDefinitions.Count > 0)
                pNewGrid.RowDefinitions.Clear();

            // Rows follow the same pattern as columns: 3 rows with split lines become star, 2 px,
            // star, 2 px, star.
            for (int i = 0; i < rowCount; i++)
            {
                #region define splitline row
                if (bSplitLine && i != 0)
                {
                    RowDefinition splitLineColumn = new RowDefinition();
                    splitLineColumn.Height = new System.Windows.GridLength(2f, GridUnitType.Pixel);
                    pNewGrid.RowDefinitions.Add(splitLineColumn);  // add new row with specified height
                }
                #endregion

                #region define normal row
                RowDefinition normalColumn = new RowDefinition();
                normalColumn.Height = new System.Windows.GridLength(1f, GridUnitType.Star);
                pNewGrid.RowDefinitions.Add(normalColumn);
                #endregion
            }
        }

        /// <summary>
        /// The out image stays null when the bitmap cannot be loaded, because any exception is
        /// caught here, so callers must check for null.
        /// </summary>
        public static void CreateSplitline(bool bVerticalLine, out Image pNewImage)
        {
            pNewImage = null;
            try
            {
                BitmapImage resourceBitmap = new BitmapImage();
                resourceBitmap.BeginInit();
                if (bVerticalLine)
                    resourceBitmap.UriSource = new Uri("pack://application:,,,/Images/SPLITLINE_Vertical.jpg",
                                                       UriKind.RelativeOrAbsolute);
                else
                    resourceBitmap.UriSource = new Uri("pack://application:,,,/Images/SPLITLINE_Horizontal.jpg",
                                                       UriKind.RelativeOrAbsolute);
                // EndInit loads the image from the pack URI, which has to be set between BeginInit
                // and here.
                resourceBitmap.EndInit();

                pNewImage = new Image();
                pNewImage.Stretch = Stretch.Fill;
                pNewImage.Source = resourceBitmap;
            }
            catch (Exception)
            {

            }
        }
    }
}
