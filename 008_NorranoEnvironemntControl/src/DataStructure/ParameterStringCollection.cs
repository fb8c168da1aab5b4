using System;
using System.Collections.ObjectModel;

namespace Norrano.EnvironemntControl.DataStructure
{
    /// <summary>
    /// The option strings of one on-screen setting, such as "5 V"; a slider position is an index
    /// into this collection.
    /// </summary>
    public class ParameterStringCollection : ObservableCollection<String>
    {
    }
}
