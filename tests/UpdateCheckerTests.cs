/*
 * Checks that UpdateChecker reads a named product's version from a JSON list served over HTTP. A
 * local HttpListener serves exactly two requests with the same array. After it stops, a third
 * request checks the result when the server is unreachable.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class UpdateCheckerTests
    {
        private static int FreePort()
        {
            // Port 0 lets the OS choose a free loopback port, which is read back and then
            // released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task GetLastVersion_ReadsTheProductEntryFromTheServer()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/UpdateCheckerJson/apps.json";
            using var server = new HttpListener();
            // HttpListener prefixes must end in a slash, so the file name is cut off, leaving the
            // directory path.
            server.Prefixes.Add(url.Replace("apps.json", ""));
            server.Start();
            var serving = Task.Run(async () =>
            {
                // Serves exactly two requests, matching the two successful lookups below.
                for (int i = 0; i < 2; i++)
                {
                    var context = await server.GetContextAsync();
                    var body = Encoding.UTF8.GetBytes("[{\"name\":\"Other\",\"version\":\"9.9\"},{\"name\":\"MainApp\",\"version\":\"1.2.3.4\"}]");
                    await context.Response.OutputStream.WriteAsync(body);
                    context.Response.Close();
                }
            });

            Assert.Equal("1.2.3.4", await new UpdateChecker.UpdateChecker(url).GetLastVersion("MainApp"));
            // A name missing from the list yields an empty string.
            Assert.Equal("", await new UpdateChecker.UpdateChecker(url).GetLastVersion("Absent"));
            // Ensures both requests were served within five seconds before the listener stops.
            await serving.WaitAsync(System.TimeSpan.FromSeconds(5));
            server.Stop();

            // With no server listening, the lookup also returns an empty string instead of
            // failing.
            Assert.Equal("", await new UpdateChecker.UpdateChecker(url).GetLastVersion("MainApp"));
        }
    }
}
