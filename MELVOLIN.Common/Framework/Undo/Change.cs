namespace MELVOLIN.Common.Framework.Undo
{
    /// <summary>
    /// An abstract class that represents a single change made to an undoable object.
    /// </summary>
    /// <remarks>
    /// Undo/redo functionality is encapsulated as a sequence of individual operations
    /// that must combined to undo or redo a large unit of work.
    /// </remarks>
    public abstract class Change
    {
        private object target;
        private bool undone;
        private object changeKey;

        /// <summary>
        /// Merges the latest change into this change so that either one can be used
        /// to achieve undo and redo
        /// </summary>
        /// <param name="latestChange"></param>
        public abstract void MergeWith(Change latestChange);

        /// <summary>
        /// When implemented by a derived class, performs the action required to undo
        /// the change.
        /// </summary>
        protected abstract void PerformUndo();

        /// <summary>
        /// When implemented by a derived class, performs the action required to redo the change.
        /// </summary>
        protected abstract void PerformRedo();

        protected Change(object target, object changeKey)
        {
            this.target = target;
            this.changeKey = changeKey;
        }

        /// <summary>
        /// The object that this change relates to
        /// </summary>
        public object Target
        {
            get { return target; }
        }

        /// <summary>
        /// When consolidation is on, changes in one ChangeSet with the same key are merged.
        /// </summary>
        public object ChangeKey
        {
            get { return changeKey; }
        }

        public bool Undone
        {
            get { return undone; }
        }

        /// <summary>
        /// The flag is set only after PerformUndo returns. A failing undo leaves Undone false and
        /// sends no notification, and a notified target already sees Undone true.
        /// </summary>
        internal void Undo()
        {
            PerformUndo();
            undone = true;

            // Notify the target if it expects undo notifications
            var target = Target as ISupportUndoNotification;
            if (target != null)
            {
                target.UndoHappened(this);
            }
        }

        /// <summary>
        /// Mirrors Undo: the flag is cleared after PerformRedo succeeds, and then the target is
        /// notified.
        /// </summary>
        internal void Redo()
        {
            PerformRedo();
            undone = false;

            var target = Target as ISupportUndoNotification;
            if (target != null)
            {
                target.RedoHappened(this);
            }
        }
    }
}
