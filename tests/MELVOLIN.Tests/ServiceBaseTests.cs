using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MELVOLIN.Common.Framework.Service;
using Xunit;

namespace MELVOLIN.Tests
{
    public class ServiceBaseTests
    {
        /// <summary>
        /// Answers each request on 127.0.0.1 with the text that respond gives for "METHOD path body".
        /// </summary>
        private static string Serve(Func<string, string> respond, Action<string> call)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string seen = null;
            var server = Task.Run(() =>
            {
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
                server.Wait(5000);
            }
            finally
            {
                listener.Close();
            }
            return seen;
        }

        [Fact]
        public void GetsJsonAnswersForCommandsWithTheirParameters()
        {
            ProductInformation info = null;
            var seen = Serve(request => "{\"product_id\":3,\"product_name\":\"Assistor\",\"lastest_version\":\"1.2\"}",
                url => info = new ProductService { BaseUrl = url + "ProductService/" }.GetProductInformation(3, 1));

            Assert.Equal("GET /ProductService/GET_PRO_INF/3/1 ", seen);
            Assert.Equal(3, info.ProductId);
            Assert.Equal("Assistor", info.ProductName);
            Assert.Equal("1.2", info.LastestVersion);
        }

        [Fact]
        public void PostsMessagesAsJsonAndReadsTheAnswer()
        {
            var service = new LogService(7);
            var seen = Serve(request => "12", url => { service.BaseUrl = url + "LogService/"; service.OpenSession(); });

            Assert.StartsWith("POST /LogService/OPEN_SESSION {", seen);
            Assert.Contains("\"license_id\":7", seen);
            Assert.Contains("\"device\":\"", seen);
            Assert.Equal(12, service.SessionId);
        }

        [Fact]
        public void AFailedRequestGivesEmptyTextAndNoSession()
        {
            var service = new LogService { BaseUrl = "http://127.0.0.1:1/" };
            Assert.False(service.OpenSession());
            Assert.False(service.IsSessionOpened);
        }
    }
}
