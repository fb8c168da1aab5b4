/*
 * Holds plain tool-entry records in an observable list, so bound views refresh when entries are
 * added, removed or replaced.
 */
using System.Collections.ObjectModel;


namespace EasyTune
{
    class ToolMeta
    {
        public string Title { get; set; }
        public string MetaFile { get; set; }
        public string NormalImage { get; set; }
        public string ActiveImage { get; set; }
        public string HoverImage { get; set; }
        public bool CheckUnsavedChanges { get; set; }
    }

    /// <summary>
    /// Notifications come only from list changes; ToolMeta raises none, so editing an entry's
    /// properties afterwards will not update bound views.
    /// </summary>
    class ToolMetaCollection : ObservableCollection<ToolMeta>
    {
    }
}
