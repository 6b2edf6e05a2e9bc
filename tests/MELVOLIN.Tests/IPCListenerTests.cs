/*
 * Drives IPCListener over real loopback TCP and NamedPipeDataReceiver over a real named pipe. A
 * request is a 4-byte length followed by the payload. The answer is a one-byte error flag, a
 * 4-byte length and the response. The listener's port is read by reflection through a private
 * static method keyed by the listener name, and -1 means no port is stored. Each test uses a fresh
 * GUID name so runs cannot collide.
 */
using System;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using MELVOLIN.Common.IO;
using Xunit;

namespace MELVOLIN.Tests
{
    public class IPCListenerTests
    {
        private static IPCListener Listen(string name)
        {
            // As in a program without a UI: the listener makes its own plain context.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            return new IPCListener(name);
        }

        private static int StoredPort(string name)
        {
            var method = typeof(IPCListener).GetMethod("ReadStoredPort", BindingFlags.Static | BindingFlags.NonPublic);
            return (int)method.Invoke(null, new object[] { name });
        }

        private static Tuple<bool, string> Request(int port, string text)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Connect(new IPEndPoint(IPAddress.Loopback, port));
                var data = Encoding.UTF8.GetBytes(text);
                // BitConverter uses the machine's byte order, so both ends must share it; on
                // little-endian x86, a length of 5 goes out as 05 00 00 00.
                socket.Send(BitConverter.GetBytes(data.Length));
                socket.Send(data);
                // A true flag means the handler threw and the body is its message, as the second
                // test checks.
                var flag = BitConverter.ToBoolean(Receive(socket, 1), 0);
                var length = BitConverter.ToInt32(Receive(socket, 4), 0);
                return Tuple.Create(flag, Encoding.UTF8.GetString(Receive(socket, length)));
            }
        }

        private static byte[] Receive(Socket socket, int length)
        {
            var buffer = new byte[length];
            // Socket.Receive may return fewer bytes than requested, so reading continues at the
            // current offset until the frame is complete.
            for (int read = 0; read < length;)
            {
                read += socket.Receive(buffer, read, length - read, SocketFlags.None);
            }
            return buffer;
        }

        [Fact]
        public void AnswersARequestWithTheHandlersResponseOnLoopback()
        {
            var name = "test-" + Guid.NewGuid();
            int port;
            using (var listener = Listen(name))
            {
                listener.Received += data => Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(data).ToUpper());

                port = StoredPort(name);
                var response = Request(port, "hello");

                Assert.False(response.Item1);
                Assert.Equal("HELLO", response.Item2);
            }
            // After Dispose, the stored port is gone (-1) and the old port refuses connections.
            Assert.Equal(-1, StoredPort(name));
            Assert.Throws<SocketException>(() => Request(port, "closed"));
        }

        [Fact]
        public void AHandlerExceptionIsFlaggedAndItsMessageSent()
        {
            var name = "test-" + Guid.NewGuid();
            using (var listener = Listen(name))
            {
                listener.Received += data => { throw new InvalidOperationException("refused"); };

                var response = Request(StoredPort(name), "x");

                Assert.True(response.Item1);
                Assert.Equal("refused", response.Item2);
                // A second listener on a name in use throws exactly Exception, since Assert.Throws
                // requires the exact type. Passing true as the second argument lets one start
                // anyway, and it stores a port while it runs.
                Assert.Throws<Exception>(() => new IPCListener(name));
                using (new IPCListener(name, true))
                {
                    Assert.NotEqual(-1, StoredPort(name));
                }
            }
        }

        [Fact]
        public void ANamedPipeHandlerReadsFromTheConnectedClientAndDisposeFreesTheName()
        {
            var name = "test-" + Guid.NewGuid().ToString("N");
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            var read = new System.Threading.Tasks.TaskCompletionSource<int>();
            using (var receiver = new NamedPipeDataReceiver(name))
            {
                // TrySetResult rather than SetResult, so a second callback cannot throw on an
                // already completed task.
                receiver.Received += stream => read.TrySetResult(stream.ReadByte());
                receiver.Start();
                using (var client = new NamedPipeClientStream(name))
                {
                    client.Connect(5000);
                    client.WriteByte(7);
                    client.Flush();
                    // The wait is bounded at 5 seconds, so a missing callback fails the test
                    // instead of hanging it.
                    Assert.True(read.Task.Wait(5000));
                    Assert.Equal(7, read.Task.Result);
                }
            }
            // Creating and disposing a new receiver on the same name is expected not to throw once
            // the first is disposed.
            new NamedPipeDataReceiver(name).Dispose();
        }
    }
}
