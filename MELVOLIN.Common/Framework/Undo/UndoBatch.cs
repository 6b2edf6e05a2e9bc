/*
 * Scopes a change-set batch on an UndoRoot. The constructor begins the batch and Dispose ends it,
 * so a using block groups the changes made inside it into one batch.
 */
using System;

namespace MELVOLIN.Common.Framework.Undo
{
    /// <summary>
    /// A disposable object used to scope a change set and associate it with an undo root
    /// </summary>
    public class UndoBatch : IDisposable
    {

        private UndoRoot root;

        public UndoBatch(ISupportsUndo instance, string description, bool consolidateChangesForSameInstance)
            : this(UndoService.GetInstance().GetUndoRoot(instance.GetUndoRoot()), description, consolidateChangesForSameInstance)
        {            
        }

        public UndoBatch(UndoRoot root, string description, bool consolidateChangesForSameInstance)
        {
            // With no root, nothing is begun and Dispose does nothing.
            if (null == root) return;
            
            this.root = root;
            root.BeginChangeSetBatch(description, consolidateChangesForSameInstance);
        }

        #region IDisposable Members

        private void Dispose(bool disposing)
        {
            if (disposing && root != null)
            {
                // Each Dispose call ends one batch, so dispose once per batch begun.
                root.EndChangeSetBatch();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

       
    }
}
