/*
 * List wrapper that binding code can observe. Every insert, removal and clear on the backing list
 * is followed by PropertyChanged for "Count" and "Item[]" and by a matching CollectionChanged
 * event. Add, Insert, Remove and RemoveAt all funnel into InsertItem or RemoveItem, which change
 * the list first and then notify. The non-generic IList and ICollection members cast their
 * arguments and forward to the generic ones. The CollectionChanged handler list is updated without
 * locks so that subscribers can attach from several threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.Specialized;

namespace MELVOLIN.Common.Framework
{
    public class UndoableCollection<T> : UndoableElement, IList<T>, ICollection<T>, IEnumerable<T>, ICollection, IEnumerable, IList, INotifyCollectionChanged
    {
        #region Fields

        private readonly IList<T> target;
        private NotifyCollectionChangedEventHandler collectionChanged;
        #endregion

        #region Constructors

        public UndoableCollection()
        {
            target = new List<T>();
        }

        public UndoableCollection(IEnumerable<T> source)
        {
            // Copies source into a new list, so later changes to source are not seen; a null
            // source throws.
            this.target = source.ToList();
        }

        #endregion

        #region Events

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Compare-and-swap loop: the combined delegate is stored only if the field still holds
            // the delegate it was built from. Otherwise the loop retries with the newer value, so
            // concurrent subscriptions are not lost.
            add
            {
                NotifyCollectionChangedEventHandler currentHandler = collectionChanged;
                NotifyCollectionChangedEventHandler comparand;
                do
                {
                    comparand = currentHandler;
                    NotifyCollectionChangedEventHandler updatedHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(comparand, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref collectionChanged, updatedHandler, comparand);

                } while (currentHandler != comparand);
            }
            // Same retry loop as add, but using Delegate.Remove.
            remove
            {
                NotifyCollectionChangedEventHandler currentHandler = collectionChanged;
                NotifyCollectionChangedEventHandler comparand;
                do
                {
                    comparand = currentHandler;
                    NotifyCollectionChangedEventHandler updatedHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(comparand, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref collectionChanged, updatedHandler, comparand);

                } while (currentHandler != comparand);
            }
        }

        #endregion

        #region IList<T> implementation


        public int IndexOf(T item)
        {
            return target.IndexOf(item);
        }
        public T this[int index]
        {
            get
            {
                // On an empty collection any index returns default(T) instead of throwing. Once
                // there are items, an out-of-range index throws from the list.
                return (target.Count == 0) ? default(T) : target[index];
            }
            set
            {
                // Writes straight into the backing list and raises no PropertyChanged or
                // CollectionChanged event.
                target[index] = value;
            }
        }

        public void Clear()
        {
            target.Clear();
            RaiseOnPropertyChanged("Count");
            RaiseOnPropertyChanged("Item[]");
            // Raises a Reset event, which carries no items, so listeners must re-read the whole
            // collection.
            this.OnCollectionChanged();
        }

        public void Add(T item)
        {
            // Appending is an insert at index Count, so it also goes through the overridable
            // InsertItem.
            int num = target.Count;
            InsertItem(num, item);
        }

        public void Insert(int index, T item)
        {
            InsertItem(index, item);
        }

        public void RemoveAt(int index)
        {
            RemoveItem(index);
        }

        public bool Remove(T item)
        {
            int index = target.IndexOf(item);
            // An absent item returns false and raises no events.
            if (index < 0)
            {
                return false;
            }

            RemoveItem(index);
            return true;
        }

        protected void RemoveItem(int index)
        {
            // An out-of-range index is ignored silently, with no exception and no events.
            if ((index < 0) || (index >= Count) || (Count == 0)) 
            {
                return;
            }

            // The item is read before removal so the Remove event can report both it and its
            // former index.
            T item = target[index];
            target.RemoveAt(index);
            RaiseOnPropertyChanged("Count");
            RaiseOnPropertyChanged("Item[]");
            this.OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
        }

        /// <summary>
        /// Overridable hook for every insert; an invalid index throws from the list before any
        /// event is raised.
        /// </summary>
        protected virtual void InsertItem(int index, T item)
        {
            target.Insert(index, item);
            RaiseOnPropertyChanged("Count");
            RaiseOnPropertyChanged("Item[]");
            this.OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }
        public bool Contains(T item)
        {
            return target.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            target.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return target.Count; }
        }

        public bool IsReadOnly
        {
            get { return target.IsReadOnly; }
        }
        public IEnumerator<T> GetEnumerator()
        {
            return target.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return target.GetEnumerator();
        }

        #endregion

        #region INotifyCollectionChanged Members

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this.collectionChanged != null)
            {
                this.collectionChanged(this, e);
            }
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index, int oldIndex)
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
        }

        /// <summary>
        /// Takes the old item before the new one, but passes them to the event args in new-then-old
        /// order, as the Replace constructor expects.
        /// </summary>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object item, int index)
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, oldItem, index));
        }

        private void OnCollectionChanged()
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion
        
        public override object Clone()
        {
            var copy = base.Clone() as UndoableCollection<T>;
            // Each item implementing ICloneable is cloned and appended to the copy returned by the
            // base Clone; items that do not implement it are skipped by this loop.
            foreach (var cloneable in this.OfType<ICloneable>())
            {
                copy.Add((T)cloneable.Clone());
            }
            return copy;
        }

        #region Explicit IList Implementation

        int IList.Add(object value)
        {
            // The (T) casts in this region throw InvalidCastException for a value of another type.
            this.Add((T)value);
            // Add always appends, so the new item's index is Count - 1.
            return this.Count - 1;
        }

        void IList.Clear()
        {
            this.Clear();
        }

        bool IList.Contains(object value)
        {
            return this.Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf((T)value);
        }

        void IList.Insert(int index, object value)
        {
            this.Insert(index, (T)value);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            // Reports false on its own, without consulting the backing list.
            get { return false; }
        }

        void IList.Remove(object value)
        {
            this.Remove((T)value);
        }

        void IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }

            set
            {
                this[index] = (T)value;
            }
        }
        #endregion

        #region Explicit ICollection Implementation

        void ICollection.CopyTo(Array array, int index)
        {
            // Only a T[] array is accepted; any other Array fails the cast.
            this.CopyTo((T[])array, index);
        }

        int ICollection.Count
        {
            get { return this.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return lockSyncRoot; }
        }
        /// <summary>
        /// Static, so one lock object is shared by all collections with the same T.
        /// </summary>
        static object lockSyncRoot = new object();
        
        
        #endregion

    }
}
