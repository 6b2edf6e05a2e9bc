/*
 * Checks the HTTP service classes against the one-request TestServer, which hands back what it
 * received as "METHOD path body". A GET carries the command and its parameters in the path, a POST
 * sends its message as JSON, and a failed request leaves no session open.
 */
using System;
using MELVOLIN.Common.Framework.Service;
using Xunit;

namespace MELVOLIN.Tests
{
    public class ServiceBaseTests
    {
        [Fact]
        public void GetsJsonAnswersForCommandsWithTheirParameters()
        {
            ProductInformation info = null;
            var seen = TestServer.Serve(request => "{\"product_id\":3,\"product_name\":\"Assistor\",\"lastest_version\":\"1.2\"}",
                url => info = new ProductService { BaseUrl = url + "ProductService/" }.GetProductInformation(3, 1));

            // The command follows BaseUrl and each parameter becomes a path segment, 3 then 1. The
            // trailing space stands for the empty body.
            Assert.Equal("GET /ProductService/GET_PRO_INF/3/1 ", seen);
            Assert.Equal(3, info.ProductId);
            Assert.Equal("Assistor", info.ProductName);
            Assert.Equal("1.2", info.LastestVersion);
        }

        [Fact]
        public void PostsMessagesAsJsonAndReadsTheAnswer()
        {
            var service = new LogService(7);
            var seen = TestServer.Serve(request => "12", url => { service.BaseUrl = url + "LogService/"; service.OpenSession(); });

            Assert.StartsWith("POST /LogService/OPEN_SESSION {", seen);
            Assert.Contains("\"license_id\":7", seen);
            Assert.Contains("\"device\":\"", seen);
            Assert.Equal(12, service.SessionId);

            // A base URL with nothing listening makes the close request fail, yet the session must
            // still count as closed.
            service.BaseUrl = "http://127.0.0.1:1/";
            service.CloseSession();
            Assert.False(service.IsSessionOpened);
        }

        [Fact]
        public void CookieWebClientPostsEveryPropertyAsText()
        {
            var seen = TestServer.Serve(request => "ok",
                url => new MELVOLIN.Common.Net.CookieWebClient().UploadValues(url + "form", new { Name = "a b", Count = 3, On = true }));

            // Form encoding turns the space into +, and the bool is sent as True, its .NET text.
            Assert.Equal("POST /form Name=a+b&Count=3&On=True", seen);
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
