/*
 * Lets the user page between two monitor views and open system information through a bar with
 * next, previous and system-info buttons. CurrentNavigationButtonType decides which paging button
 * is visible: clicking next sets it to Previous, clicking previous sets it back to Next, and its
 * change callback swaps the two buttons' visibility. Each click then raises a plain CLR event with
 * the bar itself as sender, so subscribers already see the updated type when they run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Norrano.Diagnostics;
using Norrano.GraphicsCard.Common;
using Norrano.GraphicsCard.Common.Protocols;

namespace EasyTune.Features.CustomUserControls
{
	/// <summary>
	/// Interaction logic for HardwareMonitorNavigationBar.xaml
	/// </summary>
	public partial class HardwareMonitorNavigationBar : UserControl
	{
		/// <summary>
		/// Defaults to Next; WPF skips the change callback for the default value, so the starting
		/// layout, with next visible and previous collapsed, comes from the XAML and not from
		/// SwitchNavigationButton.
		/// </summary>
		public static readonly DependencyProperty CurrentNavigationButtonTypeProperty =
			DependencyProperty.Register("CurrentNavigationButtonType", typeof(HardwareMonitorNavigationButtonTypes), typeof(HardwareMonitorNavigationBar),
				new UIPropertyMetadata(HardwareMonitorNavigationButtonTypes.Next,
					new PropertyChangedCallback(OnCurrentNavigationButtonTypeChanged)));

		/// <summary>
		/// Represents the navigation bar in Hardware Monitor panel.
		/// </summary>
		public HardwareMonitorNavigationBar()
		{
			this.InitializeComponent();
		}

		public HardwareMonitorNavigationButtonTypes CurrentNavigationButtonType
		{
			get { return (HardwareMonitorNavigationButtonTypes)GetValue(CurrentNavigationButtonTypeProperty); }
			set { SetValue(CurrentNavigationButtonTypeProperty, value); }
		}

		#region Routing Events
		/// <summary>
		/// These are ordinary CLR events of RoutedEventHandler type, not registered routed events,
		/// so they do not bubble and must be subscribed on the bar instance itself.
		/// </summary>
		public event RoutedEventHandler NextClick;

		protected void OnNextClick(object sender, RoutedEventArgs e)
		{
			if (this.NextClick != null) this.NextClick(sender, e);
		}
		public event RoutedEventHandler PreviousClick;

		protected void OnPreviousClick(object sender, RoutedEventArgs e)
		{
			if (this.PreviousClick != null) this.PreviousClick(sender, e);
		}

		public event RoutedEventHandler ShowSystemInformationClick;

		protected void OnShowSystemInformationClick(object sender, RoutedEventArgs e)
		{
			if (this.ShowSystemInformationClick == null) return;

			this.ShowSystemInformationClick(sender, e);
		}
		#endregion

		#region Event Handler
		private void nextPageButton_Click(object sender, RoutedEventArgs e)
		{
			// Set before NextClick is raised so handlers see the switched state; Previous
			// collapses this button and shows the previous-page button.
			this.CurrentNavigationButtonType = HardwareMonitorNavigationButtonTypes.Previous;
			this.OnNextClick(this, e);
		}

		private void previousPageButton_Click(object sender, RoutedEventArgs e)
		{
			this.CurrentNavigationButtonType = HardwareMonitorNavigationButtonTypes.Next;
			this.OnPreviousClick(this, e);
		}

		private void showSivButton_Click(object sender, RoutedEventArgs e)
		{
			this.OnShowSystemInformationClick(this, e);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Values other than Next and Previous match no case and leave both buttons' visibility
		/// unchanged.
		/// </summary>
		private void SwitchNavigationButton(HardwareMonitorNavigationButtonTypes newType)
		{
			switch (newType)
			{
				case HardwareMonitorNavigationButtonTypes.Next:
					this.previousPageButton.Visibility = Visibility.Collapsed;
					this.nextPageButton.Visibility = Visibility.Visible;

					break;
				case HardwareMonitorNavigationButtonTypes.Previous:
					this.nextPageButton.Visibility = Visibility.Collapsed;
					this.previousPageButton.Visibility = Visibility.Visible;

					break;
			}
		}

		private static void OnCurrentNavigationButtonTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			HardwareMonitorNavigationBar hardwareMonitorNavigationBar = null;
			HardwareMonitorNavigationButtonTypes newType = HardwareMonitorNavigationButtonTypes.Next;

			hardwareMonitorNavigationBar = obj as HardwareMonitorNavigationBar;
			if (hardwareMonitorNavigationBar == null)
			{
				return;
			}

			try
			{
				newType = (HardwareMonitorNavigationButtonTypes)args.NewValue;
				hardwareMonitorNavigationBar.SwitchNavigationButton(newType);
			}
			catch(Exception e)
			{
				// A failed cast or visibility change is only written out through DebugConsole; the
				// new value stays stored and the buttons keep their previous visibility.
				DebugConsole.WriteLine(e.ToString());
			}
		}
		#endregion
	}
}
