using System.Net;
using System.Net.Sockets;

namespace BravaVan.Tests
{
    /// <summary>
    /// Starts the label server stand-in on a free loopback port for one test.
    /// </summary>
    public static class Servers
    {
        public static (SolumServer.LabelServer server, string root) StartLabelServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new SolumServer.LabelServer(port);
            server.Start();
            return (server, "http://127.0.0.1:" + port);
        }
    }
}
