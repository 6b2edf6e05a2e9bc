using System;

namespace MELVOLIN.Common.Framework.Undo
{
    /// <summary>
    /// A <see cref="Change"/> that specifies how to undo and redo a change to an object's state
    /// </summary>
    /// <remarks>
    /// Undo/redo functionality is encapsulated as a sequence of individual operations
    /// that must combined to undo or redo a large unit of work.
    /// </remarks>
    public class DelegateChange : Change
    {
        private Action undoAction;
        private Action redoAction;

        public DelegateChange(object target, Action undoAction, Action redoAction, object changeKey)
            : base(target, changeKey)
        {
            this.undoAction = undoAction;
            this.redoAction = redoAction;
        }

        /// <summary>
        /// Keeps its own undo action, which restores the state before the first change, and takes
        /// the latest redo action, which reapplies the final state. Other change types are ignored.
        /// </summary>
        public override void MergeWith(Change latestChange)
        {
            if (latestChange is DelegateChange)
            {
                this.redoAction = ((DelegateChange)latestChange).redoAction;
            }
        }

        protected override void PerformUndo()
        {
            if (undoAction != null) undoAction();
        }

        protected override void PerformRedo()
        {
            if (redoAction != null) redoAction();
        }
    }
}
