/*
 * Batches settings changes: on creation it copies the current values into an in-memory provider,
 * and while it is the owner's open scope, Save on the owner does nothing. Dispose detaches it,
 * then either restores the copy if canceled or saves once if SaveWhenFinished is set.
 */
using System;
using System.Collections.Generic;

namespace MELVOLIN.Common.Settings
{
    public class SettingsScope : IDisposable
    {
        private readonly SettingsBase _settings;
        private readonly MemorySettingsProvider _snapshotProvider;
        private bool _isCanceled;
        private bool _saveWhenFinished;

        internal SettingsScope(SettingsBase settings, bool saveWhenFinished)
        {
            _settings = settings;
            SaveWhenFinished = saveWhenFinished;
            _snapshotProvider = new MemorySettingsProvider();
            // The copy goes through the settings' own serializer, so a rollback gets values back
            // in that serializer's types, such as JSON numbers.
            _snapshotProvider.Save(settings, settings.Values);
        }

        public bool IsCanceled
        {
            get { return _isCanceled; }
            set { _isCanceled = value; }
        }

        public bool SaveWhenFinished
        {
            get { return _saveWhenFinished; }
            set { _saveWhenFinished = value; }
        }

        public void Dispose()
        {
            // Cleared first; otherwise the Save below would see an open scope and return without
            // writing.
            _settings.SettingsScope = null;
            if (IsCanceled)
            {
                // Load resets to defaults and then overlays the snapshot, raising PropertyChanged
                // for each key.
                IDictionary<string, object> result = _snapshotProvider.Load(_settings);
                _settings.Load(result);
            }
            else if(SaveWhenFinished)
            {
                _settings.Save();
            }
            // Disposing the snapshot stream also ends this scope's use; a second Dispose would
            // fail on the disposed stream.
            _snapshotProvider.Dispose();
        }


        public void Cancel()
        {
            IsCanceled = true;
        }
    }
}
