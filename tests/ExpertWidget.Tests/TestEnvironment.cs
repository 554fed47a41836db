using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace ExpertWidget.Tests
{
    /// <summary>
    /// Runs before any test: the app's and the uploader's user folders point into one temporary
    /// folder, and the uploader's outside hosts (EXPERTWIDGET_UPLOADER_HOST) at a local server whose
    /// expiry config a test sets.
    /// </summary>
    public static class TestEnvironment
    {
        public static string Root { get; } = Path.Combine(Path.GetTempPath(), "ewtests-" + Guid.NewGuid().ToString("N"));

        /// <summary>What the local server answers for the expiry config; null answers 404.</summary>
        public static volatile string ExpiryConfig;

        [ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("USERPROFILE", Root);
            Environment.SetEnvironmentVariable("UserProfile", Root);
            Environment.SetEnvironmentVariable("TEMP", Root);
            // Local application data (key containers, the TPM stand-in's keys) on Linux and macOS.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "local"));
            // The registry stand-in's file, shared with the device-service stand-in.
            Environment.SetEnvironmentVariable("EXPERTWIDGET_REGISTRY_FILE", Path.Combine(Root, "registry.json"));

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var host = $"http://127.0.0.1:{port}";
            var listener = new HttpListener();
            listener.Prefixes.Add(host + "/");
            listener.Start();
            Task.Run(() => Serve(listener));
            Environment.SetEnvironmentVariable("EXPERTWIDGET_UPLOADER_HOST", host);
        }

        private static void Serve(HttpListener listener)
        {
            while (true)
            {
                var context = listener.GetContext();
                var config = ExpiryConfig;
                var isConfig = context.Request.Url.AbsolutePath.EndsWith(".json");
                context.Response.StatusCode = isConfig && config == null ? 404 : 200;
                var bytes = Encoding.UTF8.GetBytes(isConfig ? config ?? "" : "ok");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
