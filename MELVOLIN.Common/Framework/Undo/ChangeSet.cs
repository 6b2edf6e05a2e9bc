using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVOLIN.Common.Framework.Undo
{
    /// <summary>
    /// Represents an group of operations that have taken place on a framework element.
    /// </summary>
    /// <remarks>
    /// Undo/redo functionality is encapsulated as a sequence of individual operations
    /// that must combined to undo or redo a large unit of work.
    /// </remarks>
    public class ChangeSet
    {
        private UndoRoot undoRoot;
        private string description;
        private IList<Change> changes;
        private bool undone;


        /// <summary>
        /// A null change yields an empty set.
        /// </summary>
        public ChangeSet(UndoRoot undoRoot, string description, Change change)
        {
            this.undoRoot = undoRoot;
            this.changes = new List<Change>();
            this.description = description;
            if (change != null) AddChange(change);
        }

        public UndoRoot UndoRoot
        {
            get { return undoRoot; }
        }

        public string Description
        {
            get { return description; }
        }

        public bool Undone
        {
            get { return undone; }
        }

        public IEnumerable<Change> Changes
        {
            get { return changes; }
        }

        internal void AddChange(Change change)
        {
            if (undoRoot.ConsolidateChangesForSameInstance)
            {
                // We only input the latest set of the changes.
                var earlierChange = changes.FirstOrDefault(c => object.Equals(c.ChangeKey, change.ChangeKey));
                // The new change is folded into the earlier one with the same key and is not added
                // itself. The earlier change keeps its place in the order.
                if (earlierChange != null)
                {
                    earlierChange.MergeWith(change);
                    return;
                }
                changes.Add(change);
            }
            else
            {
                changes.Add(change);
            }
        }

        internal void Undo()
        {
            // Changes are undone newest first, so each one is reversed against the state it left.
            // This Reverse is the LINQ one and leaves the stored order untouched.
            foreach (var change in changes.Reverse())
            {
                change.Undo();
            }
            undone = true;
        }

        internal void Redo()
        {
            // Redo replays the changes in their original order.
            foreach (var change in changes)
            {
                change.Redo();
            }
            undone = false;
        }
    }
}
