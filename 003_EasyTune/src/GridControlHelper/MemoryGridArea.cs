/*
 * Builds and rearranges a WPF memory-tuning panel made of three content areas: one frequency list
 * and two memory timing lists. Each area is a grid with an icon-and-name title row above a styled
 * ListView. Create and Arrange both compare the primary screen width with MedianScreenWidth to
 * choose a layout. The wide layout puts the three areas side by side with two vertical split
 * lines. The narrow layout puts the frequency area beside a sub-group grid that stacks the two
 * timing areas around a horizontal split line. Create allocates any missing grids and lists
 * through ref parameters and fills them, while Arrange does nothing unless the main grid and all
 * three area grids already exist, as Create leaves them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using Norrano.EasyTune;
using Norrano.EasyTune.Overclock;
using Norrano.UserControls.ControlHelper;

namespace EasyTune.GridControlHelper
{
    /// <summary>
    /// Holds only the width threshold; every grid and list it works on is owned by the caller and
    /// passed in by reference.
    /// </summary>
    class MemoryGridArea
    {
        public MemoryGridArea()
        {
            // Default threshold in the same units as SystemParameters.PrimaryScreenWidth, which
            // are device-independent pixels.
            MedianScreenWidth = 1200;
        }

        /// <summary>
        /// Read on each Create and Arrange call, so a new value takes effect at the next call; a
        /// screen width strictly greater than this gives three columns.
        /// </summary>
        public int MedianScreenWidth { get; set; }

        public void Create(UserControl mainUserControl,
                            ref Grid pMainGridArea,
                            ref Grid pSubGroupGridArea,
                            ref Grid pFrequencyGridArea,
                            ref ListView pFrequencyListView,
                            ref Grid pTimingAGridArea,
                            ref ListView pTimingAListView,
                            ref Grid pTimingBGridArea,
                            ref ListView pTimingBListView)
        {
            // Example: a primary width of 1920 exceeds 1200 and gives three columns; a width of
            // exactly 1200, or 1024, gives the two-column layout with the stacked sub-group.
            if (SystemParameters.PrimaryScreenWidth > this.MedianScreenWidth)
            {
                CreateDynamicGridWithThreeColumns(mainUserControl,
                                                    ref pMainGridArea,
                                                    ref pSubGroupGridArea,
                                                    ref pFrequencyGridArea,
                                                    ref pFrequencyListView,
                                                    ref pTimingAGridArea,
                                                    ref pTimingAListView,
                                                    ref pTimingBGridArea,
                                                    ref pTimingBListView);
            }
            else
            {
                CreateDynamicGridWithTwoColumns(mainUserControl,
                                                    ref pMainGridArea,
                                                    ref pSubGroupGridArea,
                                                    ref pFrequencyGridArea,
                                                    ref pFrequencyListView,
                                                    ref pTimingAGridArea,
                                                    ref pTimingAListView,
                                                    ref pTimingBGridArea,
                                                    ref pTimingBListView);
            }
        }

        /// <summary>
        /// Only repositions grids already held by the caller; the list views are not touched, so
        /// their templates and items stay as Create set them.
        /// </summary>
        public void Arrange(ref Grid pMainGridArea,
                            ref Grid pSubGroupGridArea,
                            ref Grid pFrequencyGridArea,
                            ref Grid pTimingAGridArea,
                            ref Grid pTimingBGridArea)
        {
            // Same test as Create, evaluated again now, so if the screen width or
            // MedianScreenWidth has changed since Create, the existing areas move into the other
            // layout.
            if (SystemParameters.PrimaryScreenWidth > this.MedianScreenWidth)
            {
                ArrangeDynamicGridWithThreeColumns(ref pMainGridArea,
                                                    ref pSubGroupGridArea,
                                                    ref pFrequencyGridArea,
                                                    ref pTimingAGridArea,
                                                    ref pTimingBGridArea);
            }
            else
            {
                ArrangeDynamicGridWithTwoColumns(ref pMainGridArea,
                                                    ref pSubGroupGridArea,
                                                    ref pFrequencyGridArea,
                                                    ref pTimingAGridArea,
                                                    ref pTimingBGridArea);
            }
        }

        /// <summary>
        /// The title is always a fresh grid handed back through out; the Auto first column sizes
        /// itself to the icon and the star column takes the remaining width for the name.
        /// </summary>
        protected void CreateGrid4Title(OVERCLOCK_CONTROL_TYPE type, ref UserControl mainUserControl, out Grid pNewTitleGrid)
        {
            pNewTitleGrid = new Grid();
            ColumnDefinition firstCell = new ColumnDefinition();
            ColumnDefinition secondCell = new ColumnDefinition();
            firstCell.Width = new GridLength(1, GridUnitType.Auto);
            secondCell.Width = new GridLength(2, GridUnitType.Star);

            pNewTitleGrid.ColumnDefinitions.Add(firstCell);
            pNewTitleGrid.ColumnDefinitions.Add(secondCell);
            pNewTitleGrid.ShowGridLines = false;

            Uri imgUri;
            // Only FREQUENCY and MEMORY have icons; any other enum value throws before anything is
            // built, so callers must stick to these two.
            switch (type)
            {
                case OVERCLOCK_CONTROL_TYPE.FREQUENCY:
                    imgUri = new Uri("pack://application:,,,/Images/SQBA_FREQUENCY_ICON.png", UriKind.RelativeOrAbsolute);
                    break;
                case OVERCLOCK_CONTROL_TYPE.MEMORY:
                    imgUri = new Uri("pack://application:,,,/Images/SQBA_DDR_ICON.png", UriKind.RelativeOrAbsolute);
                    break;
                default:
                    throw new IndexOutOfRangeException();
            }

            Image icon = new Image();
            icon.Source = new BitmapImage(imgUri);
            Grid.SetColumn(icon, 0);

            TextBlock txt = new TextBlock();
            // The visible heading is the enum member name itself, e.g. "FREQUENCY" or "MEMORY", so
            // renaming a member changes the displayed text.
            txt.Text = type.ToString();
            // FindResource searches the user control and its ancestors for the key and throws if
            // it is missing rather than returning null.
            txt.Style = (Style)mainUserControl.FindResource("Header2TextStyle");
            Grid.SetColumn(txt, 1);

            pNewTitleGrid.Children.Add(icon);
            pNewTitleGrid.Children.Add(txt);
        }

        /// <summary>
        /// Reuses the caller's grid and list view when they are non-null and creates them
        /// otherwise, handing new instances back through the ref parameters so the caller can keep
        /// them for Arrange.
        /// </summary>
        protected void CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE type, 
                                                ref UserControl mainUserControl, 
                                                ref ListView configDataListView,
                                                ref Grid pNewConfigDataGrid)
        {
            if (pNewConfigDataGrid == null)
                pNewConfigDataGrid = new Grid();

            // Definitions are cleared before the two rows are added, so calling this again on the
            // same grid does not pile up extra rows or keep old columns.
            if (pNewConfigDataGrid.ColumnDefinitions.Count > 0)
                pNewConfigDataGrid.ColumnDefinitions.Clear();
            if (pNewConfigDataGrid.RowDefinitions.Count > 0)
                pNewConfigDataGrid.RowDefinitions.Clear();

            // create a grid area
            pNewConfigDataGrid.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            
            RowDefinition titleRow = new RowDefinition();
            RowDefinition listRow = new RowDefinition();
            // The title row takes only the height it needs and the list row fills the rest of the
            // area.
            titleRow.Height = new GridLength(1, GridUnitType.Auto);
            listRow.Height = new GridLength(1, GridUnitType.Star);
            pNewConfigDataGrid.RowDefinitions.Add(titleRow);
            pNewConfigDataGrid.RowDefinitions.Add(listRow);

            if (configDataListView == null)
                configDataListView = new ListView();

            // Both cases share the control template, transparent background, single selection and
            // item container style, and differ only in item template and items panel; unknown
            // types throw.
            switch (type)
            {
                case OVERCLOCK_CONTROL_TYPE.FREQUENCY:
                    configDataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
                    configDataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("PerfTuneListViewItemTemplate");
                    configDataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("PerfTuneItemsPanelTemplateEx");
                    configDataListView.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                    configDataListView.SelectionMode = SelectionMode.Single;
                    configDataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("MemoryListViewItemStyle");
                    break;

                case OVERCLOCK_CONTROL_TYPE.MEMORY:
                    configDataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
                    configDataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("MemoryConfigListViewItemTemplate");
                    configDataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("MemoryConfigItemsPanelTemplate");
                    configDataListView.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                    configDataListView.SelectionMode = SelectionMode.Single;
                    configDataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("MemoryListViewItemStyle");
                    break;

                default:
                    throw new IndexOutOfRangeException();
            }
            // Row and column positions are attached properties stored on the child, so they can be
            // set before the child is added to a grid.
            Grid.SetRow(configDataListView, 1);
            Grid titleGrid;
            // A new title grid is created on every call and placed in row 0, above the list in row
            // 1.
            CreateGrid4Title(type, ref mainUserControl, out titleGrid);

            Grid.SetRow(titleGrid, 0);
            pNewConfigDataGrid.Children.Add(titleGrid);
            pNewConfigDataGrid.Children.Add(configDataListView);
        }

        /// <summary>
        /// Two-column create: frequency area in column 0, a vertical split line in column 1 and the
        /// sub-group in column 2, with timing A, a horizontal split line and timing B in rows 0, 1
        /// and 2 of the sub-group.
        /// </summary>
        private void CreateDynamicGridWithTwoColumns(UserControl mainUserControl,
                                                        ref Grid pMainGridArea,
                                                        ref Grid pSubGroupGridArea,
                                                        ref Grid pFrequencyGridArea,
                                                        ref ListView pFrequencyListView,
                                                        ref Grid pTimingAGridArea,
                                                        ref ListView pTimingAListView,
                                                        ref Grid pTimingBGridArea,
                                                        ref ListView pTimingBListView)
        {
            // The children below use indexes 0 to 2 for two content areas in each direction, with
            // the split line at the odd index between them.
            GridAreaFunctions.DefineColumns(2, true, ref pMainGridArea);
            GridAreaFunctions.DefineRows(2, true, ref pSubGroupGridArea);
            Grid.SetColumn(pSubGroupGridArea, 2);

            CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.FREQUENCY, ref mainUserControl, ref pFrequencyListView, ref pFrequencyGridArea);
            Grid.SetColumn(pFrequencyGridArea, 0);

            Image verticalSplitLine;
            GridAreaFunctions.CreateSplitline(true, out verticalSplitLine);
            Grid.SetColumn(verticalSplitLine, 1);

            // Both timing areas are built with the MEMORY type, so they get the same title, icon
            // and templates and differ only in their list views and position.
            CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.MEMORY, ref mainUserControl, ref pTimingAListView, ref pTimingAGridArea);
            Grid.SetRow(pTimingAGridArea, 0);

            Image horizontalSplitLine;
            GridAreaFunctions.CreateSplitline(false, out horizontalSplitLine);
            Grid.SetRow(horizontalSplitLine, 1);

            CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.MEMORY, ref mainUserControl, ref pTimingBListView, ref pTimingBGridArea);
            Grid.SetRow(pTimingBGridArea, 2);

            // Timing areas go into the sub-group and the sub-group into the main grid, so the
            // timing grids stay nested one level down; Arrange must detach them from the sub-group
            // before placing them directly in the main grid.
            pSubGroupGridArea.Children.Add(pTimingAGridArea);
            pSubGroupGridArea.Children.Add(horizontalSplitLine);
            pSubGroupGridArea.Children.Add(pTimingBGridArea);

            pMainGridArea.Children.Add(pFrequencyGridArea);
            pMainGridArea.Children.Add(verticalSplitLine);
            pMainGridArea.Children.Add(pSubGroupGridArea);
        }

        /// <summary>
        /// Three-column create: frequency, timing A and timing B in columns 0, 2 and 4, with
        /// vertical split lines in columns 1 and 3; the sub-group grid is neither configured nor
        /// used here.
        /// </summary>
        private void CreateDynamicGridWithThreeColumns(UserControl mainUserControl,
                                                        ref Grid pMainGridArea,
                                                        ref Grid pSubGroupGridArea,
                                                        ref Grid pFrequencyGridArea,
                                                        ref ListView pFrequencyListView,
                                                        ref Grid pTimingAGridArea,
                                                        ref ListView pTimingAListView,
                                                        ref Grid pTimingBGridArea,
                                                        ref ListView pTimingBListView)
        {
            GridAreaFunctions.DefineColumns(3, true, ref pMainGridArea);
            CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.FREQUENCY, ref mainUserControl, ref pFrequencyListView, ref pFrequencyGridArea);
            Grid.SetColumn(pFrequencyGridArea, 0);

            Image verticalSplitLine1;
            GridAreaFunctions.CreateSplitline(true, out verticalSplitLine1);
            Grid.SetColumn(verticalSplitLine1, 1);
            
            CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.MEMORY, ref mainUserControl, ref pTimingAListView, ref pTimingAGridArea);
            Grid.SetColumn(pTimingAGridArea, 2);
            
            Image verticalSplitLine2;
            GridAreaFunctions.CreateSplitline(true, out verticalSplitLine2);
            Grid.SetColumn(verticalSplitLine2, 3);
            
            CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.MEMORY, ref mainUserControl, ref pTimingBListView, ref pTimingBGridArea);
            Grid.SetColumn(pTimingBGridArea, 4);

            pMainGridArea.Children.Add(pFrequencyGridArea);
            pMainGridArea.Children.Add(verticalSplitLine1);
            pMainGridArea.Children.Add(pTimingAGridArea);
            pMainGridArea.Children.Add(verticalSplitLine2);
            pMainGridArea.Children.Add(pTimingBGridArea);
        }

        /// <summary>
        /// Rebuilds the two-column layout from grids made earlier, creating new split line images
        /// each time.
        /// </summary>
        private void ArrangeDynamicGridWithTwoColumns(ref Grid pMainGridArea,
                                                        ref Grid pSubGroupGridArea,
                                                        ref Grid pFrequencyGridArea,
                                                        ref Grid pTimingAGridArea,
                                                        ref Grid pTimingBGridArea)
        {
            // no Main grid area --> don't process
            if (pMainGridArea == null)
                return;

            // any grid area is empty --> don't process
            if (pFrequencyGridArea == null || pTimingAGridArea == null || pTimingBGridArea == null)
                return;

            // clear all children in main grid area
            if (pMainGridArea.Children.Count > 0)
            {
                // A WPF element can have only one parent, so the area grids must be removed from
                // the main grid before being added again; clearing also drops the old split lines.
                pMainGridArea.Children.Clear();
            }
            // The sub-group is cleared as well because a previous two-column layout left the
            // timing grids inside it.
            if (null != pSubGroupGridArea && pSubGroupGridArea.Children.Count > 0) pSubGroupGridArea.Children.Clear();

            GridAreaFunctions.DefineColumns(2, true, ref pMainGridArea);
            GridAreaFunctions.DefineRows(2, true, ref pSubGroupGridArea);
            Grid.SetColumn(pFrequencyGridArea, 0);
            
            Image verticalSplitLine;
            GridAreaFunctions.CreateSplitline(true, out verticalSplitLine);
            Grid.SetColumn(verticalSplitLine, 1);

            // The timing grids go into the sub-group here rather than into the main grid, which
            // only receives the frequency area, the split line and the sub-group.
            Grid.SetColumn(pSubGroupGridArea, 2);
            Grid.SetRow(pTimingAGridArea, 0);
            Grid.SetRow(pTimingBGridArea, 2);

            Image horizontalSplitLine;
            GridAreaFunctions.CreateSplitline(false, out horizontalSplitLine);
            Grid.SetRow(horizontalSplitLine, 1);

            pSubGroupGridArea.Children.Add(pTimingAGridArea);
            pSubGroupGridArea.Children.Add(horizontalSplitLine);
            pSubGroupGridArea.Children.Add(pTimingBGridArea);

            pMainGridArea.Children.Add(pFrequencyGridArea);
            pMainGridArea.Children.Add(verticalSplitLine);
            pMainGridArea.Children.Add(pSubGroupGridArea);
        }

        /// <summary>
        /// Rebuilds the three-column layout: every area grid goes straight into the main grid, and
        /// the sub-group is left empty and not attached.
        /// </summary>
        private void ArrangeDynamicGridWithThreeColumns(ref Grid pMainGridArea,
                                                        ref Grid pSubGroupGridArea,
                                                        ref Grid pFrequencyGridArea,
                                                        ref Grid pTimingAGridArea,
                                                        ref Grid pTimingBGridArea)
        {
            // no Main grid area --> don't process
            if (pMainGridArea == null)
                return;

            // any grid area is empty --> don't process
            if (pFrequencyGridArea == null || pTimingAGridArea == null || pTimingBGridArea == null)
                return;

            // clear all children in main grid area
            if (pMainGridArea.Children.Count > 0)
            {
                pMainGridArea.Children.Clear();
            }
            
            // clear all children in sub group grid area if that exist.
            if (pSubGroupGridArea != null && pSubGroupGridArea.Children.Count > 0)
            {
                // After a two-column layout the timing grids are children of the sub-group, so
                // without this clear, adding them to the main grid below would throw because they
                // already have a parent.
                pSubGroupGridArea.Children.Clear();
            }

            // Five indexes are used below, with areas at 0, 2 and 4 and split lines at 1 and 3.
            GridAreaFunctions.DefineColumns(3, true, ref pMainGridArea);
            Grid.SetColumn(pFrequencyGridArea, 0);
            
            Image verticalSplitLine1;
            GridAreaFunctions.CreateSplitline(true, out verticalSplitLine1);
            Grid.SetColumn(verticalSplitLine1, 1);
            
            Grid.SetColumn(pTimingAGridArea, 2);
            
            Image verticalSplitLine2;
            GridAreaFunctions.CreateSplitline(true, out verticalSplitLine2);
            Grid.SetColumn(verticalSplitLine2, 3);
            
            Grid.SetColumn(pTimingBGridArea, 4);

            // Each child's place comes from the column values set above; the adding order does not
            // change where it appears.
            pMainGridArea.Children.Add(pFrequencyGridArea);
            pMainGridArea.Children.Add(verticalSplitLine1);
            pMainGridArea.Children.Add(pTimingAGridArea);
            pMainGridArea.Children.Add(verticalSplitLine2);
            pMainGridArea.Children.Add(pTimingBGridArea);
        }

    }
}
