using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnitTests
{
    /// <summary>An HttpListener on 127.0.0.1 that answers one request and reports what it received.</summary>
    internal sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string Url { get; }

        public LoopbackServer()
        {
            Url = $"http://127.0.0.1:{FreePort()}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
        }

        /// <summary>A loopback URL that nothing listens on.</summary>
        public static string ClosedUrl() => $"http://127.0.0.1:{FreePort()}/";

        /// <summary>
        /// Call this before the client sends: it waits for exactly one request and reads the whole
        /// body before replying.
        /// </summary>
        public async Task<Received> AnswerOnce(int status, string body)
        {
            HttpListenerContext context = await _listener.GetContextAsync();
            var request = context.Request;
            var received = new Received
            {
                Method = request.HttpMethod,
                Path = request.RawUrl,
                ContentType = request.ContentType,
                UserAgent = request.UserAgent,
                Body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()
            };
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            // Closing the response is what lets the client's call complete.
            context.Response.Close();
            return received;
        }

        public void Dispose() => _listener.Close();

        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port, which is released again so the listener can
            // bind it or ClosedUrl can leave it empty.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        internal class Received
        {
            public string Method, Path, ContentType, UserAgent, Body;
        }
    }
}
