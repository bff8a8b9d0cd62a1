using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Tests.Platform
{
    /// <summary>
    /// A content server on a free loopback port: serves Files by path, 404 otherwise, and counts
    /// the requests per path, keeping the last query of each.
    /// </summary>
    sealed class LoopbackHttp : IDisposable
    {
        public readonly string Url;
        public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
        public readonly ConcurrentDictionary<string, int> Hits = new ConcurrentDictionary<string, int>();
        public readonly ConcurrentDictionary<string, string> Queries = new ConcurrentDictionary<string, string>();
        readonly HttpListener listener = new HttpListener();

        public LoopbackHttp()
        {
            // A TcpListener on port 0 finds a free port and is stopped at once, so HttpListener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public int HitCount(string path)
        {
            int n;
            return Hits.TryGetValue(path, out n) ? n : 0;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    // Once Dispose stops the listener, a waiting GetContext throws, and that ends
                    // the loop.
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Only the path is used as the key, so "/d?v=h5" counts as a hit on "/d".
                string path = ctx.Request.Url.AbsolutePath;
                Queries[path] = ctx.Request.Url.Query;
                // The first request for a path stores 1; later ones add one.
                Hits.AddOrUpdate(path, 1, (k, n) => n + 1);
                byte[] body;
                if (Files.TryGetValue(path, out body))
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                else
                    ctx.Response.StatusCode = 404;
                // Closing sends the response, which is the file's bytes or an empty 404.
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
