using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test plays in a fresh data folder with the stand-in servers reachable under the code's
    /// host names, reads what was logged, and quits the player loop at its end.
    /// </summary>
    public abstract class PlayTest : IDisposable
    {
        protected static readonly int ServerPort = StandIn.Servers.Start();
        private readonly StringWriter log = new StringWriter();

        protected PlayTest()
        {
            MapHosts(ServerPort);
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "citymerge-tests", Guid.NewGuid().ToString());
            Console.SetOut(TextWriter.Synchronized(log));
        }

        protected string Log
        {
            get { return log.ToString(); }
        }

        protected string[] Played
        {
            get { return Log.Split('\n').Where(l => l.StartsWith("[AudioSource] play ")).Select(l => l.Split(' ')[2]).ToArray(); }
        }

        protected static void MapHosts(int port)
        {
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP",
                "iap.verifier.example=127.0.0.1:" + port + ",collector.analytics.example=127.0.0.1:" + port);
        }

        /// <summary>
        /// A loopback port that answers each request with the raw text, never answers (null), or
        /// refuses connections (refuse).
        /// </summary>
        protected static int RawServer(string reply, bool refuse = false)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            if (refuse)
            {
                listener.Stop();
                return port;
            }
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    if (reply != null)
                    {
                        NetworkStream stream = client.GetStream();
                        await stream.ReadAsync(new byte[65536]);
                        byte[] bytes = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n" + reply);
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                        client.Close();
                    }
                }
            });
            return port;
        }

        public void Dispose()
        {
            PlayerLoop.Quit();
        }
    }
}
