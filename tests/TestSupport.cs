using S50cSys22;
using SmartFramework.Sage50c;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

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

    /// <summary>
    /// The add-in's world for one test: the label server, the sample company pointed at it, a
    /// fresh host and the framework started on it, and the answers to the windows it opens.
    /// </summary>
    public abstract class AddinTest : IDisposable
    {
        protected readonly SolumServer.LabelServer server;
        protected readonly string root;
        protected readonly Sample sample;
        protected readonly SmartApp app = new SmartApp();
        protected readonly Dialogs dialogs = new Dialogs();

        protected AddinTest()
        {
            (server, root) = Servers.StartLabelServer();
            sample = new Sample(root);
            GlobalSettings.Current = new GlobalSettings();
            app.Init("", "BravaVanSage", "1", true, true, false, true, false, false, null, false);
        }

        public virtual void Dispose()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Close();
            dialogs.Dispose();
            server.Stop();
            sample.Dispose();
        }
    }
}
