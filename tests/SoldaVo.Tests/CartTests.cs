/*
 * Drives the cart page of the shared terminal through the scanner hook, the camera hook and taps,
 * then checks the rows App.Database returns and the labels on the current page. xUnit builds a new
 * instance for each test, so the constructor's terminal.Cart() runs before every test. The helpers
 * follow one pattern: act through Host.Run or Host.Tap, wait with Terminal.Until for the database
 * or page to catch up, and pass Host.Show() or the dialog text as the failure message. Tests that
 * change the static Parameters put them back in finally, because those values outlive the test.
 */
using System.Collections.Generic;
using System.Linq;
using SoldaVo.Models;
using SoldaVo.Views;
using Symbol.XamarinEMDK.Barcode;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZXing.Mobile;

namespace SoldaVo.Tests
{
    /// <summary>The customer's jobs on the cart page, through the scanner, the camera and the screen.</summary>
    [Collection("terminal")]
    public class CartTests
    {
        // The stand-in API's products: water with a deposit bottle, a pack of six yoghurts
        // (Gramatura 6), bread, and cheese sold by weight under shelf code 2812345.
        const string Water = "5900001000014", Yoghurt = "5900001000021", Bread = "5900001000038", Cheese735g = "2812345007358";

        /// <summary>
        /// The Terminal that xUnit hands to every class in the "terminal" collection, shared with
        /// them.
        /// </summary>
        readonly Terminal terminal;

        public CartTests(Terminal terminal)
        {
            this.terminal = terminal;
            terminal.Cart();
        }

        /// <summary>
        /// Blocks on the async query with .Result, so each read is a fresh snapshot of the cart
        /// rows, and the Terminal.Until lambdas see new rows on every check.
        /// </summary>
        static List<DocPosition> Rows => App.Database.GetDocPositionsAsync().Result;

        /// <summary>
        /// Looks the Label up on whichever page is current, so callers must first make sure the
        /// expected page is showing.
        /// </summary>
        static string Label(string name) => Host.CurrentPage.FindByName<Label>(name).Text;

        /// <summary>
        /// The rows argument is the number of cart lines expected after the scan, not a quantity:
        /// two breads in one scan still give one line. The wait also needs labelCounts to be set,
        /// so the totals are drawn before the caller reads them.
        /// </summary>
        static void Scan(string code, int rows)
        {
            Host.Run(() => Scanner.HostScan(code));
            Assert.True(Terminal.Until(() => Rows.Count == rows && Label("labelCounts") != null), Host.Show());
            Host.Pump();
        }

        /// <summary>
        /// Waits for a dialog before answering. The second assert uses the dialog text as its
        /// message, so a refused answer shows what was asked.
        /// </summary>
        static void Answer(string text)
        {
            Assert.True(Terminal.Until(() => Host.Dialog != null), Host.Show());
            Assert.True(Host.Answer(text), Host.Dialog);
        }

        [Fact]
        public void ScannedGoodsAreSummedWithTheirDepositAndPackSize()
        {
            Scan(Water, 1);
            Scan(Yoghurt, 2);

            var water = Rows.Single(r => r.Barcode == Water);
            // Water holds one unit at 2.49, and its PricePack of 0.50 is the bottle deposit.
            Assert.Equal(("Woda mineralna 1,5 l", 1m, 2.49m, 0.50m), (water.Name, water.Qty, water.Price, water.PricePack));
            // The pack size of 6 sits in QtyInCode, while labelCounts below shows 2. A pack counts
            // as one item, not six, which would give 7.
            Assert.Equal(6m, Rows.Single(r => r.Barcode == Yoghurt).QtyInCode);
            Assert.Equal("2", Label("labelCounts"));
            // 2.49 + 6 × 1.99 for the goods, and 0.50 for the bottle.
            Assert.Equal(0.50m.ToString("N2") + " zł", Label("LinePackSumToPay_Value"));
            // The total includes the deposit: 2.49 + 11.94 = 14.43 for the goods, plus 0.50, gives
            // 14.93. Both sides are formatted with N2 in the current culture, so the check holds
            // whatever the decimal separator is.
            Assert.Equal(14.93m.ToString("N2") + " zł", Label("LineSumToPay_Value"));
        }

        [Fact]
        public void AWeightBarcodeAddsOneWeighedLineCountedAsOneItem()
        {
            // Two codes joined by CRLF in one scan become one line with two units, hence one row.
            Scan(Bread + "\r\n" + Bread, 1);
            // After the shelf code 2812345, the digits 00735 carry the weight, 0.735, and the
            // final 8 is the check digit.
            Scan(Cheese735g, 2);

            var cheese = Rows.Single(r => r.Barcode == Cheese735g);
            Assert.Equal(("Ser gouda na wagę", true, 0.735m, 32.90m), (cheese.Name, cheese.IsWeight, cheese.Qty, cheese.Price));
            Assert.Equal(2m, Rows.Single(r => r.Barcode == Bread).Qty);
            // Bread's 2 plus the weighed cheese counted as 1 gives 3, not 2.735.
            Assert.Equal("3", Label("labelCounts"));
        }

        [Fact]
        public void AnUnknownCodeStopsTheScannerUntilTheCustomerConfirms()
        {
            // Scanned directly rather than through Scan, because no row appears to wait for.
            Host.Run(() => Scanner.HostScan("5900009999993"));
            Assert.True(Terminal.Until(() => Android.App.AlertDialog.HostOpen != null));
            Assert.Contains("5900009999993", Host.Dialog);
            // While the dialog is open, HostScan returns false: the scanner refuses the next code,
            // and bread is not added.
            Assert.False(Scanner.HostScan(Bread));

            Answer("OK");
            // Confirming adds nothing for either the unknown code or the refused bread. The
            // following Scan shows the scanner takes codes again.
            Assert.Empty(Rows);
            Scan(Bread, 1);
        }

        [Fact]
        public void TheCameraAddsWhatItSees()
        {
            Assert.True(Host.Tap("btnCamera"));
            // The picture is fed only once the camera scanner reports that it is waiting for one.
            Assert.True(Terminal.Until(() => MobileBarcodeScanner.HostWaiting));
            Host.Run(() => MobileBarcodeScanner.HostPicture(Bread));
            Assert.True(Terminal.Until(() => Rows.Count == 1));
            Assert.Equal(Bread, Rows[0].Barcode);
        }

        [Fact]
        public void RemovingAScannedCodeTakesOneUnitThenTheLine()
        {
            Scan(Bread + "\r\n" + Bread, 1);
            Scan(Cheese735g, 2);

            // Each step switches to remove mode, shows the code to the camera, answers yes to the
            // question and OK to the result, then waits for that code's summed Qty to reach left.
            // Bread goes from 2 to 1 to 0, one unit per removal, while the cheese goes from 0.735
            // straight to 0, so a weighed line leaves whole.
            foreach (var (code, left) in new[] { (Bread, 1m), (Bread, 0m), (Cheese735g, 0m) })
            {
                Assert.True(Host.Tap("btnModeRemove"));
                Assert.True(Terminal.Until(() => MobileBarcodeScanner.HostWaiting));
                Host.Run(() => MobileBarcodeScanner.HostPicture(code));
                Answer("yes");
                Answer("OK");
                Assert.True(Terminal.Until(() => Rows.Where(r => r.Barcode == code).Sum(r => r.Qty) == left));
            }
            // No row is left, so a line whose quantity reaches 0 is deleted, not kept at zero.
            Assert.Empty(Rows);
        }

        [Fact]
        public void AScanWhileTheRemoveQuestionIsOpenLeavesTheCodeToRemove()
        {
            Scan(Bread, 1);
            Scan(Water, 2);
            Assert.True(Host.Tap("btnModeRemove"));
            Assert.True(Terminal.Until(() => MobileBarcodeScanner.HostWaiting));
            Host.Run(() => MobileBarcodeScanner.HostPicture(Bread));
            Assert.True(Terminal.Until(() => Host.Dialog != null));
            // The water scan arrives while the remove question for bread is open. The remaining
            // water row shows that it did not replace bread as the code to remove.
            Host.Run(() => Scanner.HostScan(Water));
            Answer("yes");
            Answer("OK");
            Assert.True(Terminal.Until(() => Rows.Count == 1), Host.Show());
            Assert.Equal(Water, Rows[0].Barcode);
        }

        [Fact]
        public void RemovingACodeThatIsNotInTheCartSaysSo()
        {
            Scan(Bread, 1);
            Assert.True(Host.Tap("btnModeRemove"));
            Assert.True(Terminal.Until(() => MobileBarcodeScanner.HostWaiting));
            Host.Run(() => MobileBarcodeScanner.HostPicture(Water));
            Assert.True(Terminal.Until(() => Host.Dialog != null));
            // The dialog reports the missing code, and the bread row is untouched.
            Assert.Contains("Nie znaleziono", Host.Dialog);
            Answer("OK");
            Assert.Single(Rows);
        }

        /// <summary>With the camera button off, the remove button opens ScanRemovePage for the scanner's code.</summary>
        void OnTheRemovePage(System.Action test)
        {
            // Parameters are static and shared by the whole collection, so the old value is kept
            // here and restored in finally even when the test fails.
            var cameraButton = Parameters.par_CameraButton;
            Parameters.par_CameraButton = false;
            try
            {
                Assert.True(Host.Tap("btnModeRemove"));
                Assert.True(Terminal.Until(() => Host.CurrentPage is ScanRemovePage));
                test();
            }
            finally
            {
                Parameters.par_CameraButton = cameraButton;
            }
        }

        [Fact]
        public void TheBackKeyOnTheRemovePageEndsRemoveMode()
        {
            Scan(Bread, 1);
            OnTheRemovePage(() =>
            {
                // Back leaves the remove page for the cart. The next bread scan then makes a
                // second row instead of being taken as a code to remove.
                terminal.Back();
                Assert.True(Terminal.Until(() => Host.CurrentPage is DocPositionsPage));
                Host.Run(() => Scanner.HostScan(Bread));
                Assert.True(Terminal.Until(() => Rows.Count == 2), Host.Show());
            });
        }

        [Fact]
        public void TheRemovePageTakesOnlyTheFirstOfTwoQuickScans()
        {
            Scan(Bread, 1);
            Scan(Water, 2);
            OnTheRemovePage(() =>
            {
                // Both scans run in one Host.Run, so the second arrives before the page has
                // handled the first.
                Host.Run(() =>
                {
                    Scanner.HostScan(Bread);
                    Scanner.HostScan(Water);
                });
                Answer("yes");
                Answer("OK");
                Assert.True(Terminal.Until(() => Rows.Count == 1), Host.Show());
                // No second question is pending and water remains, so the second scan was dropped
                // rather than queued.
                Assert.Null(Host.Dialog);
                Assert.Equal(Water, Rows[0].Barcode);
            });
        }

        [Fact]
        public void RemoveLastTakesTheNewestLine()
        {
            Scan(Bread, 1);
            Scan(Water, 2);
            // Remove-last asks once. Water, scanned last, goes and bread stays.
            Assert.True(Host.Tap("toolbaritemRemoveLast"));
            Answer("yes");
            Assert.True(Terminal.Until(() => Rows.Count == 1));
            Assert.Equal(Bread, Rows[0].Barcode);
        }

        [Fact]
        public void RemovingTheLastOrAllLinesReturnsTheCartWithoutThem()
        {
            // Rows are written straight to the database to get twenty lines without scanning.
            for (var row = 0; row < 20; row++)
                App.Database.SaveDocPositionAsync(new DocPosition { Barcode = Bread, Qty = 1 }).Wait();
            // DeleteLastDocPositionsAsync returns the rows that remain: 20 − 1 = 19.
            Assert.Equal(19, App.Database.DeleteLastDocPositionsAsync().Result.Count);
            // DeleteAllDocPositionsAsync likewise returns what remains, here nothing.
            Assert.Empty(App.Database.DeleteAllDocPositionsAsync().Result);
        }

        [Fact]
        public void TappingALineChangesItsQuantity()
        {
            Scan(Bread, 1);
            // "1" names the first cart line on the page, and the answer is its new quantity.
            Assert.True(Host.Tap("1"));
            Answer("3");
            Assert.True(Terminal.Until(() => Rows[0].Qty == 3));

            Assert.True(Host.Tap("1"));
            // A quantity of 0 is refused. There is no change to wait for, so Host.Pump lets the
            // answer be handled before the check that Qty is still 3.
            Answer("0");
            Host.Pump();
            Assert.Equal(3m, Rows[0].Qty);
        }

        [Fact]
        public void ClearShoppingEmptiesTheCart()
        {
            Scan(Bread, 1);
            Scan(Water, 2);
            // The menu item is found by its text. After a yes the cart is empty and the cart page
            // stays current.
            Assert.True(Host.Tap("Wyczyść zakupy"));
            Answer("yes");
            Assert.True(Terminal.Until(() => Rows.Count == 0));
            Assert.IsType<DocPositionsPage>(Host.CurrentPage);
        }

        [Fact]
        public void TheQrPageSplitsTheCartIntoCodesOfTheSetSize()
        {
            // Two codes per QR code. The cart holds three units (bread twice, cheese once), and at
            // two per code that makes two codes, labelled "1 / 2" and "2 / 2".
            Parameters.par_QtyBarcodeInOneQR = "2";
            try
            {
                Scan(Bread + "\r\n" + Bread, 1);
                Scan(Cheese735g, 2);
                Assert.True(Host.Tap("toolbaritemBarcodeQRCreate"));
                Assert.True(Terminal.Until(() => Host.CurrentPage is QRCodePage));
                Host.Pump();

                var page = Host.CurrentPage;
                Assert.Equal("3", page.FindByName<Label>("labelCounts").Text);
                // The buttons, one per QR code, sit in the single Grid inside
                // BarcodesQRMenuStackLayout.
                var buttons = page.FindByName<StackLayout>("BarcodesQRMenuStackLayout").Children.OfType<Grid>().Single().Children.OfType<Button>();
                Assert.Equal(new[] { "1 / 2", "2 / 2" }, buttons.Select(b => b.Text));
                Assert.IsType<StreamImageSource>(page.FindByName<Image>("ScreenImage").Source);
                // The scanner refuses codes while the QR page is showing.
                Assert.False(Scanner.HostScan(Bread));

                terminal.Back();
                Assert.True(Terminal.Until(() => Host.CurrentPage is DocPositionsPage));
                // Both rows remain after leaving, so showing the codes does not empty the cart.
                Assert.Equal(2, Rows.Count);
            }
            finally
            {
                // Resets to 80 rather than to a saved value, so later tests see 80 whatever the
                // setting was before.
                Parameters.par_QtyBarcodeInOneQR = "80";
            }
        }
    }
}
