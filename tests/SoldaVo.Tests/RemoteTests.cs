/*
 * Sends hub commands to the shared terminal with terminal.Command and checks their effects: on
 * static settings, the local SQLite store, toasts, printed lines and what the server prints.
 * Commands are plain strings, comma-separated arguments, or JSON as Spend builds it. Their effects
 * arrive later, so checks wait with Terminal.Until. Each test opens its own SQLiteHelper for
 * reading and seeding, closed in Dispose. Values a test changes are put back in finally, with the
 * language returned to Polish through Polish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Widget;
using Newtonsoft.Json;
using SoldaVo.Localization;
using SoldaVo.Models;
using SoldaVo.Services;
using SoldaVo.Services.LocalDB;
using TalroRo.Models.API;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SoldaVo.Tests
{
    /// <summary>The commands the server sends the terminal through the hub.</summary>
    [Collection("terminal")]
    public class RemoteTests : IDisposable
    {
        const string Water = "5900001000014";
        readonly Terminal terminal;
        readonly SQLiteHelper db;

        public RemoteTests(Terminal terminal)
        {
            this.terminal = terminal;
            terminal.Cart();
            db = new SQLiteHelper(terminal.Activity);
        }

        public void Dispose() => db.Close();

        [Fact]
        public void SetSpendDeviceForThisTerminalHandsItToTheCustomer()
        {
            // The three settings the command overwrites are kept together and restored together.
            var (pin, phone, device) = (ConfigMB.UnCradlePinUser, ConfigMB.SystemAPI_Customer_Phone, ConfigMB.SystemAPI_Device_Id);
            try
            {
                // The receiver is this terminal's own DeviceId.
                terminal.Command(Spend(DeviceStatusService.DeviceId));
                Assert.True(Terminal.Until(() => ToolLanguages.CurrentLanguage == "en"));
                // UnlockPin, sent as the number 4321, is stored as the string "4321". The phone
                // and DeviceId 7 come from the same command.
                Assert.Equal(("4321", "500600700", 7), (ConfigMB.UnCradlePinUser, ConfigMB.SystemAPI_Customer_Phone, ConfigMB.SystemAPI_Device_Id));
                Assert.Contains("[cradle] LED flashing", Printed());
            }
            finally
            {
                (ConfigMB.UnCradlePinUser, ConfigMB.SystemAPI_Customer_Phone, ConfigMB.SystemAPI_Device_Id) = (pin, phone, device);
                Polish();
            }
        }

        [Fact]
        public void SetSpendDeviceForAnotherTerminalChangesNothing()
        {
            var pin = ConfigMB.UnCradlePinUser;
            // A receiver other than this terminal's id.
            terminal.Command(Spend("0000000000000000"));
            // The terminal takes its messages in order: once a later one is answered, this one was read.
            var statuses = Statuses();
            terminal.Command("GetDeviceStatus");
            Assert.True(Terminal.Until(() => Statuses() > statuses));
            // Neither the PIN nor the language changed, and nothing was printed for the cradle.
            Assert.Equal((pin, "pl"), (ConfigMB.UnCradlePinUser, ToolLanguages.CurrentLanguage));
            Assert.DoesNotContain("[cradle]", Printed());
        }

        [Fact]
        public void GetDeviceStatusSendsTheStatusToTheServer()
        {
            var statuses = Statuses();
            // The terminal answers by sending its status, which Statuses counts in the server's
            // output.
            terminal.Command("GetDeviceStatus");
            Assert.True(Terminal.Until(() => Statuses() > statuses));
        }

        [Fact]
        public void CradleUnlockUnlocksTheCradle()
        {
            terminal.Command("CradleUnlock");
            // The printed line gives the unlock time of 15 s.
            Assert.True(Terminal.Until(() => Printed().Contains("[cradle] unlocked for 15 s")));
        }

        [Fact]
        public void CradleBlinkFlashesTheCradle()
        {
            terminal.Command("CradleBlink");
            Assert.True(Terminal.Until(() => Printed().Contains("[cradle] LED flashing")));
        }

        [Fact]
        public void GetSettingsTakesTheDeviceNameFromTheApi()
        {
            var name = DeviceStatusService.DeviceNameFromApi;
            try
            {
                // Both the stored info_device_name row and the in-memory name are cleared, so only
                // the reply to GetSettings can set "Terminal 1".
                Exec("delete from Table1Info where Parametr_Name = ?", "info_device_name");
                DeviceStatusService.DeviceNameFromApi = null;
                terminal.Command("GetSettings");
                Assert.True(Terminal.Until(() => DeviceStatusService.DeviceNameFromApi == "Terminal 1"));
            }
            finally
            {
                DeviceStatusService.DeviceNameFromApi = name;
            }
        }

        [Theory]
        [InlineData("GetProducts")]
        [InlineData("GetProductsSlow")]
        public void GetProductsLoadsTheProducts(string command)
        {
            var stamp = db.GetLastProductsUpdateTimeStemp();
            try
            {
                // With no local stamp the terminal must load the products rather than report that
                // its base is current.
                Stamp("?");
                // Deleting water means its return proves the load took place.
                Exec("delete from Table1 where KodKreskowy = ?", Water);
                terminal.Command(command);
                Assert.True(Terminal.Until(() => Toasted("UpdateSettings Success")));
                Assert.Equal("Woda mineralna 1,5 l", db.GetReadCodeInfoSimple(Water, 0, "").Single().Nazwa);
            }
            finally
            {
                Stamp(stamp);
            }
        }

        [Fact]
        public async Task GetProductsWithTheServersStampSaysBaseIsActual()
        {
            var stamp = db.GetLastProductsUpdateTimeStemp();
            try
            {
                // Storing the server's own info_last_product locally makes the stamps match, so
                // GetProducts does not load.
                using (var http = new HttpClient())
                    Stamp(JsonConvert.DeserializeObject<ApiSettingCollection>(await http.GetStringAsync(terminal.ServerUrl + "/api/settings")).Settings["info_last_product"]);
                terminal.Command("GetProducts");
                Assert.True(Terminal.Until(() => Toasted("Base is actual")));
            }
            finally
            {
                Stamp(stamp);
            }
        }

        [Fact]
        public void SetLanguageSwitchesTheLanguage()
        {
            try
            {
                // The argument follows the command after a comma, and the toast echoes the
                // received text.
                terminal.Command("SetLanguage,en");
                Assert.True(Terminal.Until(() => Toasted("Wysłano do Ciebie OnReceivedMessage: SetLanguage,en")));
                Assert.Equal("en", ToolLanguages.CurrentLanguage);
            }
            finally
            {
                Polish();
            }
        }

        [Fact]
        public void AWrongApiAddressIsRefused()
        {
            var url = Parameters.par_ZenveTraApiRUrl;
            try
            {
                // An address without a scheme must be refused.
                Parameters.par_ZenveTraApiRUrl = "127.0.0.1/api/";
                terminal.Command("GetProducts");
                Assert.True(Terminal.Until(() => Toasted("WrongApiServerAdressFormat")));
            }
            finally
            {
                Parameters.par_ZenveTraApiRUrl = url;
            }
        }

        /// <summary>
        /// The doubled braces are literal braces in the interpolated part. Spend("abc") gives
        /// {"CommandType":{"ApiCommands":"SetSpendDeviceId","Receiver":["abc"]},"UnlockPin":4321,...}.
        /// </summary>
        static string Spend(string receiver) =>
            $"{{\"CommandType\":{{\"ApiCommands\":\"SetSpendDeviceId\",\"Receiver\":[\"{receiver}\"]}}," +
            "\"UnlockPin\":4321,\"CustomersPhone\":\"500600700\",\"DeviceId\":7,\"Language\":\"en\"}";

        /// <summary>
        /// Counts lines of server output that are DeviceStatus messages with this terminal's
        /// UniqueIdentifier. The tests compare the count before and after a command.
        /// </summary>
        int Statuses() => terminal.ServerOutput.Split('\n')
            .Count(line => line.Contains("\"ApiCommands\":\"DeviceStatus\"") && line.Contains($"\"UniqueIdentifier\":\"{DeviceStatusService.DeviceId}\""));

        string Printed()
        {
            // Copies the text while holding a lock on the builder itself.
            lock (terminal.Output)
                return terminal.Output.ToString();
        }

        static bool Toasted(string text)
        {
            // Reads the shown toasts while holding a lock on that collection.
            lock (Toast.HostShown)
                return Toast.HostShown.Contains(text);
        }

        static void Polish() => Host.Run(() =>
        {
            // SetLang switches the language, and the CultureChangedMessage tells MessagingCenter
            // subscribers of the switch.
            ToolLanguages.SetLang("pl");
            MessagingCenter.Send<object, CultureChangedMessage>(new object(), string.Empty, new CultureChangedMessage("pl"));
        });

        /// <summary>
        /// The single argument binds to the statement's ? placeholder.
        /// </summary>
        void Exec(string sql, string arg) => db.WritableDatabase.ExecSQL(sql, new Java.Lang.Object[] { arg });

        /// <summary>Sets the local info_last_product ("?" = none, as GetLastProductsUpdateTimeStemp reads it).</summary>
        void Stamp(string value)
        {
            // The old row is deleted first so the insert replaces it; "?" leaves no row at all.
            Exec("delete from Table1Info where Parametr_Name = ?", "info_last_product");
            if (value != "?")
                db.ReplaceOrInsertSettings(new Dictionary<string, string> { { "info_last_product", value } }, true);
        }
    }
}
