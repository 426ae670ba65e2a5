// Stand-in for the two outside servers that the code posts to: the receipt verification server,
// which reads each receipt and always refuses it as INVALID_RECEIPT, and the analytics collector
// (paths under /collect), which prints each event it gets. One HTTP server on loopback; the setting
// UNITY_HOST_MAP points the host names that the code names at it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace StandIn
{
    public static class Servers
    {
        /// <summary>
        /// Starts the server on a free loopback port and returns the port.
        /// </summary>
        public static int Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    Answer(await listener.GetContextAsync());
                }
            });
            return port;
        }

        private static void Answer(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string reply = "{}";
            if (context.Request.Url.AbsolutePath.StartsWith("/collect"))
            {
                Console.WriteLine("[Collector] " + body);
            }
            else
            {
                Console.WriteLine("[Verifier] receipt: " + body);
                reply = "{\"status\":\"ERROR\",\"type\":\"INVALID_RECEIPT\",\"message\":\"The receipt could not be verified\"}";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
