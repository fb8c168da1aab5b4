/*
 * Builds the WPF grids for an overclock page and lays them out in two or three columns, depending
 * on whether the primary screen is wider than MedianScreenWidth. Both Create overloads choose a
 * layout and fill the caller's ref grids and list views, creating any that are null. Each section
 * (frequency, voltage, graphics or power) is a sub-grid with an icon and header row above one or
 * more styled list views, built by the CreateGrid4Config* helpers. Arrange re-parents grids that
 * Create already built into the layout for the current width, so Create must run first. The styles
 * and templates come from mainUserControl through FindResource, so they must be reachable from
 * that control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using Norrano.EasyTune.Overclock;
using Norrano.UserControls.ControlHelper;

namespace EasyTune.GridControlHelper
{
    /// <summary>
    /// Holds no state except the width threshold. Every grid and list view it builds lives in the
    /// caller's variables, which are passed by ref so that elements created here reach the caller.
    /// </summary>
    class OverclockGridArea
    {
        /// <summary>
        /// A new instance uses 1200 as its width threshold.
        /// </summary>
        public OverclockGridArea()
        {
            MedianScreenWidth = 1200;
        }

        /// <summary>
        /// Threshold in device-independent units, compared against
        /// SystemParameters.PrimaryScreenWidth. Only a width strictly greater than this value gives
        /// the three-column layout. For example, 1920 gives three columns, while exactly 1200 gives
        /// two.
        /// </summary>
        public int MedianScreenWidth { get; set; }

        /// <summary>
        /// Builds the frequency, voltage and graphics sections and places them in pMainGridArea.
        /// Any null section grid or list view is created and handed back through its ref parameter.
        /// A non-null one is reused after its row and column definitions are reset.
        /// </summary>
        public void Create(UserControl mainUserControl
                         , ref Grid pMainGridArea
                         , ref Grid pSubGroupGridArea
                         , ref Grid pFrequencyGridArea, ref ListView pFrequencyListView, ref ListView pCoreListView 
                         , ref Grid pVoltageGridArea,   ref ListView pVoltageListView
                         , ref Grid pGraphicGridArea,   ref ListView pGrahpicListView)
        {
            // PrimaryScreenWidth is reported after DPI scaling. A 1920-pixel screen at 150%
            // scaling reports 1280, which is still above 1200 and so takes the three-column
            // branch.
            if (SystemParameters.PrimaryScreenWidth > MedianScreenWidth)
            {
                this.CreateDynamicGridWithThreeColumns(mainUserControl
                                                     , ref pMainGridArea
                                                     , ref pSubGroupGridArea
                                                     , ref pFrequencyGridArea, ref pFrequencyListView, ref pCoreListView
                                                     , ref pVoltageGridArea,   ref pVoltageListView
                                                     , ref pGraphicGridArea,   ref pGrahpicListView
                                                       );
            }
            else
            {
                // On narrow screens, frequency and graphics share the left column, stacked with a
                // horizontal split line between them, and voltage sits on the right.
                this.CreateDynamicGridWithTwoColumns(mainUserControl
                                                   , ref pMainGridArea
                                                   , ref pSubGroupGridArea
                                                   , ref pFrequencyGridArea, ref pFrequencyListView,   ref pCoreListView
                                                   , ref pVoltageGridArea,    ref pVoltageListView
                                                   , ref pGraphicGridArea,     ref pGrahpicListView
                                                                               );
            }
        }

        /// <summary>
        /// Moves already built section grids into the layout that matches the current screen width,
        /// without rebuilding their list views, so the items they show are kept. The width and
        /// threshold are read again here, so the result can differ from the layout that Create
        /// chose.
        /// </summary>
        public void Arrange(ref Grid pMainGridArea
                          , ref Grid pSubGroupGridArea
                          , ref Grid pFrequencyGridArea
                          , ref Grid pVoltageGridArea
                          , ref Grid pGraphicGridArea)
        {
            // Uses the same strict comparison as Create. A change to MedianScreenWidth between
            // Create and Arrange switches the layout.
            if (SystemParameters.PrimaryScreenWidth > MedianScreenWidth)
            {
                this.ArrangeDynamicGridWithThreeColumns(ref pMainGridArea
                                                      , ref pSubGroupGridArea
                                                      , ref pFrequencyGridArea
                                                      , ref pVoltageGridArea
                                                      , ref pGraphicGridArea 
                                                        );
            }
            else
            {
                this.ArrangeDynamicGridWithTwoColumns(ref pMainGridArea
                                                    , ref pSubGroupGridArea
                                                    , ref pFrequencyGridArea
                                                    , ref pVoltageGridArea
                                                    , ref pGraphicGridArea
                                                                            );
            }
        }

#region Protected Methods

        /// <summary>
        /// Returns a new two-column header grid: the section icon in column 0 and the section name
        /// in column 1. The name is styled with the "Header2TextStyle" resource found through
        /// mainUserControl.
        /// </summary>
        protected void CreateGrid4Title(OVERCLOCK_CONTROL_TYPE type
                                      , ref UserControl mainUserControl
                                      , out Grid pNewTitleGrid)
        {
            pNewTitleGrid = new Grid();

            // The Auto column takes the icon's natural width, and the star column takes the rest
            // of the header's width.
            ColumnDefinition WidthAutoDefinition = new ColumnDefinition();
            ColumnDefinition WidthStarDefinition = new ColumnDefinition();

            //Setup columns
            WidthAutoDefinition.Width = new GridLength(1, GridUnitType.Auto);
            // This is the only star column, so the factor 2 gives the same result as 1: the column
            // receives all the width left after the icon.
            WidthStarDefinition.Width = new GridLength(2, GridUnitType.Star);

            pNewTitleGrid.ColumnDefinitions.Add(WidthAutoDefinition);
            pNewTitleGrid.ColumnDefinitions.Add(WidthStarDefinition);
            // With grid lines off, the header shows only the icon and text.
            pNewTitleGrid.ShowGridLines = false;

            Uri titleIconUri;
            // Maps each section type to a packaged image. The pack URI resolves against the
            // application's own resources, so each image must be built into the application
            // assembly under Images.
            switch (type)
            {
                case OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_FREQUENCY:
                {
                    titleIconUri = new Uri(@"pack://application:,,,/Images/SQBA_FREQUENCY_ICON.png", UriKind.RelativeOrAbsolute);
                }
                break;
                case OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_GRAPHICS:
                {
                    titleIconUri = new Uri(@"pack://application:,,,/Images/SQBA_GRAPHICS_ICON.png", UriKind.RelativeOrAbsolute);
                }
                break;
                case OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE:
                {
                    titleIconUri = new Uri(@"pack://application:,,,/Images/SQBA_VOLTAGE_ICON.png", UriKind.RelativeOrAbsolute);
                }
                break;
                case OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_POWER:
                {
                    titleIconUri = new Uri(@"pack://application:,,,/Images/SQBA_POWER_ICON.png", UriKind.RelativeOrAbsolute);
                }
                break;
                // A type without its own case, such as any value added to the enum later, shows
                // the voltage icon.
                default:
                {
                    titleIconUri = new Uri(@"pack://application:,,,/Images/SQBA_VOLTAGE_ICON.png", UriKind.RelativeOrAbsolute);
                }
                break;
            }

            Image HeaderImage = new Image();
            // The BitmapImage is created from the URI chosen above. A missing image fails on this
            // load, not at the switch.
            HeaderImage.Source = new BitmapImage(titleIconUri);
            Grid.SetColumn(HeaderImage, 0);

            TextBlock HeaderText = new TextBlock();
            // The header text is the enum member's name as written, for example
            // OVERCLOCK_CONTROL_TYPE_FREQUENCY.
            HeaderText.Text = type.ToString();
            // FindResource searches up from mainUserControl to the application resources and
            // throws if no resource has this key.
            HeaderText.Style = (Style)mainUserControl.FindResource("Header2TextStyle");
            Grid.SetColumn(HeaderText, 1);

            // The children are placed by their Grid.Column values, not by the order in which they
            // are added.
            pNewTitleGrid.Children.Add(HeaderImage);
            pNewTitleGrid.Children.Add(HeaderText);
        }

        /// <summary>
        /// Builds one section: the title header in row 0 and a single list view in row 1. The grid
        /// and the list view are created when null and passed back through ref, and an existing
        /// grid is reused.
        /// </summary>
        protected void CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE type
                                           , ref UserControl mainUserControl
                                           , ref ListView configDataListView
                                           , ref Grid pNewConfigDataGrid)
        {
            // A null grid is replaced by a new one, and the caller's variable receives it through
            // ref.
            if (null == pNewConfigDataGrid)
            {
                pNewConfigDataGrid = new Grid();
            }

            // Clearing the old definitions before adding new ones keeps rows from piling up when
            // the same grid is built again.
            if (pNewConfigDataGrid.ColumnDefinitions.Count > 0) pNewConfigDataGrid.ColumnDefinitions.Clear();
            if (pNewConfigDataGrid.RowDefinitions.Count > 0) pNewConfigDataGrid.RowDefinitions.Clear();

            // A transparent background lets the parent's background show through the section.
            pNewConfigDataGrid.Background = new SolidColorBrush(Colors.Transparent);

            Grid titleAreaGrid;

            RowDefinition GoalAutoDefinition = new RowDefinition();
            RowDefinition GoalStarDefinition = new RowDefinition();

            // The Auto row is only as tall as the header, and the star row gives all remaining
            // height to the list view.
            GoalAutoDefinition.Height = new GridLength(1, GridUnitType.Auto);
            GoalStarDefinition.Height = new GridLength(1, GridUnitType.Star);

            pNewConfigDataGrid.RowDefinitions.Add(GoalAutoDefinition);
            pNewConfigDataGrid.RowDefinitions.Add(GoalStarDefinition);

            // A caller that already holds a list view keeps that instance, so its items and
            // bindings survive. A null one is created here.
            if (null == configDataListView)
            {
                configDataListView = new ListView();
            }
            // All four resources are looked up by key through mainUserControl. A missing key makes
            // FindResource throw before the list view is placed.
            configDataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
            configDataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("PerfTuneListViewItemTemplate");
            configDataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("PerfTuneItemsPanelTemplateEx");
            configDataListView.Background = new SolidColorBrush(Colors.Transparent);
            // Single selection lets only one item in this list be selected at a time.
            configDataListView.SelectionMode = SelectionMode.Single;
            configDataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("OverclockListViewItemStyle");

            // Row 1 is the star row, so the list view fills the height below the header.
            Grid.SetRow(configDataListView, 1);

            // A new title grid is made on every call. Only the section grid and list views are
            // reused.
            this.CreateGrid4Title(type
                                , ref mainUserControl
                                , out titleAreaGrid
                                 );
            Grid.SetRow(titleAreaGrid, 0);

            // The title grid is added first, then the list view. Each is placed by its Grid.Row.
            pNewConfigDataGrid.Children.Add(titleAreaGrid);
            pNewConfigDataGrid.Children.Add(configDataListView);
        }

        /// <summary>
        /// Overload for a section with two list views: the header in row 0, the first list view in
        /// row 1 and the second list view in row 2. The grid and list views follow the same
        /// create-when-null, reuse-otherwise rule as the single-list overload.
        /// </summary>
        protected void CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE type
                                           , ref UserControl mainUserControl
                                           , ref ListView configDataListView
                                           , ref ListView config1DataListView
                                           , ref Grid pNewConfigDataGrid)
        {
            if (null == pNewConfigDataGrid)
            {
                pNewConfigDataGrid = new Grid();
            }

            if (pNewConfigDataGrid.ColumnDefinitions.Count > 0) pNewConfigDataGrid.ColumnDefinitions.Clear();
            if (pNewConfigDataGrid.RowDefinitions.Count > 0) pNewConfigDataGrid.RowDefinitions.Clear();

            pNewConfigDataGrid.Background = new SolidColorBrush(Colors.Transparent);

            Grid titleAreaGrid;

            RowDefinition GoalAutoDefinition = new RowDefinition();
            RowDefinition GoalStarDefinition = new RowDefinition();
            RowDefinition GoalStarDefinition1 = new RowDefinition();

            GoalAutoDefinition.Height = new GridLength(1, GridUnitType.Auto);
            GoalStarDefinition.Height = new GridLength(1, GridUnitType.Star);
            GoalStarDefinition1.Height = new GridLength(1, GridUnitType.Auto);

            // Three rows are added in order, so index 0 is the header, 1 is the first list and 2
            // is the second list.
            pNewConfigDataGrid.RowDefinitions.Add(GoalAutoDefinition);
            pNewConfigDataGrid.RowDefinitions.Add(GoalStarDefinition);
            pNewConfigDataGrid.RowDefinitions.Add(GoalStarDefinition1);

            if (null == configDataListView)
            {
                configDataListView = new ListView();
            }
            configDataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
            configDataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("PerfTuneListViewItemTemplate");
            configDataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("PerfTuneItemsPanelTemplateEx");
            configDataListView.Background = new SolidColorBrush(Colors.Transparent);
            configDataListView.SelectionMode = SelectionMode.Single;
            configDataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("OverclockListViewItemStyle");

            Grid.SetRow(configDataListView, 1);

            // The second list view gets the same templates, style, background and selection mode
            // as the first, so both look alike.
            if (null == config1DataListView)
            {
                config1DataListView = new ListView();
            }
            config1DataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
            config1DataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("PerfTuneListViewItemTemplate");
            config1DataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("PerfTuneItemsPanelTemplateEx");
            config1DataListView.Background = new SolidColorBrush(Colors.Transparent);
            config1DataListView.SelectionMode = SelectionMode.Single;
            config1DataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("OverclockListViewItemStyle");

            // Row 2 places the second list view below the first one.
            Grid.SetRow(config1DataListView, 2);

            this.CreateGrid4Title(type
                                , ref mainUserControl
                                , out titleAreaGrid
                                 );
            Grid.SetRow(titleAreaGrid, 0);

            // All three children go into the same section grid, which is passed back to the caller
            // through ref.
            pNewConfigDataGrid.Children.Add(titleAreaGrid);
            pNewConfigDataGrid.Children.Add(configDataListView);
            pNewConfigDataGrid.Children.Add(config1DataListView);
        }

        /// <summary>
        /// Narrow layout. The main grid's column 0 holds the sub-group grid (frequency above, split
        /// line, graphics below), column 1 holds a vertical split line, and column 2 holds voltage.
        /// </summary>
        private void CreateDynamicGridWithTwoColumns(UserControl mainUserControl
                                                   , ref Grid pMainGridArea
                                                   , ref Grid pSubGroupGridArea
                                                   , ref Grid pFrequencyGridArea, ref ListView pFrequencyListView,   ref ListView pCoreListView
                                                   , ref Grid pVoltageGridArea,   ref ListView pVoltageListView
                                                   , ref Grid pGraphicGridArea,   ref ListView pGraphicListView)
        {
            Image TitleSplitlineImage;
            Image VerticalSplitLineImage;

            //Configure grid area
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineColumns(2, true, ref pMainGridArea);
            // The sub-group grid is set up to stack sections vertically, and the indices below use
            // rows 0 to 2 inside it.
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineRows(2, true, ref pSubGroupGridArea);
            // Column 0 of the main grid is the sub-group grid's cell.
            Grid.SetColumn(pSubGroupGridArea, 0);

            //Fre Area
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_FREQUENCY
                                     , ref mainUserControl
                                     , ref pFrequencyListView, ref pCoreListView
                                     , ref pFrequencyGridArea);
            // The frequency section carries both the frequency and core list views, and it takes
            // the top row of the sub-group grid.
            Grid.SetRow(pFrequencyGridArea, 0);

            //GFX Area
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_GRAPHICS
                                     , ref mainUserControl
                                     , ref pGraphicListView
                                     , ref pGraphicGridArea);
            // Graphics goes in row 2, below the split line in row 1.
            Grid.SetRow(pGraphicGridArea, 2);

            //Horizontal splitline
            GridAreaFunctions.CreateSplitline(false, out TitleSplitlineImage);
            // The horizontal split line separates frequency from graphics inside the left column.
            Grid.SetRow(TitleSplitlineImage, 1);

            // The frequency and graphics sections become children of the sub-group grid, not of
            // the main grid, so Arrange must clear the sub-group grid before these sections can be
            // moved.
            pSubGroupGridArea.Children.Add(pFrequencyGridArea);
            pSubGroupGridArea.Children.Add(TitleSplitlineImage);
            pSubGroupGridArea.Children.Add(pGraphicGridArea);

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out VerticalSplitLineImage);
            // The vertical split line takes column 1, between the left stack and the voltage
            // section.
            Grid.SetColumn(VerticalSplitLineImage, 1);

            //Voltage
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE
                                     , ref mainUserControl
                                     , ref pVoltageListView
                                     , ref pVoltageGridArea);
            // Voltage is placed in column 2 of the main grid, in row 0, to the right of the split
            // line.
            Grid.SetColumn(pVoltageGridArea, 2);
            Grid.SetRow(pVoltageGridArea, 0);

            // The sub-group grid, split line and voltage section are added to the main grid, which
            // completes the narrow layout.
            pMainGridArea.Children.Add(pSubGroupGridArea);
            pMainGridArea.Children.Add(VerticalSplitLineImage);
            pMainGridArea.Children.Add(pVoltageGridArea);
        }

        /// <summary>
        /// Wide layout: frequency, voltage and graphics side by side in columns 0, 2 and 4, with
        /// vertical split lines in columns 1 and 3. The sub-group grid is not configured or used
        /// here.
        /// </summary>
        private void CreateDynamicGridWithThreeColumns(UserControl mainUserControl
                                                     , ref Grid pMainGridArea
                                                     , ref Grid pSubGroupGridArea
                                                     , ref Grid pFrequencyGridArea, ref ListView pFrequencyListView, ref ListView pCoreListView
                                                     , ref Grid pVoltageGridArea,   ref ListView pVoltageListView
                                                     , ref Grid pGraphicGridArea,   ref ListView pGraphicListView)

        {
            Image FreVerticalSplitLineImage;
            Image GfxVerticalSplitLineImage;

            //Configure grid area 
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineColumns(3, true, ref pMainGridArea);

            //Fre Area
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_FREQUENCY
                                     , ref mainUserControl
                                     , ref pFrequencyListView, ref pCoreListView
                                     , ref pFrequencyGridArea);
            // Frequency takes the leftmost cell. Its second list view is the core list.
            Grid.SetColumn(pFrequencyGridArea, 0);

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out FreVerticalSplitLineImage);
            // The first vertical split line sits between frequency and voltage.
            Grid.SetColumn(FreVerticalSplitLineImage, 1);

            //Voltage
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE
                                     , ref mainUserControl
                                     , ref pVoltageListView, ref pVoltageGridArea);
            // Voltage takes the middle column.
            Grid.SetColumn(pVoltageGridArea, 2);

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out GfxVerticalSplitLineImage);
            // The second vertical split line sits between voltage and graphics.
            Grid.SetColumn(GfxVerticalSplitLineImage, 3);

            //GFX Area
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_GRAPHICS
                                     , ref mainUserControl
                                     , ref pGraphicListView
                                     , ref pGraphicGridArea);
            // Graphics takes the rightmost column, index 4.
            Grid.SetColumn(pGraphicGridArea, 4);

            // The order in which children are added changes only their z-order. Their positions
            // come from the Grid.Column values set above.
            pMainGridArea.Children.Add(pGraphicGridArea);
            pMainGridArea.Children.Add(FreVerticalSplitLineImage);
            pMainGridArea.Children.Add(pVoltageGridArea);
            pMainGridArea.Children.Add(GfxVerticalSplitLineImage);
            pMainGridArea.Children.Add(pFrequencyGridArea);
        }

        /// <summary>
        /// Rebuilds the narrow layout from existing section grids. It returns at once when the main
        /// grid or any section grid is null, so it does nothing until Create has produced them.
        /// </summary>
        private void ArrangeDynamicGridWithTwoColumns(ref Grid pMainGridArea
                                                    , ref Grid pSubGroupGridArea
                                                    , ref Grid pFrequencyGridArea
                                                    , ref Grid pVoltageGridArea
                                                    , ref Grid pGraphicGridArea)
        {
            // With no main grid, nothing can be re-parented.
            if (null == pMainGridArea) return;
            // All three section grids must exist, because each one is placed below.
            if (null == pFrequencyGridArea || null == pVoltageGridArea || null == pGraphicGridArea) return;

            // A WPF element can have only one parent, so the main grid is emptied first. This
            // frees the sub-group grid and any sections that the wide layout had placed directly
            // in it.
            if(pMainGridArea.Children.Count > 0) pMainGridArea.Children.Clear();
            // Emptying the sub-group grid releases frequency and graphics if a previous narrow
            // layout had added them there.
            if (null != pSubGroupGridArea && pSubGroupGridArea.Children.Count > 0) pSubGroupGridArea.Children.Clear();

            Image TitleSplitlineImage;
            Image VerticalSplitLineImage;

            //Configure grid area
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineColumns(2, true, ref pMainGridArea);
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineRows(2, true, ref pSubGroupGridArea);
            // The attached column and row values set here stay on each element, overwriting values
            // left by an earlier layout.
            Grid.SetColumn(pSubGroupGridArea, 0);
            // Inside the sub-group grid, frequency must sit in column 0.
            Grid.SetColumn(pFrequencyGridArea, 0);
            // Graphics moves to row 2 of the sub-group grid, below the new horizontal split line.
            Grid.SetRow(pGraphicGridArea, 2);

            //Horizontal splitline
            GridAreaFunctions.CreateSplitline(false, out TitleSplitlineImage);
            Grid.SetRow(TitleSplitlineImage, 1);

            // The existing section grids are added back unchanged, so their list views keep their
            // items.
            pSubGroupGridArea.Children.Add(pFrequencyGridArea);
            pSubGroupGridArea.Children.Add(TitleSplitlineImage);
            pSubGroupGridArea.Children.Add(pGraphicGridArea);

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out VerticalSplitLineImage);
            Grid.SetColumn(VerticalSplitLineImage, 1);
            // Voltage is set to row 0 of the main grid. Its column stays as set earlier, which is
            // 2 in both layouts.
            Grid.SetRow(pVoltageGridArea, 0);
            // A new pair of split line images is added on each call, because the clears above
            // removed the old ones.
            pMainGridArea.Children.Add(pSubGroupGridArea);
            pMainGridArea.Children.Add(VerticalSplitLineImage);
            pMainGridArea.Children.Add(pVoltageGridArea);
        }

        /// <summary>
        /// Rebuilds the wide layout from existing section grids. It uses the same null checks and
        /// clearing as the narrow version, and places the sections directly in the main grid's
        /// columns 0 to 4.
        /// </summary>
        private void ArrangeDynamicGridWithThreeColumns(ref Grid pMainGridArea
                                                      , ref Grid pSubGroupGridArea
                                                      , ref Grid pFrequencyGridArea
                                                      , ref Grid pVoltageGridArea
                                                      , ref Grid pGraphicGridArea)

        {
            // It returns without changes when the main grid is null.
            if (null == pMainGridArea) return;
            // It needs every section grid, because each one takes a column below.
            if (null == pFrequencyGridArea || null == pVoltageGridArea || null == pGraphicGridArea) return;

            // Clearing the main grid removes the old split lines and frees any sections that were
            // its direct children.
            if (pMainGridArea.Children.Count > 0) pMainGridArea.Children.Clear();
            // Frequency and graphics may still be children of the sub-group grid from a narrow
            // layout. Clearing that grid lets them be added to the main grid.
            if (null != pSubGroupGridArea && pSubGroupGridArea.Children.Count > 0) pSubGroupGridArea.Children.Clear();

            //Configure grid area 
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineColumns(3, true, ref pMainGridArea);
            // Frequency goes into column 0 of the main grid.
            Grid.SetColumn(pFrequencyGridArea, 0);

            Image FreVerticalSplitLineImage;
            Image GfxVerticalSplitLineImage;

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out FreVerticalSplitLineImage);
            Grid.SetColumn(FreVerticalSplitLineImage, 1);

            //Voltage 
            Grid.SetColumn(pVoltageGridArea, 2);

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out GfxVerticalSplitLineImage);
            Grid.SetColumn(GfxVerticalSplitLineImage, 3);

            Grid.SetColumn(pGraphicGridArea, 4);

            // The sections become direct children of the main grid, each placed by the Grid.Column
            // value set above.
            pMainGridArea.Children.Add(pFrequencyGridArea);
            pMainGridArea.Children.Add(FreVerticalSplitLineImage);
            pMainGridArea.Children.Add(pVoltageGridArea);
            pMainGridArea.Children.Add(GfxVerticalSplitLineImage);
            pMainGridArea.Children.Add(pGraphicGridArea);
        }

#endregion

#region For Power

        /// <summary>
        /// Create the grid area for Overclock EasyConfig.
        /// </summary>
        /// <param name="mainUserControl">指定擁有此動態生成區域的 UserControl</param>
        public void Create(UserControl mainUserControl
                         , ref Grid pMainGridArea
                         , ref Grid pSubGroupGridArea
                         , ref Grid pFrequencyGridArea, ref ListView pFrequencyListView, ref ListView pGraphicListView, ref ListView pCoreListView
                         , ref Grid pVoltageGridArea, ref ListView pVoltageListView
                         , ref Grid pPowerGridArea, ref ListView pPowerListView)
        {
            // Variant of Create for pages with a power section. The frequency section holds three
            // list views (frequency, graphics and core), and power takes the place that graphics
            // has in the other overload. The same strict width test chooses the layout.
            if (SystemParameters.PrimaryScreenWidth > MedianScreenWidth)
            {
                this.CreateDynamicGridWithThreeColumns(mainUserControl
                                                     , ref pMainGridArea
                                                     , ref pSubGroupGridArea
                                                     , ref pFrequencyGridArea, ref pFrequencyListView, ref pGraphicListView, ref pCoreListView
                                                     , ref pVoltageGridArea, ref pVoltageListView
                                                     , ref pPowerGridArea, ref pPowerListView
                                                       );
            }
            else
            {
                this.CreateDynamicGridWithTwoColumns(mainUserControl
                                                   , ref pMainGridArea
                                                   , ref pSubGroupGridArea
                                                   , ref pFrequencyGridArea, ref pFrequencyListView, ref pGraphicListView, ref pCoreListView
                                                   , ref pVoltageGridArea, ref pVoltageListView
                                                   , ref pPowerGridArea, ref pPowerListView
                                                     );
            }
        }
      
        /// <summary>
        /// Builds a section with four rows: the header in row 0 and three list views in rows 1, 2
        /// and 3. The grid and each list view follow the same create-when-null, reuse-otherwise
        /// rule as the other section builders.
        /// </summary>
        protected void CreateGrid4ConfigDataEx(OVERCLOCK_CONTROL_TYPE type
                                             , ref UserControl mainUserControl
                                             , ref ListView configDataListView
                                             , ref ListView config1DataListView
                                             , ref ListView config2DataListView
                                             , ref Grid pNewConfigDataGrid)
        {
            // The caller receives a newly created grid through ref when it passed null.
            if (null == pNewConfigDataGrid)
            {
                pNewConfigDataGrid = new Grid();
            }

            // The old definitions are removed before four new rows are added, so rebuilding does
            // not leave extra rows.
            if (pNewConfigDataGrid.ColumnDefinitions.Count > 0) pNewConfigDataGrid.ColumnDefinitions.Clear();
            if (pNewConfigDataGrid.RowDefinitions.Count > 0) pNewConfigDataGrid.RowDefinitions.Clear();

            pNewConfigDataGrid.Background = new SolidColorBrush(Colors.Transparent);

            Grid titleAreaGrid;

            RowDefinition GoalAutoDefinition = new RowDefinition();
            RowDefinition GoalStarDefinition = new RowDefinition();
            RowDefinition GoalStarDefinition1 = new RowDefinition();
            RowDefinition GoalStarDefinition2 = new RowDefinition();

            GoalAutoDefinition.Height = new GridLength(1, GridUnitType.Auto);
            GoalStarDefinition.Height = new GridLength(1, GridUnitType.Star);
            GoalStarDefinition.Height = new GridLength(2, GridUnitType.Auto);
            GoalStarDefinition1.Height = new GridLength(2, GridUnitType.Star);
            GoalStarDefinition1.Height = new GridLength(3, GridUnitType.Auto);
            GoalStarDefinition2.Height = new GridLength(2, GridUnitType.Star);

            // Rows are added in index order 0 to 3, which matches the Grid.Row values set on the
            // children below.
            pNewConfigDataGrid.RowDefinitions.Add(GoalAutoDefinition);
            pNewConfigDataGrid.RowDefinitions.Add(GoalStarDefinition);
            pNewConfigDataGrid.RowDefinitions.Add(GoalStarDefinition1);
            pNewConfigDataGrid.RowDefinitions.Add(GoalStarDefinition2);

            // The first list view goes in row 1, directly under the header.
            if (null == configDataListView)
            {
                configDataListView = new ListView();
            }
            configDataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
            configDataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("PerfTuneListViewItemTemplate");
            configDataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("PerfTuneItemsPanelTemplateEx");
            configDataListView.Background = new SolidColorBrush(Colors.Transparent);
            configDataListView.SelectionMode = SelectionMode.Single;
            configDataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("OverclockListViewItemStyle");

            // Row 1 holds configDataListView.
            Grid.SetRow(configDataListView, 1);

            if (null == config1DataListView)
            {
                config1DataListView = new ListView();
            }
            config1DataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
            config1DataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("PerfTuneListViewItemTemplate");
            config1DataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("PerfTuneItemsPanelTemplateEx");
            config1DataListView.Background = new SolidColorBrush(Colors.Transparent);
            config1DataListView.SelectionMode = SelectionMode.Single;
            config1DataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("OverclockListViewItemStyle");

            // Row 2 holds config1DataListView. In the power layout, this slot receives the
            // graphics list view.
            Grid.SetRow(config1DataListView, 2);

            if (null == config2DataListView)
            {
                config2DataListView = new ListView();
            }
            config2DataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
            config2DataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("PerfTuneListViewItemTemplate");
            config2DataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("PerfTuneItemsPanelTemplateEx");
            config2DataListView.Background = new SolidColorBrush(Colors.Transparent);
            config2DataListView.SelectionMode = SelectionMode.Single;
            config2DataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("OverclockListViewItemStyle");

            // Row 3 holds config2DataListView. In the power layout, this slot receives the core
            // list view.
            Grid.SetRow(config2DataListView, 3);

            // The header icon and text come from the section type, as in the other builders.
            this.CreateGrid4Title(type
                                , ref mainUserControl
                                , out titleAreaGrid
                                 );
            Grid.SetRow(titleAreaGrid, 0);

            // The header and all three list views end up in one section grid.
            pNewConfigDataGrid.Children.Add(titleAreaGrid);
            pNewConfigDataGrid.Children.Add(configDataListView);
            pNewConfigDataGrid.Children.Add(config1DataListView);
            pNewConfigDataGrid.Children.Add(config2DataListView);
        }

        /// <summary>
        /// Narrow layout for the power variant. The left column stacks frequency (with three lists)
        /// above a horizontal split line and the power section, and voltage sits in column 2.
        /// </summary>
        private void CreateDynamicGridWithTwoColumns(UserControl mainUserControl
                                          , ref Grid pMainGridArea
                                          , ref Grid pSubGroupGridArea
                                          , ref Grid pFrequencyGridArea, ref ListView pFrequencyListView, ref ListView pGraphicListView, ref ListView pCoreListView
                                          , ref Grid pVoltageGridArea, ref ListView pVoltageListView
                                          , ref Grid pPowerGridArea, ref ListView pPowerListView)
        {
            Image TitleSplitlineImage;
            Image VerticalSplitLineImage;

            //Configure grid area
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineColumns(2, true, ref pMainGridArea);
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineRows(2, true, ref pSubGroupGridArea);
            // The sub-group grid occupies column 0 of the main grid.
            Grid.SetColumn(pSubGroupGridArea, 0);

            //Fre Area
            this.CreateGrid4ConfigDataEx(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_FREQUENCY
                                       , ref mainUserControl
                                       , ref pFrequencyListView, ref pGraphicListView, ref pCoreListView
                                       , ref pFrequencyGridArea);
            // The frequency section uses the four-row builder so that it can hold the frequency,
            // graphics and core lists.
            Grid.SetRow(pFrequencyGridArea, 0);

            //Power Area
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_POWER
                                     , ref mainUserControl
                                     , ref pPowerListView
                                     , ref pPowerGridArea);
            // Power goes below the split line, in row 2 of the sub-group grid.
            Grid.SetRow(pPowerGridArea, 2);

            //Horizontal splitline
            GridAreaFunctions.CreateSplitline(false, out TitleSplitlineImage);
            // The horizontal split line sits in row 1, between frequency and power.
            Grid.SetRow(TitleSplitlineImage, 1);
            Grid.SetColumn(TitleSplitlineImage, 0);

            // Frequency and power become children of the sub-group grid, so they must be removed
            // from it before being placed anywhere else.
            pSubGroupGridArea.Children.Add(pFrequencyGridArea);
            pSubGroupGridArea.Children.Add(TitleSplitlineImage);
            pSubGroupGridArea.Children.Add(pPowerGridArea);

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out VerticalSplitLineImage);
            // The vertical split line in column 1 separates the left stack from voltage.
            Grid.SetColumn(VerticalSplitLineImage, 1);

            //Voltage
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE
                                     , ref mainUserControl
                                     , ref pVoltageListView
                                     , ref pVoltageGridArea);
            // Voltage sits in row 0 of column 2 of the main grid.
            Grid.SetColumn(pVoltageGridArea, 2);
            Grid.SetRow(pVoltageGridArea, 0);

            // The main grid receives the sub-group grid, the split line and voltage.
            pMainGridArea.Children.Add(pSubGroupGridArea);
            pMainGridArea.Children.Add(VerticalSplitLineImage);
            pMainGridArea.Children.Add(pVoltageGridArea);
        }

        /// <summary>
        /// Wide layout for the power variant: frequency in column 0, voltage in column 2 and power
        /// in column 4, with vertical split lines in columns 1 and 3.
        /// </summary>
        private void CreateDynamicGridWithThreeColumns(UserControl mainUserControl
                                                     , ref Grid pMainGridArea
                                                     , ref Grid pSubGroupGridArea
                                                     , ref Grid pFrequencyGridArea, ref ListView pFrequencyListView, ref ListView pGraphicListView, ref ListView pCoreListView
                                                     , ref Grid pVoltageGridArea, ref ListView pVoltageListView
                                                     , ref Grid pPowerGridArea, ref ListView pPowerListView)

        {
            // Each split line is a separate Image, because one element cannot sit in two cells.
            Image FreVerticalSplitLineImage;
            Image GfxVerticalSplitLineImage;

            //Configure grid area 
            Norrano.UserControls.ControlHelper.GridAreaFunctions.DefineColumns(3, true, ref pMainGridArea);

            //Fre Area
            this.CreateGrid4ConfigDataEx(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_FREQUENCY
                                       , ref mainUserControl
                                       , ref pFrequencyListView, ref pGraphicListView, ref pCoreListView
                                       , ref pFrequencyGridArea);
            // Frequency, with its three lists, takes the leftmost column.
            Grid.SetColumn(pFrequencyGridArea, 0);

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out FreVerticalSplitLineImage);
            // Row 0 is also the default row, so this line only states the placement explicitly.
            Grid.SetRow(FreVerticalSplitLineImage, 0);
            Grid.SetColumn(FreVerticalSplitLineImage, 1);

            //Voltage
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_VOLTAGE
                                     , ref mainUserControl
                                     , ref pVoltageListView, ref pVoltageGridArea);
            // Voltage takes the middle column.
            Grid.SetColumn(pVoltageGridArea, 2);

            //Vertical splitline
            GridAreaFunctions.CreateSplitline(true, out GfxVerticalSplitLineImage);
            // The second split line sits between voltage and power.
            Grid.SetColumn(GfxVerticalSplitLineImage, 3);

            //Power Area
            this.CreateGrid4ConfigData(OVERCLOCK_CONTROL_TYPE.OVERCLOCK_CONTROL_TYPE_POWER
                                     , ref mainUserControl
                                     , ref pPowerListView
                                     , ref pPowerGridArea);
            // Power takes the rightmost column.
            Grid.SetColumn(pPowerGridArea, 4);

            // The order of these additions changes only z-order. Each element's cell comes from
            // its Grid.Column value.
            pMainGridArea.Children.Add(pPowerGridArea);
            pMainGridArea.Children.Add(FreVerticalSplitLineImage);
            pMainGridArea.Children.Add(pVoltageGridArea);
            pMainGridArea.Children.Add(GfxVerticalSplitLineImage);
            pMainGridArea.Children.Add(pFrequencyGridArea);
        }

#endregion
    }
}
