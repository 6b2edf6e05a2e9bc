using System.Collections.Specialized;

namespace MELVOLIN.Common.Framework.Undo
{
    /// <summary>
    /// Implemented by objects that take part in an undo stack.
    /// </summary>
    public interface ISupportsUndo
    {
        /// <summary>
        /// Returns the root object of the UndoRoot which maintains the undo stack
        /// the implementing object participates in.  This should never change over
        /// the lifetime of an object.
        /// </summary>
        /// <returns>The undo root object</returns>
        object GetUndoRoot();
    }

    /// <summary>
    /// Begin and end calls are expected to come in pairs.
    /// </summary>
    public interface ISupportEditScope
    {
        IEditScope BeginEditScope();
        void EndEditScope();
    }

    /// <summary>
    /// Lets an object react after an undo or a redo has been applied to it.
    /// </summary>
    public interface ISupportUndoNotification
    {
        void UndoHappened(Change change);
        void RedoHappened(Change change);
    }

    /// <summary>
    /// Lets an object decide, per property or collection change, whether that change is recorded
    /// for undo.
    /// </summary>
    public interface IUndoMetadata
    {
        bool CanUndoProperty(string propertyName, object oldValue, object newValue);
        bool CanUndoCollectionChange(string propertyName, object collection, NotifyCollectionChangedEventArgs args);
    }
}
