/*
 * Holds an owner's selected items as an observable collection, with SelectedItem as a
 * single-selection view over the first element. Every collection notification that is not
 * suppressed is followed by a SelectionItems property notification on the owner. AddRange batches
 * many adds into one Reset notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using MELVOLIN.Common.Extension;
using MELVOLIN.Common.Reflection;

namespace MELVOLIN.Common.Framework
{
    /// <summary>
    /// 선택된 항목을 보관하는 컬렉션 클래스입니다.
    /// </summary>
    /// <typeparam name="T">컬렉션에 보관할 객체의 형식입니다.</typeparam>
	public class Selection<T> : System.Collections.ObjectModel.ObservableCollection<T> where T : class
	{
        public Selection()
        {
        }

        /// <summary>
        /// The owner must also implement INotifyPropertyChanged, because OnCollectionChanged casts
        /// to it when notifying.
        /// </summary>
        public Selection(ISupportSelection<T> selectionOwner)
        {
            _selectionOwner = selectionOwner;
        }

        public T SelectedItem
        {
            get
            {
                if (this.Count > 0)
                {
                    return this[0];
                }

                return null;
            }
            // Clear then Add raise two notifications (Reset, then Add), and each is echoed to the
            // owner; setting null stores a null element, so Count becomes 1 while SelectedItem
            // reads null.
            set
            {
                this.Clear();
                this.Add(value);
            }
        }

        ISupportSelection<T> _selectionOwner;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // While AddRange runs, per-item collection events are dropped here;
            // ObservableCollection raises its Count and indexer PropertyChanged events separately,
            // and those are not suppressed.
            if (_suspendOnCollectionChanged)
            {
                return;
            }

            base.OnCollectionChanged(e);

            if (_selectionOwner != null)
            {
                ((INotifyPropertyChanged)_selectionOwner).RaiseOnPropertyChangedEvent("SelectionItems");
            }
        }

        bool _suspendOnCollectionChanged;

        /// <summary>
        /// 컬렉션에 객체의 집합을 추가합니다.
        /// </summary>
        public void AddRange(IEnumerable<T> elements, bool clear = false)
        {
            _suspendOnCollectionChanged = true;

            if (clear == true)
            {
                this.Clear();
            }

            elements.ForEach(_ => this.Add(_));

            _suspendOnCollectionChanged = false;

            // One Reset after the batch tells listeners to reread the whole collection, and it
            // goes through the override so the owner is notified too.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
	}
}
