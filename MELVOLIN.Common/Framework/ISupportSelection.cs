/*
 * Contract for an object with one selected item and a selection set, raising property and
 * collection change notifications and able to select all.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace MELVOLIN.Common.Framework
{
    public interface ISupportSelection<T> : INotifyPropertyChanged
        where T : class
    {
        event NotifyCollectionChangedEventHandler SelectionChanged;
        Selection<T> SelectedItems { get; }
        T SelectedItem { get; set; }

        void SelectAll();
    }
}
