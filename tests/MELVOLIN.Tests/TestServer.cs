/*
 * Runs a throwaway HTTP server for exactly one request, so a test can see what a client sent and
 * choose the reply. FreePort asks the system for an unused loopback port. Serve listens there,
 * captures the request on a worker task and closes the listener once the call returns. The
 * assembly runs its tests one at a time, because tests change process-wide state such as the
 * current directory and the default web proxy.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MELVOLIN.Tests
{
    public static class TestServer
    {
        public static int FreePort()
        {
            // Port 0 lets the system choose a port. The probe is stopped at once so the port can
            // be used again.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request on this machine (any host name, as through a proxy) with the text that respond gives for "METHOD path body".
        /// </summary>
        public static string Serve(Func<string, string> respond, Action<string> call)
        {
            var port = FreePort();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            string seen = null;
            var server = Task.Run(() =>
            {
                // Blocks until the one request arrives. If none comes, closing the listener in
                // finally ends this wait.
                var context = listener.GetContext();
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    seen = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + reader.ReadToEnd();
                }
                var bytes = Encoding.UTF8.GetBytes(respond(seen));
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
            try
            {
                call("http://127.0.0.1:" + port + "/");
                // The reply gets at most five seconds. If the request never came, seen is still
                // null.
                server.Wait(5000);
            }
            finally
            {
                listener.Close();
            }
            return seen;
        }

    }
}
