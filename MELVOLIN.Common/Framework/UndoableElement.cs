using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using MELVOLIN.Common.Framework.Undo;

namespace MELVOLIN.Common.Framework
{
    /// <summary>
    /// Provides a base implementation of an element which implements undo by overriding
    /// OnValueChanged to forward values to the undo system, and by providing an
    /// ISupportsUndo implementation which returns a shared object as the undo root.
    /// </summary>
    public abstract class UndoableElement : ChangeableObject, ISupportsUndo, IUndoMetadata
    {
        public UndoableElement()
        {
        }

        private readonly Dictionary<string, NotifyCollectionChangedEventHandler> _collectionChangedHandlers = new Dictionary<string, NotifyCollectionChangedEventHandler>();

        /// <summary>
        /// Resolves this element's undo root through the undo service on every access; every
        /// instance maps to the same shared root.
        /// </summary>
        protected UndoRoot UndoRoot
        {
            get { return UndoService.Current[GetUndoRoot()]; }
        }

        /// <summary>
        /// Returns the UndoRoot which this element is associated with
        /// </summary>
        /// <returns>The undo root which maintains the undo stack this element participates in</returns>
        public object GetUndoRoot()
        {
            return SharedUndoRoot.Instance;
        }

        #region IUndoMetadata Implementation

        /// <summary>
        /// Only public properties with a setter are reported as undoable; unknown names return
        /// false.
        /// </summary>
        public bool CanUndoProperty(string propertyName, object oldValue, object newValue)
        {
            PropertyInfo propertyInfo = GetType().GetProperty(propertyName);
            if (propertyInfo == null)
                return false;

            return propertyInfo.CanWrite;
        }

        public bool CanUndoCollectionChange(string propertyName, object collection, NotifyCollectionChangedEventArgs args)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Properties marked with UndoableAttribute are skipped here, as are names that do not
        /// resolve to a public property.
        /// </summary>
        protected override void OnValueChanged(string propertyName, object oldValue, object newValue)
        {
            PropertyInfo pInfo = GetType().GetProperty(propertyName);
            if (pInfo == null)
                return;

            if (Attribute.IsDefined(pInfo, typeof(UndoableAttribute)))
                return;

            // Collection-typed properties are hooked so that items added to the collection are
            // recorded as undo changes and raise a change notification for the property.
            if (typeof(INotifyCollectionChanged).IsAssignableFrom(pInfo.PropertyType))
            {
                // The handler attached to a collection is kept by property name, so that it is
                // removed from that collection when the property gets another one.
                NotifyCollectionChangedEventHandler collectionChangedEvent =
                    (sender, args) =>
                        {
                            if (args.Action == NotifyCollectionChangedAction.Add)
                            {
                                UndoRoot.AddChange(new CollectionChange(this, pInfo.Name, args), pInfo.Name);
                            }

                            OnRaisePropertyChanged(pInfo.Name);
                        };

                NotifyCollectionChangedEventHandler attachedEvent;
                if (oldValue != null && oldValue is INotifyCollectionChanged && _collectionChangedHandlers.TryGetValue(pInfo.Name, out attachedEvent))
                {
                    ((INotifyCollectionChanged)oldValue).CollectionChanged -= attachedEvent;
                }
                if (newValue != null && newValue is INotifyCollectionChanged)
                {
                    _collectionChangedHandlers[pInfo.Name] = collectionChangedEvent;
                    ((INotifyCollectionChanged)newValue).CollectionChanged += collectionChangedEvent;
                }
            }

            DefaultChangeFactory.OnChanging(this, pInfo.Name, oldValue, newValue);
        }

        /// <summary>
        /// Marker object whose identity serves as the one undo root shared by every
        /// UndoableElement.
        /// </summary>
        private sealed class SharedUndoRoot : ISupportsUndo
        {
            public static SharedUndoRoot Instance = new SharedUndoRoot();

            public SharedUndoRoot()
            {
            }

            public object GetUndoRoot()
            {
                return this;
            }
        }

        [Serializable]
        protected class UndoableAttribute : ChangeableAttribute
        {
            public UndoableAttribute()
            {
            }
        }

    }
}
