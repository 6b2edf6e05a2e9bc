/*
 * Serves one named pipe on a background thread. Each time a client connects, the Received handlers
 * are invoked through the SynchronizationContext captured in the constructor and are given the
 * server stream itself to read or write. The stream is then flushed and disconnected so the next
 * client can connect. Start runs the loop, Stop aborts it, and Dispose also releases the pipe.
 */
using System;
using System.IO.Pipes;
using System.Threading;

namespace MELVOLIN.Common.IO
{
    public class NamedPipeDataReceiver : IDisposable
    {
        private Thread _thread;

        private NamedPipeServerStream _serverStream;

        private NamedPipeDataReceivedHandler _dataReceived;

        private SynchronizationContext _context;

        public NamedPipeDataReceiver(string name)
        {
            // With no current context, a plain one is installed, whose Send runs the handlers
            // directly on the server thread.
            _context = SynchronizationContext.Current;
            if (_context == null)
            {
                _context = new SynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(_context);
            }
            _serverStream = new NamedPipeServerStream(name);
        }

        public event NamedPipeDataReceivedHandler Received
        {
            add
            {
                NamedPipeDataReceivedHandler newEventHandler;
                NamedPipeDataReceivedHandler origEventHandler = _dataReceived;
                do
                {
                    newEventHandler = origEventHandler;
                    newEventHandler += value;
                    origEventHandler = Interlocked.CompareExchange(ref _dataReceived, newEventHandler, origEventHandler);
                } while (origEventHandler != newEventHandler);
            }
            remove
            {
                NamedPipeDataReceivedHandler newEventHandler;
                NamedPipeDataReceivedHandler origEventHandler = _dataReceived;
                do
                {
                    newEventHandler = origEventHandler;
                    newEventHandler -= value;
                    origEventHandler = Interlocked.CompareExchange(ref _dataReceived, newEventHandler, origEventHandler);
                } while (origEventHandler != newEventHandler);
            }
        }

        /// <summary>
        /// Any exception ends the loop silently, including the one raised when Stop aborts the
        /// thread or when the stream is disposed; after that, no further clients are served.
        /// </summary>
        private void ServerThread()
        {
            try
            {
                while (true)
                {
                    _serverStream.WaitForConnection();
                    if (_dataReceived != null && _context != null)
                    {
                        _context.Send(InvokeReceived, null);
                    }
                    _serverStream.Flush();
                    _serverStream.Disconnect();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calling Start while a thread exists does nothing. After Stop, it creates a new thread on
        /// the same stream.
        /// </summary>
        public void Start()
        {
            if (_thread != null)
            {
                return;
            }
            _thread = new Thread(ServerThread) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            if (_thread == null)
            {
                return;
            }
            _thread.Abort();
            _thread = null;
        }

        /// <summary>
        /// Setting the stream to null makes later calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (_serverStream == null)
            {
                return;
            }
            Stop();
            _serverStream.Dispose();
            _serverStream = null;
        }

        private void InvokeReceived(object state)
        {
            _dataReceived(_serverStream);
        }
    }
}
