/*
 * Holds serialized settings in one in-memory stream that lives across loads and saves;
 * SettingsScope uses it as its snapshot store.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace MELVOLIN.Common.Settings
{
    public class MemorySettingsProvider : StreamSettingsProvider, IDisposable
    {
        private readonly MemoryStream _stream;

        public MemorySettingsProvider()
        {
            _stream = new MemoryStream();
        }

        /// <summary>
        /// The base provider must not dispose the stream after each call or the stored bytes would
        /// be lost; Dispose releases it instead.
        /// </summary>
        public override bool CloseStreamWhenFinish => false;

        public void Dispose()
        {
            _stream.Dispose();
        }

        protected override Stream OpenStream(SettingsBase settings)
        {
            // Rewinding lets Load read from the start and Save overwrite; Save then trims the
            // length to what it wrote.
            _stream.Seek(0, SeekOrigin.Begin);
            return _stream;
        }
    }
}
