/*
 * Defines a title and value text pair, and an observable collection of such pairs that raises
 * change notifications when items are added or removed.
 */
namespace EasyTune
{
    class OrdinaryData
    {
        #region Constructor

        public OrdinaryData()
        {

        }


        #endregion Constructor

        #region Properties

        public string Title { get; set; }
        public string Value { get; set; }

        #endregion Properties
    }

    class OrdinaryDataCollection : System.Collections.ObjectModel.ObservableCollection<OrdinaryData>
    {
        #region Constructor

        public OrdinaryDataCollection()
            : base()
        {
        }

        #endregion Constructor
    }
}
