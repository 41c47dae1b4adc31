// The host's part: picks the app's data folder, starts SoldaVo's MainActivity as Android does, pumps the main
// loop and turns input lines into what the device would deliver (see README.md for the commands).
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Provider;
using SoldaVo.Droid;
using SoldaVo.Models;
using Symbol.XamarinEMDK.Barcode;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Mobile;

// The stand-in for /data/data/com.fentevo.soldavo: settings and databases live here.
var dataFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "soldavo-data");
Directory.CreateDirectory(dataFolder);
Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
AppSettings.ConfigFile = Path.Combine(dataFolder, "app_cfg");
if (!File.Exists(AppSettings.ConfigFile))
    File.Copy(Path.Combine(AppContext.BaseDirectory, "app_cfg"), AppSettings.ConfigFile);
Settings.Secure.HostAndroidId = Environment.GetEnvironmentVariable("SOLDAVO_ANDROID_ID") ?? Settings.Secure.HostAndroidId;

var activity = new MainActivity();
Host.Run(() => activity.PerformCreate(null));
Page shown = null;
ReportPage();

var input = Task.Run(Console.ReadLine);
while (true)
{
    while (!input.IsCompleted)
    {
        Host.Pump();
        ReportPage();
    }
    var line = input.Result?.Trim() ?? "quit";
    var parts = line.Split(' ', 2);
    var argument = parts.Length > 1 ? parts[1].Trim() : "";
    var done = true;
    switch (parts[0])
    {
        case "scan":
            Host.Run(() => done = Scanner.HostScan(argument.Replace("\\n", "\r\n")));
            break;
        case "picture":
            done = MobileBarcodeScanner.HostWaiting;
            if (done)
                Host.Run(() => MobileBarcodeScanner.HostPicture(argument == "cancel" ? null : argument.Replace("\\n", "\r\n")));
            break;
        case "tap":
            done = Host.Tap(argument);
            break;
        case "type":
            var field = argument.Split(' ', 2);
            done = field.Length == 2 && Host.Type(field[0], field[1]);
            break;
        case "power":
            done = Enum.TryParse<BatteryPowerSource>(argument, true, out var source);
            if (done)
                Host.Run(() => Battery.HostSetPower(source));
            break;
        case "back":
            Host.Run(activity.OnBackPressed);
            break;
        case "answer":
            done = Host.Answer(argument);
            break;
        case "show":
            Console.Write(Host.Show());
            break;
        case "quit":
            Host.Run(activity.PerformDestroy);
            return;
        default:
            Console.WriteLine("commands: scan CODE | picture CODE|cancel | tap NAME | type NAME TEXT | power ac|usb|battery | back | answer TEXT | show | quit");
            break;
    }
    if (!done)
        Console.WriteLine($"(not taken: {line})");
    Host.Pump();
    ReportPage();
    input = Task.Run(Console.ReadLine);
}

void ReportPage()
{
    if (Host.CurrentPage == shown)
        return;
    shown = Host.CurrentPage;
    Console.WriteLine($"[page] {shown?.GetType().Name} {shown?.Title}");
}
