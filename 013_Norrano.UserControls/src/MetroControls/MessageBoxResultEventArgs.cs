using System;
using System.Windows;

namespace Norrano.MetroControls
{
    /// <summary>
    /// The button that closed a message dialog.
    /// </summary>
    public class MessageBoxResultEventArgs : EventArgs
    {
        public MessageBoxResult Result { get; set; }
    }
}
