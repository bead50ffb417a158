// Stand-in for the game's content server (the CDN and the remote settings service): a static file
// server on 127.0.0.1 over the folder Cdn/content beside this assembly; 404 for what is absent.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Cdn
{
    public class ContentServer
    {
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Cdn", "content");

        HttpListener listener;

        public ContentServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        public int Port { get; }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>
        /// The asset store's base path, as the game's setting CDN_BASE_PATH takes it.
        /// </summary>
        public string AssetsUrl { get { return BaseUrl + "gameassets/infinity/"; } }

        public string SettingsUrl { get { return BaseUrl + "settings.json"; } }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            listener.Close();
        }

        async Task Serve()
        {
            var current = listener;
            while (current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                var found = file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file);
                context.Response.StatusCode = found ? 200 : 404;
                var bytes = found ? File.ReadAllBytes(file) : new byte[0];
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
