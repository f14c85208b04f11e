// Stand-in for the program's servers (update, statistics, feedback, version check), which cannot
// be reached here. One loopback HTTP server: GET serves the files of a folder, POST stores the
// request body under the folder's received/ and answers 200.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Brabenex.Stubs
{
    public class StubServer : IDisposable
    {
        private readonly string folder;
        private readonly HttpListener listener = new HttpListener();
        private int received;

        /// <summary>
        /// Starts serving folder on 127.0.0.1; port 0 takes a free port.
        /// </summary>
        public StubServer(string folder, int port = 0)
        {
            this.folder = Path.GetFullPath(folder);
            Port = port != 0 ? port : FreePort();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>
        /// The folder where a POST to the given path (such as "fb/send") leaves its bodies, one
        /// file each, named in arrival order.
        /// </summary>
        public string ReceivedFolder(string path)
        {
            return Path.Combine(folder, "received", path.Trim('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2) {
                Console.WriteLine("usage: StubServer.exe FOLDER PORT");
                return;
            }
            using (var server = new StubServer(args[0], int.Parse(args[1]))) {
                Console.WriteLine("Serving {0} at {1}; Enter stops.", server.folder, server.Url);
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening) {
                HttpListenerContext context;
                try {
                    context = listener.GetContext();
                } catch (Exception) {
                    return;
                }
                try {
                    try {
                        Answer(context);
                    } catch (Exception) {
                        context.Response.StatusCode = 500;
                    }
                    context.Response.Close();
                } catch (Exception) {
                    // The client hung up after the headers were sent: drop its connection and go
                    // on serving.
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
            if (context.Request.HttpMethod == "POST") {
                var dir = ReceivedFolder(path);
                Directory.CreateDirectory(dir);
                var file = Path.Combine(dir, string.Format("{0:D4}.body", Interlocked.Increment(ref received)));
                using (var output = File.Create(file)) {
                    context.Request.InputStream.CopyTo(output);
                }
                context.Response.StatusCode = 200;
                return;
            }
            var local = Path.GetFullPath(Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar)));
            if (!local.StartsWith(folder) || !File.Exists(local)) {
                context.Response.StatusCode = 404;
                return;
            }
            var data = File.ReadAllBytes(local);
            context.Response.StatusCode = 200;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
