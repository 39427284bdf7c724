/*
 * Serves test files over HTTP on a free loopback port. The constructor starts an HttpListener and
 * a background thread whose loop answers one request at a time from the files dictionary, which
 * Add fills. Dispose closes the listener, and that ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SoltaVo.Windows.Framework.Libraries.Tests
{
    /// <summary>
    /// HttpListener on 127.0.0.1 serving fixed bodies by path; other paths give 404.
    /// "/huge" announces a body far larger than any disk and sends nothing.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Add writes it on the test thread and Serve reads it on the server thread, so both lock
        /// it.
        /// </summary>
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        public LocalHttpServer()
        {
            // The port is chosen before the prefix is added, since BaseUrl is built from it.
            Port = FreePort();
            // HttpListener prefixes must end with '/', which BaseUrl does.
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            // A background thread does not keep the test process alive on its own.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public void Add(string path, byte[] body)
        {
            lock (files)
            {
                files[path] = body;
            }
        }

        /// <summary>A port nothing listens on.</summary>
        public static int FreePort()
        {
            // Port 0 makes the system pick a free port, and stopping the probe releases it again.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose has closed the listener, which ends this
                    // thread.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                if (path == "/huge")
                {
                    // long.MaxValue / 4 is 2305843009213693951 bytes, about 2 EiB; after one byte
                    // the connection is aborted.
                    context.Response.ContentLength64 = long.MaxValue / 4;
                    context.Response.OutputStream.Write(new byte[1], 0, 1);
                    context.Response.Abort();
                    continue;
                }
                byte[] body;
                lock (files)
                {
                    // A path that was never added leaves body null and falls through to the 404
                    // branch.
                    files.TryGetValue(path, out body);
                }
                if (body == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                // Content-Length is set before writing, so the response goes out with a fixed
                // length.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
