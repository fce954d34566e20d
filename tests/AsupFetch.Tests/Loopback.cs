/*
 * Test helpers for picking a free local port, serving one fixed HTTP reply on it, and making a new
 * empty temporary folder.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GaldaLor.Synergy.Asup.Fetch.Tests
{
    public static class Loopback
    {
        /// <summary>
        /// Binding port 0 lets the system choose an unused port, and stopping the listener frees it
        /// for the caller. Nothing holds the port between Stop and the caller's own bind.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Every request on the port gets the same status, body and, when serverHeader is not null,
        /// Server header, until the returned listener is stopped or disposed. The request body is
        /// read to the end before the reply is written.
        /// </summary>
        public static HttpListener Serve(int port, int status, string serverHeader, string body)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    context.Request.InputStream.CopyTo(Stream.Null);
                    context.Response.StatusCode = status;
                    if (serverHeader != null)
                    {
                        context.Response.Headers["Server"] = serverHeader;
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// Each call creates a differently named folder under the system temp path. Nothing here
        /// deletes it.
        /// </summary>
        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
