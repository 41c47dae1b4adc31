/*
 * Covers the cradle lock, the unlock PINs, admin mode and the menu pages on the shared terminal.
 * Moving the terminal into or out of its cradle is done by changing the power source through
 * Battery.HostSetPower. Checks combine the current page type, static ConfigMB and Parameters
 * values, lines the terminal prints to terminal.Output, and the server's output for the hub
 * connection. Tests that change shared static settings or the app_cfg file restore them in
 * finally. One test starts a separate terminal process and watches it exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SoldaVo.Models;
using SoldaVo.Services;
using SoldaVo.Views;
using Symbol.XamarinEMDK.Barcode;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SoldaVo.Tests
{
    /// <summary>The terminal's cradle, the PIN, the admin mode and the pages behind the menu.</summary>
    [Collection("terminal")]
    public class CradleTests
    {
        readonly Terminal terminal;

        public CradleTests(Terminal terminal)
        {
            this.terminal = terminal;
            terminal.Cart();
        }

        /// <summary>
        /// Runs the power change on the host, like every other UI action in these tests.
        /// </summary>
        static void Power(BatteryPowerSource source) => Host.Run(() => Battery.HostSetPower(source));

        /// <summary>
        /// Walks the logical children depth-first, listing each child before its own descendants.
        /// This finds controls that FindByName cannot, such as the unnamed service ImageButton.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => Descendants(child).Prepend(child));

        /// <summary>
        /// Drops the first entry of the navigation stack, the root, so counting InCradlePage
        /// instances reveals a page pushed twice.
        /// </summary>
        static Page[] Stack => Shell.Current.Navigation.NavigationStack.Skip(1).ToArray();

        [Fact]
        public void TheTerminalStartedWithoutItsHubLocksTheCradleAndConnectsOnTheNextTick()
        {
            // Started without its hub, the terminal first showed InCradlePage. Allowing up to 11 s
            // covers the 10 s status tick plus a margin.
            Assert.IsType<InCradlePage>(terminal.OfflinePage);
            Assert.InRange(terminal.ConnectedAfter, TimeSpan.Zero, TimeSpan.FromSeconds(11));
            Assert.Contains("[cradle] enabled", terminal.StartOutput);
            Assert.Contains("[toast] OnOpened Cradle supported", terminal.StartOutput);
            // The device id is the Android secure id that the host reports.
            Assert.Equal(Android.Provider.Settings.Secure.HostAndroidId, DeviceStatusService.DeviceId);
            // The hub prints "[id] entered" for each connection, so this shows the terminal
            // reached the server.
            Assert.Contains("entered", terminal.ServerOutput);
        }

        [Fact]
        public void PuttingTheTerminalInItsCradleLocksTheCartOnce()
        {
            // A customer phone set before cradling must be cleared by the cradle lock.
            ConfigMB.SystemAPI_Customer_Phone = "600100200";
            Power(BatteryPowerSource.AC);
            // A second in-cradle power change follows the first; the Single check below shows the
            // page was not pushed again.
            Power(BatteryPowerSource.Usb);
            Assert.True(Terminal.Until(() => Host.CurrentPage is InCradlePage));
            Assert.Single(Stack.OfType<InCradlePage>());
            Assert.True(PageExistsService.IsPageExists("InCradlePage"));
            Assert.Null(ConfigMB.SystemAPI_Customer_Phone);
        }

        [Fact]
        public void TheCartAndTheCradlePageRefuseTheBackKey()
        {
            // The back key does nothing on the cart page, and likewise on the cradle page below.
            terminal.Back();
            Assert.IsType<DocPositionsPage>(Host.CurrentPage);
            Power(BatteryPowerSource.AC);
            Assert.True(Terminal.Until(() => Host.CurrentPage is InCradlePage));
            terminal.Back();
            Assert.IsType<InCradlePage>(Host.CurrentPage);
        }

        [Fact]
        public void ThePinUnlocksTheCradleAndTheAdminPinGivesAdminMode()
        {
            Power(BatteryPowerSource.AC);
            Assert.True(Terminal.Until(() => Host.CurrentPage is InCradlePage));

            // A wrong PIN fills the message label and keeps the cradle page.
            Assert.True(Host.Type("unlockpinEntry", "1111"));
            Assert.False(string.IsNullOrEmpty(Host.CurrentPage.FindByName<Label>("unlockpinEntryMessage").Text));
            Assert.IsType<InCradlePage>(Host.CurrentPage);

            // The user PIN unlocks but becomes "????" afterward, so each user PIN works once, and
            // it does not grant admin mode.
            ConfigMB.UnCradlePinUser = "4321";
            Assert.True(Host.Type("unlockpinEntry", "4321"));
            Assert.True(Terminal.Until(() => Host.CurrentPage is DocPositionsPage));
            Assert.Contains("[cradle] unlock", terminal.Output.ToString());
            Assert.Equal("????", ConfigMB.UnCradlePinUser);
            Assert.False(ConfigMB.IsAdminMode);

            // The admin PIN is the terminal's own setting in its app_cfg.
            var appCfg = File.ReadAllText(AppSettings.ConfigFile);
            try
            {
                // The admin PIN comes from app_cfg's DynamicParameters. A par_UnCradlePinAdmin
                // entry of 5678 is appended, and new AppSettings() rereads the file.
                var cfg = JObject.Parse(appCfg);
                ((JArray)cfg["DynamicParameters"]).Add(new JObject { ["Name"] = "par_UnCradlePinAdmin", ["Value"] = "5678" });
                File.WriteAllText(AppSettings.ConfigFile, cfg.ToString());
                new AppSettings();

                // Battery then AC takes the terminal out and back in, so the cradle page locks
                // again.
                Power(BatteryPowerSource.Battery);
                Power(BatteryPowerSource.AC);
                Assert.True(Terminal.Until(() => Host.CurrentPage is InCradlePage));
                // 3214, the value restored in finally, no longer unlocks once the file sets 5678.
                Assert.True(Host.Type("unlockpinEntry", "3214"));
                Assert.IsType<InCradlePage>(Host.CurrentPage);
                Assert.True(Host.Type("unlockpinEntry", "5678"));
                Assert.True(Terminal.Until(() => Host.CurrentPage is DocPositionsPage));
                Assert.True(ConfigMB.IsAdminMode);
            }
            finally
            {
                File.WriteAllText(AppSettings.ConfigFile, appCfg);
                // Restoring the file leaves the value already read at 5678, so it is reset here as
                // well.
                Parameters.par_UnCradlePinAdmin = "3214";
            }
        }

        [Fact]
        public void SevenTapsOnTheServiceButtonAndAnAdminPinReleaseTheTerminal()
        {
            void SevenTaps(string pin)
            {
                Power(BatteryPowerSource.AC);
                Assert.True(Terminal.Until(() => Host.CurrentPage is InCradlePage));
                // Seven quick taps: the status tick every 10 s starts the count again.
                var service = Descendants(Host.CurrentPage).OfType<ImageButton>().Single();
                // All seven taps run in one Host.Run, so no status tick can fall between them.
                Host.Run(() =>
                {
                    for (var tap = 0; tap < 7; tap++)
                        ((IButtonController)service).SendClicked();
                });
                Assert.True(Terminal.Until(() => Host.Dialog != null), Host.Show());
                Assert.True(Host.Answer(pin));
            }

            // With a wrong PIN nothing unlocks and no admin mode starts.
            SevenTaps("0000");
            Assert.IsType<InCradlePage>(Host.CurrentPage);
            Assert.False(ConfigMB.IsAdminMode);
            Assert.DoesNotContain("[cradle] unlock", terminal.Output.ToString());

            // Returns to the cart so SevenTaps can cradle again. UnCradleStart is cleared so that
            // a non-null value afterward must come from this unlock.
            terminal.Cart();
            ConfigMB.UnCradleStart = null;
            var opened = false;
            // Records whether any navigation ended on UnCradlePage; the OR keeps the flag true
            // once it is set.
            EventHandler<ShellNavigatedEventArgs> navigated = (s, e) => opened |= e.Current.Location.ToString().EndsWith("/UnCradlePage");
            Shell.Current.Navigated += navigated;
            SevenTaps(ConfigMB.UnCradlePinAdmin);
            // Unsubscribed at once, because Shell.Current outlives this test.
            Shell.Current.Navigated -= navigated;

            // The page's own PopAsync, not awaited, races the route and may leave the cart on top.
            Assert.True(opened);
            Assert.True(ConfigMB.IsAdminMode);
            Assert.NotNull(ConfigMB.UnCradleStart);
            Assert.Contains("[cradle] unlock", terminal.Output.ToString());
        }

        [Fact]
        public void TheAdminCodeOpensTheAboutPageAndTheAdminMenu()
        {
            // Scanning the admin code opens the About page and turns admin mode on.
            Host.Run(() => Scanner.HostScan(ConfigMB.BarcodeAdminCode));
            Assert.True(Terminal.Until(() => Host.CurrentPage is AboutJSPage));
            // The window attached again is no back key.
            Host.Run(terminal.Activity.OnAttachedToWindow);
            Assert.IsType<AboutJSPage>(Host.CurrentPage);
            Assert.True(ConfigMB.IsAdminMode);
            Assert.True(Host.CurrentPage.FindByName<Button>("btnRestartDevice").IsVisible);

            Assert.True(Host.Tap("btnRestartDevice"));
            // Restarting shows up as "ResetAction" in the terminal's output.
            Assert.Contains("ResetAction", terminal.Output.ToString());

            terminal.Back();
            Assert.True(Terminal.Until(() => Host.CurrentPage is DocPositionsPage));
            // After the admin visit the menu offers "Parametry". The test waits on the page text,
            // since no page change marks it.
            Assert.True(Terminal.Until(() => Host.Show().Contains("Parametry")), Host.Show());
        }

        [Fact]
        public void TheAdminsExitEndsTheApp()
        {
            // A terminal of its own, played by the host example, offline: its process must end.
            var folder = Directory.CreateTempSubdirectory("soldavo-exit-").FullName;
            File.WriteAllText(Path.Combine(folder, "app_cfg"), "{\"DynamicParameters\":[{\"Name\":\"par_JSignalRUrl\",\"Value\":\"http://127.0.0.1:1/hub\"}]}");
            // The example build lies beside the test build: a base of
            // <root>/tests/SoldaVo.Tests/<rest> becomes <root>/example/<rest>.
            var example = AppContext.BaseDirectory.Replace(Path.Combine("tests", "SoldaVo.Tests"), "example");
            // The data folder is the argument after the dll. Redirection needs UseShellExecute
            // false.
            using var app = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(example, "SoldaVo.Example.dll")}\" \"{folder}\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            });
            var shown = new System.Text.StringBuilder();
            // OutputDataReceived fires on another thread, so writes to shown and reads of it share
            // a lock.
            app.OutputDataReceived += (s, e) => { lock (shown) shown.AppendLine(e.Data); };
            try
            {
                app.BeginOutputReadLine();
                Assert.True(Terminal.Until(() => { lock (shown) return shown.ToString().Contains("[page] InCradlePage"); }, 30000));
                // Commands go over standard input: type the admin PIN, tap the exit item, answer
                // yes. The process must then end by itself within 30 s.
                app.StandardInput.WriteLine("type unlockpinEntry " + ConfigMB.UnCradlePinAdmin);
                app.StandardInput.WriteLine("tap Wyjdź");
                app.StandardInput.WriteLine("answer yes");
                app.StandardInput.Flush();
                Assert.True(app.WaitForExit(30000));
            }
            finally
            {
                // If the app did not exit, Kill(true) ends its whole process tree before the
                // temporary folder is deleted.
                if (!app.HasExited)
                    app.Kill(true);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheAboutPageIsOpenToEveryCustomer()
        {
            Assert.True(Host.Tap("Informacje o aplikacji"));
            Assert.True(Terminal.Until(() => Host.CurrentPage is AboutJSPage));
            // A customer sees no restart button, and the scanner refuses codes on this page.
            Assert.False(Host.CurrentPage.FindByName<Button>("btnRestartDevice").IsVisible);
            Assert.False(Scanner.HostScan("5900001000038"));
        }

        [Fact]
        public void AdminEntriesRefuseACustomer()
        {
            // Visiting AboutJSPage in admin mode and leaving puts the admin entries in the menu.
            // Admin mode is then dropped, so the tap comes from a customer.
            ConfigMB.IsAdminMode = true;
            Host.Run(() => Shell.Current.GoToAsync("AboutJSPage"));
            terminal.Back();
            ConfigMB.IsAdminMode = false;
            Assert.True(Host.Tap("Parametry"));
            Assert.True(Terminal.Until(() => Host.Dialog != null));
            // The refusal dialog addresses the administrator, and after the answer the cart stays
            // current.
            Assert.Contains("Administrat", Host.Dialog);
            Host.Answer("ok");
            Assert.IsType<DocPositionsPage>(Host.CurrentPage);
        }

        [Fact]
        public void TheSettingsPageSavesWhatTheAdminChanges()
        {
            // Takes the same admin route as above so that "Parametry" is reachable.
            ConfigMB.IsAdminMode = true;
            Host.Run(() => Shell.Current.GoToAsync("AboutJSPage"));
            terminal.Back();
            Assert.True(Host.Tap("Parametry"));
            Assert.True(Terminal.Until(() => Host.CurrentPage is SettingsPage));
            try
            {
                // Tapping the switch named par_ShowQtyInCart turns the setting off.
                Assert.True(Host.Tap("par_ShowQtyInCart"));
                Assert.False(Parameters.par_ShowQtyInCart);
                // Setting it true in memory and rereading with new AppSettings() gives false
                // again, so the tap was written to the config file, not just to memory.
                Parameters.par_ShowQtyInCart = true;
                new AppSettings();
                Assert.False(Parameters.par_ShowQtyInCart);
            }
            finally
            {
                // The file now holds false, so true is set and saved back.
                Parameters.par_ShowQtyInCart = true;
                new AppSettings().ParametersChangesSave();
            }
        }
    }
}
