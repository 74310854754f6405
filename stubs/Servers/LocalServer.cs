// Stand-in for the download host (assets.example): serves the files of a folder (placeholder story videos). With the
// base of both stand-in servers: an HttpListener on localhost answering one request at a time, printing a line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
    public abstract class LocalServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();

        protected LocalServer(int port)
        {
            Url = "http://localhost:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Base address to map a host to, e.g. StandIn.Hosts["events.example"] = server.Url.</summary>
        public string Url { get; }
        /// <summary>One line per request: method, path, status and what was taken or given.</summary>
        public List<string> Received { get; } = new List<string>();

        /// <summary>A port that is free on this machine now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Answers a request with a status and a body; note says what was taken or given.</summary>
        protected abstract (int status, byte[] body, string note) Answer(HttpListenerRequest request, string body);

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                var (status, answer, note) = Answer(request, body);
                var line = request.HttpMethod + " " + request.Url.AbsolutePath + " " + status + " " + note;
                lock (Received) Received.Add(line);
                Console.WriteLine(GetType().Name + ": " + line);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }

    /// <summary>Serves the files of a folder by their path, e.g. /bundles/videos/storyparts/StoryEnd.mp4.</summary>
    public class FileServer : LocalServer
    {
        readonly string _folder;

        public FileServer(int port, string folder) : base(port) { _folder = Path.GetFullPath(folder); }

        protected override (int, byte[], string) Answer(HttpListenerRequest request, string body)
        {
            var file = Path.GetFullPath(Path.Combine(_folder, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
            if (request.HttpMethod != "GET" || !file.StartsWith(_folder) || !File.Exists(file))
                return (404, new byte[0], "not found");
            var bytes = File.ReadAllBytes(file);
            return (200, bytes, bytes.Length + " bytes");
        }
    }
}
