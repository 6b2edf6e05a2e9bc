/*
 * Runs a loopback TCP server that other processes find by name. The constructor binds a port
 * chosen by the operating system and records it in a per-name file under the user's application
 * data folder, where ReadStoredPort reads it back. Each accepted connection is served on a task by
 * ReceiveData, which reads a length-prefixed request and passes it to the Received handlers
 * through the captured SynchronizationContext. It then replies with a failure flag, a length and
 * the reply bytes. The accept loop re-arms itself until Dispose writes -1 to the file and closes
 * the socket.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MELVOLIN.Common.IO
{
    public partial class IPCListener : IDisposable
    {
        private readonly Socket _socket;
        private SynchronizationContext _context;
        private IPCDataReceivedHandler _dataReceived;
        private string _name;

        public IPCListener(string name, bool ipcNameOverWrite = false)
        {
            Console.WriteLine(GetIpcFilePath(name));

            //确保不会在已经占有IPC的情况下覆盖IPC资源(直接覆盖会造成无法通讯)
            //如果要覆盖IPC请先使用IPCSender发送一个唯一值标识身份，新IPCListener创建完成再放掉IPCSender
            if (!ipcNameOverWrite && ReadStoredPort(name) > 0)
            {
                // A stored value above zero means a listener wrote its port and has not yet
                // written -1 in Dispose. A missing or unreadable file reads as -1 and lets
                // construction continue.
                throw new Exception("IPC[" + name + "]has been used , you can't override it, see more");
            }

            Name = name;
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Port 0 lets the operating system choose a free port. The port actually assigned is
            // read from LocalEndPoint after Listen and stored under Name, so Name must already be
            // set.
            var ep = new IPEndPoint(IPAddress.Loopback, 0);
            _socket.Bind(ep);
            _socket.Listen(10);
            ep = (IPEndPoint)_socket.LocalEndPoint;
            SetIPCPort(ep.Port);
            // With no current context, a plain SynchronizationContext is installed. Its Send runs
            // the callback synchronously on the calling thread, so handlers then run on the
            // receive task's thread.
            _context = SynchronizationContext.Current;
            if (_context == null)
            {
                _context = new SynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(_context);
            }
            _socket.BeginAccept(AcceptCallback, _socket);
        }

        internal static bool ReceiveBool(Socket handler)
        {
            var b = ReceiveExactly(handler, 1);
            return BitConverter.ToBoolean(b, 0);
        }
        /// <summary>
        /// Reads four bytes in host byte order, which matches the BitConverter.GetBytes calls that
        /// write the reply.
        /// </summary>
        internal static int ReceiveInt(Socket handler)
        {
            var b = ReceiveExactly(handler, 4);
            return BitConverter.ToInt32(b, 0);
        }
        /// <summary>
        /// Blocks until exactly length bytes arrive, reading chunks no larger than the receive
        /// buffer. For length 10000 and an 8192-byte buffer, Receive is asked for 8192, then for at
        /// most the remaining 1808, until offset reaches 10000. A zero-byte read means the peer
        /// closed before the payload was complete.
        /// </summary>
        internal static byte[] ReceiveExactly(Socket handler, int length)
        {
            if (length < 0)
            {
                throw new IOException("Invalid data length: " + length + ".");
            }
            if (length == 0)
            {
                return new byte[0];
            }
            var chunk = new byte[System.Math.Min(length, System.Math.Max(handler.ReceiveBufferSize, 1))];
            using (var received = new MemoryStream())
            {
                int offset = 0;
                do
                {
                    var read = handler.Receive(chunk, 0, System.Math.Min(chunk.Length, length - offset), SocketFlags.None);
                    if (read == 0)
                    {
                        throw new IOException("Connection closed before all data was received.");
                    }
                    received.Write(chunk, 0, read);
                    offset += read;
                }
                while (length - offset > 0);

                return received.ToArray();
            }
        }
        /// <summary>
        /// The name's UTF-8 bytes are Base64-encoded, with '/' swapped for '_' so the result is a
        /// single file name; for example, "ab" becomes "YWI=". The directory is created on first
        /// use.
        /// </summary>
        internal static string GetIpcFilePath(string name)
        {
            string value = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(name)).Replace('/', '_');
            var dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            dir = Path.Combine(dir, "valviTo Dev", "ipc");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return Path.Combine(dir, value);
        }

        protected void SetIPCPort(int port)
        {
            var f = GetIpcFilePath(Name);
            File.WriteAllBytes(f, BitConverter.GetBytes(port));
        }

        /// <summary>
        /// Returns -1 when the file is missing, when it is shorter than four bytes, or when opening
        /// or reading throws. FileShare.ReadWrite allows reading while another process has the file
        /// open for writing.
        /// </summary>
        internal static int ReadStoredPort(string name)
        {
            int result = -1;
            try
            {
                var fpath = GetIpcFilePath(name);
                if (File.Exists(fpath))
                {
                    using (var fs = new FileStream(fpath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] buffer = new byte[4];
                        if (fs.Read(buffer, 0, 4) < 4)
                        {
                            return -1;
                        }
                        result = BitConverter.ToInt32(buffer, 0);
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        public string Name
        {
            get
            {
                return _name;
            }

            private set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Subscribes without a lock. If another thread replaced _dataReceived between the read and
        /// CompareExchange, the returned value differs from the one just built, and the combine is
        /// retried on the new list.
        /// </summary>
        public event IPCDataReceivedHandler Received
        {
            add
            {
                IPCDataReceivedHandler newEventHandler;
                IPCDataReceivedHandler origEventHandler = _dataReceived;
                do
                {
                    newEventHandler = origEventHandler;
                    newEventHandler += value;
                    origEventHandler = Interlocked.CompareExchange(ref _dataReceived, newEventHandler, origEventHandler);
                } while (origEventHandler != newEventHandler);
            }
            remove
            {
                IPCDataReceivedHandler newEventHandler;
                IPCDataReceivedHandler origEventHandler = _dataReceived;
                do
                {
                    newEventHandler = origEventHandler;
                    newEventHandler -= value;
                    origEventHandler = Interlocked.CompareExchange(ref _dataReceived, newEventHandler, origEventHandler);
                } while (origEventHandler != newEventHandler);
            }
        }

        /// <summary>
        /// The finally block starts the next accept even when EndAccept fails, so one bad
        /// connection does not stop listening. Once Dispose closes the socket, the resulting
        /// ObjectDisposedException ends the loop.
        /// </summary>
        public void AcceptCallback(IAsyncResult ar)
        {
            var serverSocket = (Socket)ar.AsyncState;
            try
            {
                try
                {
                    var handler = serverSocket.EndAccept(ar);
                    Task.Factory.StartNew(ReceiveData, handler);
                }
                finally
                {
                    serverSocket.BeginAccept(AcceptCallback, serverSocket);
                }
            }
            catch (ObjectDisposedException)
            {
                // Dispose closed the socket: no further connection is accepted.
            }
        }

        /// <summary>
        /// Writes -1 first so ReadStoredPort no longer reports the name as taken, then closes the
        /// socket to stop accepting.
        /// </summary>
        public void Dispose()
        {
            SetIPCPort(-1);
            _socket.Close();
        }

        /// <summary>
        /// The request is a four-byte length followed by that many bytes. The reply is one byte for
        /// failed, a four-byte length, then the bytes. If the request cannot be read, the
        /// connection is dropped without a reply.
        /// </summary>
        private void ReceiveData(object state)
        {
            var sendContext = new SendContext();
            sendContext.owner = this;
            var handler = state as Socket;
            if (handler == null)
            {
                return;
            }
            byte[] buffer;
            try
            {
                var length = ReceiveInt(handler);
                buffer = ReceiveExactly(handler, length);
            }
            catch (IOException)
            {
                handler.Dispose();
                return;
            }
            catch (SocketException)
            {
                handler.Dispose();
                return;
            }
            var failed = false;
            sendContext.responseBytes = null;

            if (this._dataReceived != null)
            {
                try
                {
                    // Send blocks this task until the handlers have run on the captured context,
                    // so responseBytes is read only afterwards. An exception from a handler
                    // becomes a failed reply carrying its message in UTF-8.
                    this._context.Send(sendContext.InvokeReceived, buffer);
                }
                catch (Exception ex)
                {
                    failed = true;
                    sendContext.responseBytes = System.Text.Encoding.UTF8.GetBytes(ex.Message);
                }
            }
            else
            {
                // With no subscribers, the reply is empty and not marked failed.
                sendContext.responseBytes = new byte[0];
            }
            handler.Send(BitConverter.GetBytes(failed));
            handler.Send(BitConverter.GetBytes(sendContext.responseBytes.Length));
            handler.BeginSend(sendContext.responseBytes, 0, sendContext.responseBytes.Length, SocketFlags.None, EndSend, handler);
        }

        /// <summary>
        /// Completes the asynchronous payload send and disposes the client socket that ReceiveData
        /// accepted.
        /// </summary>
        protected void EndSend(IAsyncResult result)
        {
            var handler = result.AsyncState as Socket;
            if (handler == null)
            {
                return;
            }
            handler.EndSend(result);
            handler.Dispose();
        }

        private sealed partial class SendContext
        {
            public byte[] responseBytes;
            public IPCListener owner;
        }
    }
}
