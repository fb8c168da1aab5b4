using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using Norrano.UserControls.ControlHelper;
using Norrano.EasyTune.Overclock;

namespace EasyTune.GridControlHelper
{
	class PowerProtectionGridArea
	{
		#region Definition

		public PowerProtectionGridArea()
		{
			MedianScreenWidth = 1200;
		}

		public int MedianScreenWidth
		{
			get;
			set;
		}

		#endregion

		#region Public methods

		public void Create(UserControl mainUserControl,
								ref Grid pMainGridArea,
								ref Grid pSubGroupGridArea,
								ref Grid pPhaseGridArea, ref ListView pPhaseListView,
								ref Grid pVoltageGridArea, ref ListView pVoltageListView,
								ref Grid pFrequencyGridArea, ref ListView pFrequencyListView)
		{
			// Dynamic creation of sub-grids depending on the screen resolution.
			if (SystemParameters.PrimaryScreenWidth > MedianScreenWidth)
			{
				// -- Use three columns to layout the sub-grids
				CreateDynamicGridWithThreeColumns(mainUserControl, ref pMainGridArea, ref pSubGroupGridArea,
								ref pPhaseGridArea, ref pPhaseListView, 
								ref pVoltageGridArea, ref pVoltageListView, ref pFrequencyGridArea, ref pFrequencyListView);
			}
			else
			{
				// -- Use two columns to layout the sub-grids
				CreateDynamicGridWithTwoColumns(mainUserControl, ref pMainGridArea, ref pSubGroupGridArea,
							ref pPhaseGridArea, ref pPhaseListView, 
							ref pVoltageGridArea, ref pVoltageListView, ref pFrequencyGridArea, ref pFrequencyListView);
			}
		}

		public void Arrange(ref Grid pMainGridArea,
						ref Grid pSubGroupGridArea,
						ref Grid pPhaseGridArea, ref Grid pVoltageGridArea, ref Grid pFrequencyGridArea)
		{
			// Dynamic creation of sub-grids depending on the screen resolution.
			if (SystemParameters.PrimaryScreenWidth > MedianScreenWidth)
			{
				// -- Use three columns to layout the sub-grids
				ArrangeDynamicGridWithThreeColumns(ref pMainGridArea, ref pSubGroupGridArea,
					ref pPhaseGridArea, ref pVoltageGridArea, ref pFrequencyGridArea);
			}
			else
			{
				// -- Use two columns to layout the sub-grids
				ArrangeDynamicGridWithTwoColumns(ref pMainGridArea, ref pSubGroupGridArea,
						ref pPhaseGridArea, ref pVoltageGridArea, ref pFrequencyGridArea);
			}
		}

		#endregion

		#region Protected/Private methods

		protected void CreateGrid4Title(VoltageControlTypes type, ref UserControl mainUserControl, out Grid pNewTitleGrid)
		{
			pNewTitleGrid = new Grid();

			ColumnDefinition column0 = new ColumnDefinition();
			ColumnDefinition column1 = new ColumnDefinition();

			column0.Width = new GridLength(1.0f, GridUnitType.Auto);
			column1.Width = new GridLength(2.0f, GridUnitType.Star);

			pNewTitleGrid.ColumnDefinitions.Add(column0);
			pNewTitleGrid.ColumnDefinitions.Add(column1);
			pNewTitleGrid.ShowGridLines = false;

			Uri pUri = null;

			// Setup Text style
			switch (type)
			{
				case VoltageControlTypes.Frequency:
					pUri = new Uri("pack://application:,,,/Images/3DP_FREQUENCY_ICON.png", UriKind.RelativeOrAbsolute);
					break;

				case VoltageControlTypes.Phase:
					pUri = new Uri("pack://application:,,,/Images/3DP_PHASE_ICON.png", UriKind.RelativeOrAbsolute);
					break;

				case VoltageControlTypes.Voltage:
					pUri = new Uri("pack://application:,,,/Images/3DP_VOLTAGE_ICON.png", UriKind.RelativeOrAbsolute);
					break;

				default:
					throw new IndexOutOfRangeException();
			}

			Image pIconImage = new Image();
			pIconImage.Source = new BitmapImage(pUri);
			Grid.SetColumn(pIconImage, 0);

			TextBlock pTitleText = new TextBlock();
			pTitleText.Text = type.ToString();
			pTitleText.Style = (Style)mainUserControl.FindResource("Header2TextStyle");
			Grid.SetColumn(pTitleText, 1);

			// Add items into title grid
			pNewTitleGrid.Children.Add(pIconImage);
			pNewTitleGrid.Children.Add(pTitleText);
		}

		protected void CreateGrid4ConfigData(VoltageControlTypes type, ref UserControl mainUserControl,
					ref ListView configDataListView,
					ref Grid pNewConfigDataGrid)
		{
			if (pNewConfigDataGrid == null)
			{
				pNewConfigDataGrid = new Grid();
			}

			if (pNewConfigDataGrid.ColumnDefinitions.Count > 0)
			{
				pNewConfigDataGrid.ColumnDefinitions.Clear();
			}

			if (pNewConfigDataGrid.RowDefinitions.Count > 0)
			{
				pNewConfigDataGrid.RowDefinitions.Clear();
			}

			pNewConfigDataGrid.Background = new SolidColorBrush(Colors.Transparent);

			Grid pTitleGrid;

			// Create grid
			RowDefinition row0 = new RowDefinition();
			RowDefinition row1 = new RowDefinition();

			row0.Height = new GridLength(1.0f, GridUnitType.Auto);
			row1.Height = new GridLength(1.0f, GridUnitType.Star);

			// Combine the two rows
			pNewConfigDataGrid.RowDefinitions.Add(row0);
			pNewConfigDataGrid.RowDefinitions.Add(row1);

			// Inilialize list view
			if (configDataListView == null)
			{
				configDataListView = new ListView();
			}

			configDataListView.Template = (ControlTemplate)mainUserControl.FindResource("ListViewTemplate");
			configDataListView.ItemTemplate = (DataTemplate)mainUserControl.FindResource("PerfTuneListViewItemTemplate");
			configDataListView.ItemsPanel = (ItemsPanelTemplate)mainUserControl.FindResource("PerfTuneItemsPanelTemplateEx");
			configDataListView.Background = new SolidColorBrush(Colors.Transparent);
			configDataListView.SelectionMode = SelectionMode.Single;

			configDataListView.ItemContainerStyle = (Style)mainUserControl.FindResource("PhaseListViewItemStyle");

			Grid.SetRow(configDataListView, 1);

			// Call this function to create title grid above list view
			CreateGrid4Title(type, ref mainUserControl, out pTitleGrid);
			Grid.SetRow(pTitleGrid, 0);

			// Add items into new grid
			pNewConfigDataGrid.Children.Add(pTitleGrid);
			pNewConfigDataGrid.Children.Add(configDataListView);
		}

		private void CreateDynamicGridWithTwoColumns(UserControl mainUserControl,
							ref Grid pMainGridArea,
							ref Grid pSubGroupGridArea,
							ref Grid pPhaseGridArea, ref ListView pPhaseListView,
							ref Grid pVoltageGridArea, ref ListView pVoltageListView,
							ref Grid pFrequencyGridArea, ref ListView pFrequencyListView)
		{
			// -- Use two columns to layout the sub-grids

			// Create grid area to wrap all sub-grids and split lines
			GridAreaFunctions.DefineColumns(2, true, ref pMainGridArea); //2: set the column count; true: means divide them equally

			// Create a grid area to place the pVoltageGridArea and pFrequencyGridArea
			GridAreaFunctions.DefineRows(2, true, ref pSubGroupGridArea); //2: set the row count; true: means divide them equally

			// Place the pSubGroupGridArea into column 2
			Grid.SetColumn(pSubGroupGridArea, 2); //pPowerProtectionGridArea is the grid contains the below three sub-grids.
			
			// Create the sub-grids (the item of pMainGridArea)
			// -- Phase sub-grid (column 0 of main grid)
			CreateGrid4ConfigData(VoltageControlTypes.Phase, ref mainUserControl,
							ref pPhaseListView, ref pPhaseGridArea);
			Grid.SetColumn(pPhaseGridArea, 0);

			// -- Create vertical split line for Phase and other grids
			Image pVSplitImage;
			GridAreaFunctions.CreateSplitline(true, out pVSplitImage); //true to create a vertical split line

			// Set the vertical split line to column 1
			Grid.SetColumn(pVSplitImage, 1);

			// Create child grid (item of pSubGroupGridArea)
			// -- Voltage sub-grid (row 0 of pSubGroupGridArea)
			CreateGrid4ConfigData(VoltageControlTypes.Voltage, ref mainUserControl,
					ref pVoltageListView, ref pVoltageGridArea);

			// Put this column into row 0 of pSubGroupGridArea
			Grid.SetRow(pVoltageGridArea, 0);

			// -- Create horizontal split line for Voltage and Frequency grids
			Image pHSplitImage;
			GridAreaFunctions.CreateSplitline(false, out pHSplitImage); //false to create a horizontal split line

			// Set the horizontal split line to row 1
			Grid.SetRow(pHSplitImage, 1); // put it as a row into pSubGroupGridArea

			// -- Frequency sub-grid (row 2 of pSubGroupGridArea)
			CreateGrid4ConfigData(VoltageControlTypes.Frequency, ref mainUserControl, 
						ref pFrequencyListView, ref pFrequencyGridArea);

			Grid.SetRow(pFrequencyGridArea, 2); //3rd row of pSubGroupGridArea

			// Append sub-grids to the area
			pSubGroupGridArea.Children.Add(pVoltageGridArea); // First row of pSubGroupGridArea
			pSubGroupGridArea.Children.Add(pHSplitImage);   //Second row of pSubGroupGridArea
			pSubGroupGridArea.Children.Add(pFrequencyGridArea); //Third row of pSubGroupGridArea

			// Append sub-grids to the area
			pMainGridArea.Children.Add(pPhaseGridArea); // First column of the pPowerProtectionGridArea
			pMainGridArea.Children.Add(pVSplitImage);   // Second column of the pPowerProtectionGridArea
			pMainGridArea.Children.Add(pSubGroupGridArea); // Third column of the pPowerProtectionGridArea

		}

		private void CreateDynamicGridWithThreeColumns(UserControl mainUserControl,
									ref Grid pMainGridArea,
									ref Grid pSubGroupGridArea,
									ref Grid pPhaseGridArea, ref ListView pPhaseListView,
									ref Grid pVoltageGridArea, ref ListView pVoltageListView,
									ref Grid pFrequencyGridArea, ref ListView pFrequencyListView)
		{
			// Create grid area to wrap all sub-grids and split lines
			GridAreaFunctions.DefineColumns(3, true, ref pMainGridArea); //3: set the column count; true: means divide them equally

			// -- Phase sub-grid (column 0 of main grid)
			CreateGrid4ConfigData(VoltageControlTypes.Phase, ref mainUserControl,
									ref pPhaseListView, ref pPhaseGridArea);
			Grid.SetColumn(pPhaseGridArea, 0);

			// -- Vertical split line
			Image pVSplitImage;
			GridAreaFunctions.CreateSplitline(true, out pVSplitImage); //true to create a vertical split line

			// Place it into column 1
			Grid.SetColumn(pVSplitImage, 1);

			// -- Voltage sub-grid (column 2 of main grid)
			CreateGrid4ConfigData(VoltageControlTypes.Voltage, ref mainUserControl,
					ref pVoltageListView, ref pVoltageGridArea);
			Grid.SetColumn(pVoltageGridArea, 2);

			// -- Another vertical split line
			Image pAnotherVSplitImage;
			GridAreaFunctions.CreateSplitline(true, out pAnotherVSplitImage); //true to create a vertical split line

			// Place it into column 3
			Grid.SetColumn(pAnotherVSplitImage, 3);

			// -- Frequency sub-grid (column 4 of main grid)
			CreateGrid4ConfigData(VoltageControlTypes.Frequency, ref mainUserControl, 
						ref pFrequencyListView, ref pFrequencyGridArea);
			Grid.SetColumn(pFrequencyGridArea, 4);// Place it into column 4

			// -- Append sub-grid into the main grid area
			pMainGridArea.Children.Add(pPhaseGridArea);
			pMainGridArea.Children.Add(pVSplitImage);
			pMainGridArea.Children.Add(pVoltageGridArea);
			pMainGridArea.Children.Add(pAnotherVSplitImage);
			pMainGridArea.Children.Add(pFrequencyGridArea);

		}

		// -- Use two columns to layout the sub-grids
		private void ArrangeDynamicGridWithTwoColumns(ref Grid pMainGridArea,
					 ref Grid pSubGroupGridArea,
					 ref Grid pPhaseGridArea, ref Grid pVoltageGridArea, ref Grid pFrequencyGridArea)
		{
			if (pMainGridArea == null)
			{
				return;
			}

			if (pPhaseGridArea == null || pVoltageGridArea == null || pFrequencyGridArea == null)
			{
				return;
			}

			// Clean existed grid
			if (pMainGridArea.Children.Count > 0)
			{
				pMainGridArea.Children.Clear();
			}

			// Create grid area to wrap all sub-grids and split lines
			GridAreaFunctions.DefineColumns(2, true, ref pMainGridArea); //2: set the column count; true: means divide them equally

			if (null != pSubGroupGridArea && pSubGroupGridArea.Children.Count > 0) pSubGroupGridArea.Children.Clear();

			// Create a grid area to place the pVoltageGridArea and pFrequencyGridArea
			GridAreaFunctions.DefineRows(2, true, ref pSubGroupGridArea); //2: set the row count; true: means divide them equally

			// Place the pPhaseGridArea into column 0, 
			Grid.SetColumn(pPhaseGridArea, 0);

			Image pVSplitImage;
			GridAreaFunctions.CreateSplitline(true, out pVSplitImage); //true to create a vertical split line

			// Set the vertical split line to column 1
			Grid.SetColumn(pVSplitImage, 1);

			// Place the pSubGroupGridArea into column 2
			Grid.SetColumn(pSubGroupGridArea, 2); //pPowerProtectionGridArea is the grid contains the below three sub-grids.

			// child sub-grids
			Grid.SetRow(pVoltageGridArea, 0);      //1st row of pSubGroupGridArea
			Grid.SetRow(pFrequencyGridArea, 2);    //3rd row pf pSubGorupGridArea

			Image pHSplitImage;
			GridAreaFunctions.CreateSplitline(false, out pHSplitImage); //false to create a horizontal split line
			Grid.SetRow(pHSplitImage, 1);    //Second row of pSubGroupGridArea

			// Append child sub-grids into grid for apply landing position
			pSubGroupGridArea.Children.Add(pVoltageGridArea);     //1st row
			pSubGroupGridArea.Children.Add(pHSplitImage);     //2nd row
			pSubGroupGridArea.Children.Add(pFrequencyGridArea);   //3rd row

			// Append sub-grids to the main grid area
			pMainGridArea.Children.Add(pPhaseGridArea); // First column of the pPowerProtectionGridArea
			pMainGridArea.Children.Add(pVSplitImage);   // Second column of the pPowerProtectionGridArea
			pMainGridArea.Children.Add(pSubGroupGridArea); // Third column of the pPowerProtectionGridArea
		}

		// Use three columns to layout the sub-grids
		private void ArrangeDynamicGridWithThreeColumns(ref Grid pMainGridArea,
					 ref Grid pSubGroupGridArea,
					 ref Grid pPhaseGridArea, ref Grid pVoltageGridArea, ref Grid pFrequencyGridArea)
		{
			if (pMainGridArea == null)
			{
				return;
			}

			if (pPhaseGridArea == null || pVoltageGridArea == null || pFrequencyGridArea == null)
			{
				return;
			}

			// Clean existed grid
			if (pMainGridArea.Children.Count > 0)
			{
				pMainGridArea.Children.Clear();
			}

			if (pSubGroupGridArea != null)
			{
				if (pSubGroupGridArea.Children.Count > 0)
				{
					pSubGroupGridArea.Children.Clear();
				}
			}

			// create grid area to wrap all sub-grids and split lines
			GridAreaFunctions.DefineColumns(3, true, ref pMainGridArea); //3: set the column count; true: means divide them equally

			// Place the pPhaseGridArea into column 0, 
			Grid.SetColumn(pPhaseGridArea, 0);

			Image pVSplitImage;
			GridAreaFunctions.CreateSplitline(true, out pVSplitImage); //true to create a vertical split line
			Grid.SetColumn(pVSplitImage, 1); // set the vertical split line to column 1

			// Place the pVoltageGridArea into column 2
			Grid.SetColumn(pVoltageGridArea, 2);

			Image pAnotherVSplitImage;
			GridAreaFunctions.CreateSplitline(true, out pAnotherVSplitImage); //true to create a vertical split line
			Grid.SetColumn(pAnotherVSplitImage, 3); // set the vertical split line

			// Place the pFrequencyGridArea into column 4
			Grid.SetColumn(pFrequencyGridArea, 4);

			// Append sub-grids into grid for apply landing position
			pMainGridArea.Children.Add(pPhaseGridArea); // First column of the pPowerProtectionGridArea
			pMainGridArea.Children.Add(pVSplitImage);   // Second column of the pPowerProtectionGridArea
			pMainGridArea.Children.Add(pVoltageGridArea);
			pMainGridArea.Children.Add(pAnotherVSplitImage);   // Fourth column of the pPowerProtectionGridArea
			pMainGridArea.Children.Add(pFrequencyGridArea);
		}
		#endregion
	}
}
