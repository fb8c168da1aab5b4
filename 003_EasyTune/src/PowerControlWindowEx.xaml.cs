/*
 * Shows the frequency, voltage and phase settings from a PowerProtectionControl as three list
 * views of sliders, tracks unsaved edits, and writes back or discards them. Each group keeps the
 * raw TuningConfigData list read from the manager next to a ControlConfigDataCollection built from
 * it by TuningConfigDataConverter and bound to the view. Data is first read on Loaded; moving a
 * slider recomputes the change state from the collections' IsChanged flags, which drives the Apply
 * and Cancel buttons and the UnsavedChanges recorder. Apply converts and sends each changed group,
 * then resets the views and flags; SaveConfiguration runs the same path without a click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Norrano.EasyTune.Common;
using Norrano.EasyTune.Common.Overclock.Voltage;
using Norrano.EasyTune.DataStructure;
using Norrano.EasyTune.Overclock;


namespace EasyTune
{
	/// <summary>
	/// Logic for PowerControlWindowEx.xaml
	/// </summary>
	public partial class PowerControlWindowEx : UserControl
	{
		private const string STR_MESSAGEBOX_TITLE = "Easy Tune";

		/// <summary>
		/// Raised by SaveConfiguration only after a successful apply, with null event arguments.
		/// </summary>
		public event EventHandler SaveConfigurationCompleted;
		private PowerProtectionControl m_powerProtectionMgr;
        private UnsavedChanges m_unsavedChangesRecorder = null;
		private TuningConfigDataConverter m_configDataConverter;

		/// <summary>
		/// Each *SrcOrg list holds the TuningConfigData read from the manager; the matching *Src
		/// collection is built from it and bound to a list view, and Apply converts both back into
		/// save data.
		/// </summary>
		private List<TuningConfigData> m_frequencySrcOrg;
		private ControlConfigDataCollection m_frequencySrc;

		private List<TuningConfigData> m_voltageSrcOrg;
		private ControlConfigDataCollection m_voltageSrc;

		private List<TuningConfigData> m_phaseSrcOrg;
		private ControlConfigDataCollection m_phaseSrc;

		/// <summary>
		/// Set by btnApplyButton_Click so that SaveConfiguration, which calls the handler directly,
		/// can tell whether the apply threw.
		/// </summary>
		private bool m_applyFailed = false;

        public PowerControlWindowEx() : this(null)
        {
        }

		public PowerControlWindowEx(PowerProtectionControl oPowerManager) 
		{
			InitializeComponent();

			m_configDataConverter = new TuningConfigDataConverter();
			m_frequencySrcOrg = new List<TuningConfigData>();
			m_frequencySrc = new ControlConfigDataCollection();
			m_voltageSrcOrg = new List<TuningConfigData>();
			m_voltageSrc = new ControlConfigDataCollection();
			m_phaseSrcOrg = new List<TuningConfigData>();
			m_phaseSrc = new ControlConfigDataCollection();

			// The collections are created before InitObjects, but they are filled only when the
			// Loaded event fires.
			InitObjects(oPowerManager);
		}


		/// <summary>
		/// Applies pending edits when the recorder's save flag is set; when nothing is pending it
		/// only clears the flags and does not raise SaveConfigurationCompleted.
		/// </summary>
		public void SaveConfiguration()
		{
			bool bIsChange = false;

            m_unsavedChangesRecorder.GetSaveFlag(out bIsChange);
			if (bIsChange == false)
			{
                m_unsavedChangesRecorder.SetFlags(false, false);
				return;
			}
			btnApplyButton_Click(null, null);
			// After a failed apply the flags are left untouched, so the edits stay pending and
			// Apply and Cancel stay enabled.
			if (m_applyFailed)
			{
				return;
			}
            m_unsavedChangesRecorder.SetFlags(false, false);

			if (SaveConfigurationCompleted == null)
			{
				return;
			}
			SaveConfigurationCompleted(this, null);
		}


        #region Initialize, Uninitialize

		private void InitObjects(PowerProtectionControl oPowerManager)
		{
			this.Loaded += new System.Windows.RoutedEventHandler(PowerControlWindow_Loaded);
			this.Unloaded += new System.Windows.RoutedEventHandler(PowerControlWindow_Unloaded);

			try
			{
				// A null manager, as passed by the parameterless constructor, makes the control
				// create its own PowerProtectionControl.
				if (oPowerManager != null)
				{
					m_powerProtectionMgr = oPowerManager;
				}
				else
				{
					m_powerProtectionMgr = new PowerProtectionControl();
				}
                ResetUnsavedChangeFlag();
			}
			catch (Exception e)
			{
				Norrano.Diagnostics.DebugConsole.WriteLine(e, EventLogEntryType.Warning);
                Norrano.UserControls.CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, e.Message);
			}
			return;
		}


        /// <summary>
        /// Creates the recorder the first time it is needed, marks everything as saved and disables
        /// both Apply and Cancel.
        /// </summary>
        private void ResetUnsavedChangeFlag()
        {
            if (m_unsavedChangesRecorder == null)
            {
                m_unsavedChangesRecorder = new UnsavedChanges();
            }

            m_unsavedChangesRecorder.SetFlags(false, false);
            _btnApplySetting.IsEnabled = false;
            _btnCancelSetting.IsEnabled = false;

            return;
        }


        /// <summary>
        /// Recomputes the change state from the data and not from the slider that moved, so moving
        /// a slider back to its original position turns the buttons off again.
        /// </summary>
        private void RefreshUnsavedChangeFlag()
        {
            bool bIsChange = false;
            bIsChange = IsConfigurationChange();

            m_unsavedChangesRecorder.SetChangeFlag(bIsChange);
            _btnApplySetting.IsEnabled = bIsChange;
            _btnCancelSetting.IsEnabled = bIsChange;

            return;
        }


        /// <summary>
        /// Returns true as soon as any item in the frequency, voltage or phase collection reports
        /// IsChanged; all three empty gives false.
        /// </summary>
        private bool IsConfigurationChange()
        {
            bool bIsChanged = false;

            foreach (ControlConfigData odata in m_frequencySrc)
            {
                if (odata.IsChanged == false)
                {
                    continue;
                }
                bIsChanged = true;
                break;
            }
            if (bIsChanged == true)
            {
                return bIsChanged;
            }

            foreach (ControlConfigData odata in m_voltageSrc)
            {
                if (odata.IsChanged == false)
                {
                    continue;
                }
                bIsChanged = true;
                break;
            }
            if (bIsChanged == true)
            {
                return bIsChanged;
            }

            foreach (ControlConfigData odata in m_phaseSrc)
            {
                if (odata.IsChanged == false)
                {
                    continue;
                }
                bIsChanged = true;
                break;
            }
            if (bIsChanged == true)
            {
                return bIsChanged;
            }

            return bIsChanged;
        }


		/// <summary>
		/// Moves every item's CurrentIndex to its ActiveIndex and clears IsStyleChanged. When both
		/// indexes are 0, CurrentIndex is first set to 1 and then back to 0; in every other case it
		/// is set to 0 and then to ActiveIndex, for example ActiveIndex 3 gives 0 and then 3.
		/// </summary>
		private void RefreshGroupListView(ref ControlConfigDataCollection pControlConfigDatas)
		{
			int nCurrentIndex = 0;

			foreach (ControlConfigData odata in pControlConfigDatas)
			{
				nCurrentIndex = 0;
				if (odata.ActiveIndex == 0 && odata.CurrentIndex == 0)
				{
					nCurrentIndex = 1;
				}

				odata.CurrentIndex = nCurrentIndex;
				odata.CurrentIndex = odata.ActiveIndex;
				odata.IsStyleChanged = false;
			}

			return;
		}
        #endregion


		#region Event Handler

		private void PowerControlWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
            // Each Init method catches its own exceptions, so a group that fails to load leaves
            // its list empty without stopping the other groups.
            InitFrequencyData();
            InitVoltageData();
            InitPhaseData();

			return;
		}


		private void PowerControlWindow_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{

		}


		/// <summary>
		/// A group is converted and sent only when at least one of its items changed. The break
		/// makes the whole group go through ToSaveTunningConfigData and SetData once, not once per
		/// changed item. Groups are sent in the order frequency, phase, voltage. An exception skips
		/// the groups that remain and the view reset, and it sets m_applyFailed.
		/// </summary>
		private void btnApplyButton_Click(object sender, RoutedEventArgs e)
		{
			List<SaveTunningConfigData> frequencySave = new List<SaveTunningConfigData>();
			List<SaveTunningConfigData> phaseSave = new List<SaveTunningConfigData>();
			List<SaveTunningConfigData> voltageSave = new List<SaveTunningConfigData>();

			m_applyFailed = false;

			try
			{
				foreach (ControlConfigData odata in m_frequencySrc)
				{
					if (odata.IsChanged == false)
					{
						continue;
					}

					m_configDataConverter.ToSaveTunningConfigData(ref m_frequencySrcOrg, ref m_frequencySrc, ref frequencySave);
					m_powerProtectionMgr.SetData(PowerProtectionTypes.Frequency, ref frequencySave);
					break;
				}
				foreach (ControlConfigData odata in m_phaseSrc)
				{
					if (odata.IsChanged == false)
					{
						continue;
					}

					m_configDataConverter.ToSaveTunningConfigData(ref m_phaseSrcOrg, ref m_phaseSrc, ref phaseSave);
					m_powerProtectionMgr.SetData(PowerProtectionTypes.Phase, ref phaseSave);
					break;
				}
				foreach (ControlConfigData odata in m_voltageSrc)
				{
					if (odata.IsChanged == false)
					{
						continue;
					}

					m_configDataConverter.ToSaveTunningConfigData(ref m_voltageSrcOrg, ref m_voltageSrc, ref voltageSave);
					m_powerProtectionMgr.SetData(PowerProtectionTypes.Voltage, ref voltageSave);
					break;
				}

				// After sending, sliders are moved to the active index and the change flags are
				// cleared.
				RefreshFrequencyListView();
				RefreshPhaseListView();
				RefreshVoltageListView();

                this.ResetUnsavedChangeFlag();
			}
			catch(Exception ex)
			{
				m_applyFailed = true;
				Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
				Norrano.UserControls.CustomMessageBox.Show(STR_MESSAGEBOX_TITLE, ex.Message);
			}


			return;
		}


		/// <summary>
		/// Undoes only the items that report a change, then clears the flags and disables both
		/// buttons.
		/// </summary>
		private void btnCancelButton_Click(object sender, RoutedEventArgs e)
		{
			foreach (ControlConfigData odata in m_frequencySrc)
			{
				if (odata.IsChanged == false)
				{
					continue;
				}
				odata.Undo();
			}

			foreach (ControlConfigData odata in m_phaseSrc)
			{
				if (odata.IsChanged == false)
				{
					continue;
				}
				odata.Undo();
			}

			foreach (ControlConfigData odata in m_voltageSrc)
			{
				if (odata.IsChanged == false)
				{
					continue;
				}
				odata.Undo();
			}

            ResetUnsavedChangeFlag();
			return;
		}

		private void ListViewItem_Loaded(object sender, RoutedEventArgs e)
		{
			ListViewItem oCurrentItem = sender as ListViewItem;
			if (oCurrentItem == null)
			{
				return;
			}

			ControlConfigData oControlConfigData = oCurrentItem.DataContext as ControlConfigData;
			if (oControlConfigData == null)
			{
				return;
			}

			// Takes the first Slider found depth-first in the item's visual tree.
			Slider oCurrentSlider = GetVisualChild<Slider>(oCurrentItem);
			if (oCurrentSlider == null)
			{
				return;
			}

			// Slider values are indexes into Parameters, so 5 parameters give a range of 0 to 4.
			// An item with no parameters keeps its XAML maximum and is not watched for changes.
			if (oControlConfigData.Parameters.Count > 0)
			{
				oCurrentSlider.Maximum = oControlConfigData.Parameters.Count - 1;

				oCurrentSlider.ValueChanged += Slider_ValueChanged;
			}				

			return;
		}


		/// <summary>
		/// Mirrors ListViewItem_Loaded and detaches the handler, so a container that loads again is
		/// not subscribed twice.
		/// </summary>
		private void ListViewItem_Unloaded(object sender, RoutedEventArgs e)
		{
			ListViewItem oCurrentItem = sender as ListViewItem;
			if (oCurrentItem == null)
			{
				return;
			}

			ControlConfigData oControlConfigData = oCurrentItem.DataContext as ControlConfigData;
			if (oControlConfigData == null)
			{
				return;
			}

			Slider oCurrentSlider = GetVisualChild<Slider>(oCurrentItem);
			if (oCurrentSlider == null)
			{
				return;
			}

			if (oControlConfigData.Parameters.Count > 0)
			{
				oCurrentSlider.Maximum = oControlConfigData.Parameters.Count - 1;

				oCurrentSlider.ValueChanged -= Slider_ValueChanged;
			}				

			return;
		}


		private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Slider oCurrentSlider = null; 
			oCurrentSlider = sender as Slider;
			if (oCurrentSlider == null)
			{
				return;
			}

            RefreshUnsavedChangeFlag();

			return;
		}


		/// <summary>
		/// Reloads all three groups from the manager. The work is posted to the application
		/// dispatcher with BeginInvoke because it changes collections bound to the UI. Exceptions
		/// are only logged.
		/// </summary>
		private void PowerProtectionControl_Changed(object sender, EventArgs e)
		{
			Application.Current.Dispatcher.BeginInvoke(
				System.Windows.Threading.DispatcherPriority.Normal,
				new ThreadStart(delegate()
				{
					try
					{
						RefreshFrequencyData();
						RefreshVoltageData();
						RefreshPhaseData();
					}
					catch (Exception ex)
					{
						Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
					}
				}
			));

			return;
		}
		#endregion


		#region Frequency

		/// <summary>
		/// GetData fills the raw list by ref, the converter builds the bound collection from it,
		/// and only then is the view bound. If this throws, the view stays unbound.
		/// </summary>
		private void InitFrequencyData()
		{
			try
			{
				m_powerProtectionMgr.GetData(PowerProtectionTypes.Frequency, ref m_frequencySrcOrg);
                m_configDataConverter.ToControlConfigData(ref this.m_frequencySrcOrg, ref this.m_frequencySrc);
                _frequencyListView.ItemsSource = this.m_frequencySrc;
			}
			catch(Exception ex)
			{
				Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
			}


			return;
		}

		/// <summary>
		/// Re-reads the raw list and rebuilds the collection in place. It changes neither
		/// ItemsSource nor the unsaved-change flags.
		/// </summary>
		private void RefreshFrequencyData()
		{
			if (m_powerProtectionMgr == null)
			{
				return;
			}

			try
			{
				m_powerProtectionMgr.GetData(PowerProtectionTypes.Frequency, ref m_frequencySrcOrg);
				m_configDataConverter.ToControlConfigData(ref m_frequencySrcOrg, ref m_frequencySrc);
			}
			catch (Exception ex)
			{
				Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Error);
			}
	
			return;
		}


		private void RefreshFrequencyListView()
		{
			RefreshGroupListView(ref this.m_frequencySrc);

			return;
		}
		#endregion


        #region Voltage

        private void InitVoltageData()
        {
            try
            {
                m_powerProtectionMgr.GetData(PowerProtectionTypes.Voltage, ref m_voltageSrcOrg);
                m_configDataConverter.ToControlConfigData(ref this.m_voltageSrcOrg, ref this.m_voltageSrc);

                _voltageListView.ItemsSource = this.m_voltageSrc;
            }
            catch (Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
            }
            return;
        }

        /// <summary>
        /// Same steps as RefreshFrequencyData for the voltage group.
        /// </summary>
        private void RefreshVoltageData()
        {
            if (this.m_powerProtectionMgr == null)
            {
                return;
            }

            try
            {
                this.m_powerProtectionMgr.GetData(PowerProtectionTypes.Voltage, ref m_voltageSrcOrg);
                this.m_configDataConverter.ToControlConfigData(ref m_voltageSrcOrg, ref m_voltageSrc);
            }
            catch (Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
            }

            return;
        }


		private void RefreshVoltageListView()
		{
			RefreshGroupListView(ref this.m_voltageSrc);

			return;
		}
		#endregion


		#region Phase

		private void InitPhaseData()
		{
			try
			{
				m_powerProtectionMgr.GetData(PowerProtectionTypes.Phase, ref m_phaseSrcOrg);
                m_configDataConverter.ToControlConfigData(ref this.m_phaseSrcOrg, ref this.m_phaseSrc);

                _phaseListView.ItemsSource = this.m_phaseSrc;
			}
			catch(Exception ex)
			{
				Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
			}

			return;
		}

		/// <summary>
		/// Same steps as RefreshFrequencyData for the phase group.
		/// </summary>
		private void RefreshPhaseData()
		{
            if (this.m_powerProtectionMgr == null)
			{
				return;
			}

            try
            {
                this.m_powerProtectionMgr.GetData(PowerProtectionTypes.Phase, ref m_phaseSrcOrg);
                this.m_configDataConverter.ToControlConfigData(ref m_phaseSrcOrg, ref m_phaseSrc);
            }
            catch (Exception ex)
            {
                Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
            }
			return;
		}
		

		private void RefreshPhaseListView()
		{
			RefreshGroupListView(ref this.m_phaseSrc);
		}
		#endregion



		#region Auto Arrange Grids

		public void ArrangeGrids()
		{
           
		}
		#endregion


		/// <summary>
		/// Searches the visual tree below the given element for the first child of type T.
		/// </summary>
		private static T GetVisualChild<T>(DependencyObject parent) where T : Visual
		{
			// Searches depth-first: each child is tested, then its whole subtree, before its next
			// sibling. It returns null when no match exists.
			T child = default(T);
			int numVisuals = VisualTreeHelper.GetChildrenCount(parent);

			for (int i = 0; i < numVisuals; i++)
			{
				Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
				child = v as T;
				if (child == null)
				{
					child = GetVisualChild<T>(v);
				}
				if (child != null)
				{
					break;
				}
			}
			return child;
		}

        
	}
}
