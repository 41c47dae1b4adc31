using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Android.Widget;
using SoldaVo.Droid;
using SoldaVo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoldaVo.Tests
{
    /// <summary>
    /// One terminal for the whole run, as the host example starts it: a data folder with an app_cfg
    /// pointing at a free loopback port, MainActivity created as Android does, and then the stand-in
    /// servers on that port. Xamarin.Forms keeps its state in statics, so there is one app per process.
    /// </summary>
    public sealed class Terminal : IDisposable
    {
        public readonly string DataFolder = Directory.CreateTempSubdirectory("soldavo-").FullName;
        public readonly string ServerUrl;
        public readonly StringWriter Output = new StringWriter();
        public readonly MainActivity Activity;
        readonly Process server;
        readonly StringWriter serverOutput = new StringWriter();

        public Terminal()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ServerUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            AppSettings.ConfigFile = Path.Combine(DataFolder, "app_cfg");
            File.WriteAllText(AppSettings.ConfigFile, "{\"DynamicParameters\":[" +
                $"{{\"Name\":\"par_JSignalRUrl\",\"Value\":\"{ServerUrl}/hub\"}}," +
                $"{{\"Name\":\"par_ZenveTraApiRUrl\",\"Value\":\"{ServerUrl}/api/\"}}]}}");
            Console.SetOut(Output);

            // The terminal starts before its hub is up, so the run begins offline and reconnects.
            Activity = new MainActivity();
            Host.Run(() => Activity.PerformCreate(null));
            Until(() => Host.CurrentPage is Views.InCradlePage, 5000);
            OfflinePage = Host.CurrentPage;

            var serverDll = AppContext.BaseDirectory.Replace(Path.Combine("tests", "SoldaVo.Tests"), Path.Combine("stubs", "Servers"));
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(serverDll, "Servers.dll")}\" --urls {ServerUrl}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            });
            server.OutputDataReceived += (s, e) => { lock (serverOutput) serverOutput.WriteLine(e.Data); };
            server.BeginOutputReadLine();
            Until(() => ServerOutput.Contains("listening"), 30000);
            var watch = Stopwatch.StartNew();
            Until(() => ServerOutput.Contains("entered"), 15000);
            ConnectedAfter = watch.Elapsed;
            // The products and settings come from the API, as the operator's first command brings them.
            Command("GetProducts");
            Until(() => Toast.HostShown.Any(t => t.StartsWith("UpdateSettings")), 30000);
            StartOutput = Output.ToString();
        }

        /// <summary>The page shown while the hub was down, and how long after the hub came up the terminal connected.</summary>
        public readonly Page OfflinePage;
        public readonly TimeSpan ConnectedAfter;

        /// <summary>What the terminal printed while it started.</summary>
        public readonly string StartOutput;

        public string ServerOutput { get { lock (serverOutput) return serverOutput.ToString(); } }

        /// <summary>Sends a message through the hub to the terminals, as the server's operator does.</summary>
        public void Command(string message)
        {
            using (var client = new HttpClient())
                client.PostAsync(ServerUrl + "/send", new StringContent(message)).Wait();
        }

        /// <summary>The device's back key.</summary>
        public void Back() => Host.Run(Activity.OnBackPressed);

        /// <summary>Pumps the main loop until the condition holds or the time is up.</summary>
        public static bool Until(Func<bool> condition, int ms = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms)
                    return false;
                Host.Pump();
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// The customer's cart with nothing in it: the terminal out of its cradle, no dialog open, no
        /// admin mode, the settings at the values this run gave them, nothing printed yet.
        /// </summary>
        public void Cart()
        {
            while (Host.Dialog != null)
                Host.Answer(Host.Dialog.Contains("[Tak") || Host.Dialog.Contains("[OK") ? "ok" : "cancel");
            Host.Run(() => Battery.HostSetPower(BatteryPowerSource.Battery));
            ConfigMB.IsAdminMode = false;
            Host.Run(async () =>
            {
                await App.Database.DeleteAllDocPositionsAsync();
                await Shell.Current.Navigation.PopToRootAsync();
            });
            Until(() => Host.CurrentPage is Views.DocPositionsPage && !Host.Show().Contains("listView"));
            Toast.HostShown.Clear();
            lock (Output)
                Output.GetStringBuilder().Clear();
        }

        public void Dispose()
        {
            Host.Run(Activity.PerformDestroy);
            server.Kill(true);
            Directory.Delete(DataFolder, true);
        }
    }

    [CollectionDefinition("terminal")]
    public class TerminalCollection : ICollectionFixture<Terminal>
    {
    }
}
