/*
 * Holds one keyboard shortcut row, a caption and a key combination that both start as "unknown",
 * and raises PropertyChanged only when a setter receives a different string.
 */
using System.ComponentModel;
	
namespace EasyTune.Features.FunctionPage.KeyboardShortcut
{
	internal class KeyboardShortcutData : INotifyPropertyChanged
	{
		private string m_caption;
		private string m_keyCombination;
		public KeyboardShortcutData()
		{
			this.m_caption = "unknown";
			this.m_keyCombination = "unknown";
		}
		public event PropertyChangedEventHandler PropertyChanged;
		public string Caption
		{
			get
			{
				return this.m_caption;
			}
			set
			{
				// string.Compare accepts null on either side, so assigning null to a non-null
				// caption counts as a change and raises the event.
				if (0 != string.Compare(this.m_caption, value))
				{
					this.m_caption = value;
					this.OnPropertyChanged("Caption");
				}
			}
		}
		public string KeyCombination
		{
			get
			{
				return this.m_keyCombination;
			}
			set
			{
				if (0 != string.Compare(this.m_keyCombination, value))
				{
					this.m_keyCombination = value;
					this.OnPropertyChanged("KeyCombination");
				}
			}
		}
		protected void OnPropertyChanged(string name)
		{
			// Copied to a local so that a handler removed between the null check and the call
			// cannot leave a null delegate to invoke.
			PropertyChangedEventHandler changed = this.PropertyChanged;
			if (changed != null)
			{
				changed(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
