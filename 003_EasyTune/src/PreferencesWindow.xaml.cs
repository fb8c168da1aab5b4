/*
 * Preferences dialog whose check boxes write each option to PreferencesControl as soon as they are
 * clicked. The constructor reads the stored overclock, fan and apply options and mirrors them in
 * plain properties. Closing the dialog with the overclock box checked hands a path next to the
 * running assembly to AppRunOnce. The ShowApplyCheckboxOption dependency property shows or
 * collapses the apply check box. The custom title bar drags the window and maximizes it on
 * double-click.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Norrano.EasyTune.Preferences;
using System.IO;
using System.Reflection;

namespace EasyTune
{
	/// <summary>
	/// Logic for PreferencesWindow.xaml
	/// </summary>
	public partial class PreferencesWindow : Window
	{
		// PreferencesWindow Dependency Properties
		public static readonly DependencyProperty ShowApplyCheckboxOptionProperty =
						DependencyProperty.Register("ShowApplyCheckboxOption",
						typeof(bool),
						typeof(PreferencesWindow),
						new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnShowApplyCheckboxOptionPropertyChanged)));
		/// <summary>
		/// Defaults to true and binds two-way by default. Setting it false collapses chkApplyOption
		/// through OnShowApplyCheckboxOptionPropertyChanged.
		/// </summary>
		public bool ShowApplyCheckboxOption
		{
			get { return (bool)GetValue(ShowApplyCheckboxOptionProperty); }
			set { SetValue(ShowApplyCheckboxOptionProperty, value); }
		}

		public bool IsOverclockConfigEnabled
		{
			get;
			set;
		}

		public bool IsFanConfigEnabled
		{
			get;
			set;
		}

		public bool IsApplyButtonDisabled
		{
			get;
			set;
		}

		/// <summary>
		/// The stored fan option is copied only into IsFanConfigEnabled; the constructor sets no
		/// check box from it.
		/// </summary>
		public PreferencesWindow()
		{
			this.InitializeComponent();

			PART_TitleBar.MouseLeftButtonDown += new MouseButtonEventHandler(OnTitleBarMouseDown);

			bool bIsOverlock = false;
			PreferencesControl oControl = new PreferencesControl();

			bIsOverlock = oControl.IsOverclockConfigAlwaysRunAfterReboot();
			chkOverlockOption.IsChecked = bIsOverlock;
			this.IsOverclockConfigEnabled = bIsOverlock;

			bIsOverlock = oControl.IsFanConfigAlwaysRunAfterReboot();
			this.IsFanConfigEnabled = bIsOverlock;

			bIsOverlock = oControl.IsApplyButtonWithPreferences();
			chkApplyOption.IsChecked = bIsOverlock;
			this.IsApplyButtonDisabled = bIsOverlock;
		}

		protected T GetChildControl<T>(string ctrlName) where T : DependencyObject
		{
			T control = this.GetTemplateChild(ctrlName) as T;
			return control;
		}

		/// <summary>
		/// A double-click toggles maximize only on a resizable window; every other press, including
		/// a double-click on a NoResize window, starts a drag.
		/// </summary>
		private void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (this.ResizeMode != System.Windows.ResizeMode.NoResize)
			{
				if (e.ClickCount == 2)
				{
					ToggleMaximize();
					return;
				}
			}

			this.DragMove();
		}

		private void ToggleMaximize()
		{
			this.WindowState = this.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
		}

		/// <summary>
		/// The run-once entry is written only when the overclock box is checked; null counts as
		/// unchecked. The process-wide current directory is changed to the assembly's folder before
		/// the path to etro.exe in that folder is passed to AppRunOnce.Write.
		/// </summary>
		private void btnCloseDialog_Click(object sender, RoutedEventArgs e)
		{
			Norrano.SystemManagement.AppRunOnce runOnce = new Norrano.SystemManagement.AppRunOnce();
			string filePath = string.Empty;
			string strCurrentDir = string.Empty;
			string strAssemblyLocation = string.Empty;

			const string STR_REG_VALUENAME_ATU = "EasyTune";
			const string STR_RUNONCETASK_FILENAME = "etro.exe";
			bool? isRegistped = false;

			isRegistped = this.chkOverlockOption.IsChecked;

			if (isRegistped.HasValue == true && isRegistped.Value == true)
			{
				strAssemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
				strCurrentDir = System.IO.Path.GetDirectoryName(strAssemblyLocation);
				Directory.SetCurrentDirectory(strCurrentDir);


				filePath = System.IO.Path.Combine(strCurrentDir, STR_RUNONCETASK_FILENAME);
				runOnce.Write(STR_REG_VALUENAME_ATU, filePath);
			}
			this.Close();
			return;
		}

		/// <summary>
		/// A null IsChecked counts as false. If saving the option throws, the check box is set back
		/// to the opposite of the value that was tried, and IsOverclockConfigEnabled keeps its
		/// earlier value.
		/// </summary>
		private void chkOverlockOption_Click(object sender, RoutedEventArgs e)
		{
			PreferencesControl oControl = new PreferencesControl();
			bool blIsChecked = false;
			CheckBox ctl = sender as CheckBox;

			if (ctl == null)
			{
				return;
			}

			bool? checkStatus = ctl.IsChecked;
			if (checkStatus == true)
			{
				blIsChecked = true;
			}
			try
			{
				oControl.EnableOverclockConfigAlwaysRunAfterReboot(blIsChecked);
				this.IsOverclockConfigEnabled = blIsChecked;
			}
			catch (Exception ex)
			{
				ctl.IsChecked = !blIsChecked;
				Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
			}
			return;
		}

		/// <summary>
		/// If saving throws, the exception is only logged: the check box keeps its new state while
		/// IsFanConfigEnabled keeps the old one.
		/// </summary>
		private void chkFanOption_Click(object sender, RoutedEventArgs e)
		{
			PreferencesControl oControl = new PreferencesControl();
			bool blIsChecked = false;
			CheckBox ctl = sender as CheckBox;

			if (ctl == null)
			{
				return;
			}

			bool? checkStatus = ctl.IsChecked;
			if (checkStatus == true)
			{
				blIsChecked = true;
			}
			try
			{
				oControl.EnableFanConfigAlwaysRunAfterReboot(blIsChecked);
				this.IsFanConfigEnabled = blIsChecked;
			}
			catch (Exception ex)
			{
				Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
			}
			return;
		}

		/// <summary>
		/// Stores the apply option and copies it into IsApplyButtonDisabled. A failure is only
		/// logged and leaves the check box as clicked.
		/// </summary>
		private void chkApplyOption_Click(object sender, RoutedEventArgs e)
		{
			PreferencesControl oControl = new PreferencesControl();
			bool blIsChecked = false;
			CheckBox ctl = sender as CheckBox;

			if (ctl == null)
			{
				return;
			}

			bool? checkStatus = ctl.IsChecked;
			if (checkStatus == true)
			{
				blIsChecked = true;
			}
			try
			{
				oControl.EnableApplyButtonWithPreferences(blIsChecked);
				this.IsApplyButtonDisabled = blIsChecked;
			}
			catch (Exception ex)
			{
				Norrano.Diagnostics.DebugConsole.WriteLine(ex, EventLogEntryType.Warning);
			}
			return;
		}

		/// <summary>
		/// True makes chkApplyOption visible and false collapses it. The callback runs only when
		/// the value changes, so with the default of true the check box keeps the visibility set in
		/// XAML.
		/// </summary>
		private static void OnShowApplyCheckboxOptionPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			PreferencesWindow _this = null;
			bool bIsHide = false;

			_this = obj as PreferencesWindow;
			if (_this == null)
			{
				return;
			}

			bIsHide = !(bool) args.NewValue;
			_this.chkApplyOption.Visibility = bIsHide ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
			return;
		}
	}
}
