/*
 * Loads and saves settings over a stream that a subclass opens on each call, encoding with the
 * settings object's own serializer. After each call the stream is disposed unless the subclass
 * returns false from CloseStreamWhenFinish, as the in-memory provider does.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace MELVOLIN.Common.Settings
{
    public abstract class StreamSettingsProvider : ISettingsProvider
    {
        /// <summary>
        /// The stream must be readable, writable and seekable and start at position 0, since Load
        /// reads Length bytes and Save truncates at Position.
        /// </summary>
        protected abstract Stream OpenStream(SettingsBase settings);

        protected StreamSettingsProvider()
        {
        }

        #region ISettingsProvider

        /// <summary>
        /// True for the local-file provider, whose file must be released after each call.
        /// </summary>
        public virtual bool CloseStreamWhenFinish => true;

        public IDictionary<string, object> Load(SettingsBase settings)
        {
            ISettingsSerializer serializer = settings.Serializer;
            Stream stream = OpenStream(settings);
            IDictionary<string, object> result;
            try
            {
                // The whole stream is read into one buffer sized by its length; an empty new file
                // gives an empty array.
                byte[] bufferData = new byte[stream.Length];
                stream.Read(bufferData, 0, bufferData.Length);
                result = serializer.Deserialize(bufferData);
            }
            finally
            {
                if (CloseStreamWhenFinish)
                {
                    stream.Dispose();
                }
            }

            // A null from the serializer becomes an empty dictionary, so callers never receive
            // null.
            return result ?? new Dictionary<string, object>();
        }

        public void Save(SettingsBase settings, IDictionary<string, object> values)
        {
            // A null dictionary is saved as an empty one rather than failing in the serializer.
            values = values ?? new Dictionary<string, object>();

            ISettingsSerializer serializer = settings.Serializer;
            Stream stream = OpenStream(settings);
            try
            {
                byte[] result = serializer.Serialize(values);
                stream.Write(result, 0, result.Length);
                // Cuts off leftover bytes: if the old content was 120 bytes and the new is 80, the
                // trailing 40 would otherwise corrupt the next read.
                stream.SetLength(stream.Position);
            }
            finally
            {
                if (CloseStreamWhenFinish)
                {
                    stream.Dispose();
                }
            }
        }

        #endregion
    }
}
