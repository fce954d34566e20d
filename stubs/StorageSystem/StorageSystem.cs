// Stand-in for a GaldaLor storage system, a device that can't be had here.
// It listens on http://localhost:PORT/ for the system-cli requests that the GaldaLor.Manage stand-in posts
// and answers each command with the text of the file named after it in a folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace StandIns
{
    public static class StorageSystem
    {
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: StorageSystem port username password folder");
                return 1;
            }
            Start(int.Parse(args[0]), args[1], args[2], args[3]);
            Console.WriteLine("Listening on http://localhost:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public static HttpListener Start(int port, string userName, string password, string folder)
        {
            string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    Answer(listener.GetContext(), authorization, folder);
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context, string authorization, string folder)
        {
            using (HttpListenerResponse response = context.Response)
            {
                if (context.Request.Headers["Authorization"] != authorization)
                {
                    response.StatusCode = 401;
                    return;
                }
                string[] args = XElement.Load(context.Request.InputStream).Descendants("arg").Select(arg => arg.Value).ToArray();
                string path = Path.Combine(folder, string.Join(" ", args) + ".txt");
                string output = File.Exists(path) ? File.ReadAllText(path) : "Error: \"" + args[0] + "\" is not a recognized command";
                XElement reply = new XElement("netapp", new XAttribute("version", "1.0"),
                    new XElement("results", new XAttribute("status", "passed"), new XElement("cli-output", output)));
                byte[] body = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
                response.ContentType = "text/xml";
                response.KeepAlive = false;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }
    }
}
