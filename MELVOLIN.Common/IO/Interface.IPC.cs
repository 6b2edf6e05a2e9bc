/*
 * Handler signatures for received data: one returns reply bytes, the other reads a stream.
 */
using System.IO;

namespace MELVOLIN.Common.IO
{
    public delegate byte[] IPCDataReceivedHandler(byte[] data);
    public delegate void NamedPipeDataReceivedHandler(Stream stream);
}
