using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Dorroro.Gui.Common.DeviceContextMenu;
using Xunit;

namespace Dorroro.Tests.GuiCommon
{
    public class WebServerCheckerTests
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port; it is released again, so nothing
        /// listens there until the HttpListener below.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task AnyHttpAnswerMeansAWebServerAndARefusedPortMeansNone()
        {
            var port = FreePort();
            var url = "http://127.0.0.1:" + port + "/";
            // Nothing listens on the port yet, so the check finds no web server.
            Assert.False(await WebServerChecker.WebServerExistsAsync(url, 1));

            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                var answer = server.GetContextAsync().ContinueWith(t =>
                {
                    // An error status is still an answer of a web server.
                    t.Result.Response.StatusCode = 404;
                    t.Result.Response.Close();
                });

                Assert.True(await WebServerChecker.WebServerExistsAsync(url, 5));
                // Awaited so that an exception in the answering continuation fails the test.
                await answer;
            }
        }
    }
}
