/*
 * Holds back CollectionChanged events while a batch edit is open and raises a single Reset when it
 * ends. BeginEdit stores a scope object in the shared cookie field, OnCollectionChanged drops
 * events while that field is set, and disposing the scope, directly or through EndEdit, clears the
 * field and sends the Reset.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace MELVOLIN.Common.Collection
{
    public class LazyNotifyObservableCollection<T> : ObservableCollection<T>
    {
        private IDisposable _softSuspensionCookie;

        public LazyNotifyObservableCollection()
            : base()
        {
        }

        public IDisposable BeginEdit()
        {
            // A BeginEdit inside an open batch returns the same scope, so nested callers share it
            // and the first Dispose ends the batch for all of them.
            if (_softSuspensionCookie != null)
            {
                return _softSuspensionCookie;
            }
            return _softSuspensionCookie = new BatchEditScope(this);
        }

        public void EndEdit()
        {
            if (_softSuspensionCookie != null)
            {
                _softSuspensionCookie.Dispose();
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_softSuspensionCookie != null) return;
            base.OnCollectionChanged(e);
        }

        private sealed class BatchEditScope : IDisposable
        {
            private readonly WeakReference _sourceRef;
            public BatchEditScope(LazyNotifyObservableCollection<T> source)
            {
                _sourceRef = new WeakReference(source);
            }

            public void Dispose()
            {
                if (_sourceRef == null || !_sourceRef.IsAlive)
                {
                    return;
                }
                LazyNotifyObservableCollection<T> olvSource = _sourceRef.Target as LazyNotifyObservableCollection<T>;
                if (olvSource != null)
                {
                    // The field is cleared before raising Reset so that the override lets this
                    // event through instead of dropping it.
                    olvSource._softSuspensionCookie = null;
                    olvSource.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }
    }
}
