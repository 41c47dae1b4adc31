/*
 * Shows the cart of scanned document positions stored in App.Database and lets the user add
 * positions by hardware or camera scans, delete them in a remove mode, edit quantities and export
 * the barcodes to QRCodePage. OnAppearing subscribes to MessagingCenter so hardware reads go
 * through OnDataWedgeRead into DocPositionAdd or DocPositionDelete; both save to the database and
 * then call RefreshPage, which reloads the list and redraws the totals, labels and toolbar. The
 * fields workModeRemove and displayAlertIsShowing are shared state: the first decides whether the
 * next scan adds or deletes, and the second makes scans that arrive while a dialog is open be
 * dropped with a warning sound. A 9-second timer and the battery messages push InCradlePage when
 * external power is seen.
 */
using SoldaVo.Languages;
using SoldaVo.Localization;
using SoldaVo.Models;
using SoldaVo.Services;
using JWeightBarcode;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace SoldaVo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocPositionsPage : ContentPage
	{
		/// <summary>
		/// When true, the next scanned code is deleted instead of added; RemoveModeCancel sets it
		/// back to false.
		/// </summary>
		bool workModeRemove = false;
		/// <summary>
		/// Created on the first appearance only; later appearances and the Elapsed handler just
		/// toggle Enabled.
		/// </summary>
		System.Timers.Timer timerCheckIsPower;
		/// <summary>
		/// Set and cleared around each awaited dialog through DisplayAlertShow and
		/// DisplayAlertClose; OnDataWedgeRead ignores scans while it is true.
		/// </summary>
		bool displayAlertIsShowing = false;
		IDataWedgeServices datawedgeServices = DependencyService.Get<IDataWedgeServices>();
		IAlertServices messageServices = DependencyService.Get<IAlertServices>();
		/// <summary>
		/// barcodeEntry and qtyEntry carry the pending code and quantity from the scan handlers
		/// into DocPositionAdd and DocPositionDelete, which act only when both are non-blank.
		/// </summary>
		string barcodeEntry = null;
		string barcodeUnknwon = null;
		string qtyEntry = null;
		/// <summary>
		/// The streams stay in fields because LoadPlayers loads each player from its stream once
		/// and reuses it on every later appearance.
		/// </summary>
		System.IO.Stream audioStream_ReadBarcode = null;
		System.IO.Stream audioStream_QuestionOrMessage = null;

		ISimpleAudioPlayer player_ReadBarcode = null;
		ISimpleAudioPlayer player_QuestionOrMessage = null;

		ZXing.Result scanPageResult = null;

		/// <summary>
		/// SprawdzPrzecinek overwrites both on each appearance from the current culture, so these
		/// defaults apply only before the first appearance.
		/// </summary>
		string Par_przecinek_ok_char = ".";
		string Par_przecinek_nook_char = ",";
		public DocPositionsPage()
		{
			
			InitializeComponent();
		}
		/// <summary>
		/// Returning true consumes the hardware back press, so it does not pop this page.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			//Przycisk powrotu wyłączony dla PageDocPositions
			return true;
		}
		
		/// <summary>
		/// SprawdzPrzecinek runs first because DocPositionAdd uses its characters to parse
		/// Gramatura. LoadPlayers runs before the scan subscription because the handlers call Play
		/// on both players.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			SprawdzPrzecinek();
			Device.BeginInvokeOnMainThread(async () => {
				await RefreshPage();
			});
			RefreshDeviceIdInfo();
			LoadPlayers();
			// Hardware reads arrive as string messages; Environment.NewLine sequences are removed
			// before the code is handed to OnDataWedgeRead on the main thread.
			MessagingCenter.Subscribe<string>(this, ConfigMB._eventBarcodeRead, (label) =>
			{
				if (!ConfigMB._scanBusy)
				{
					ConfigMB._scanBusy = true;
					Device.BeginInvokeOnMainThread(() =>
					{
						OnDataWedgeRead(label.Replace(Environment.NewLine, ""));
					});
					ConfigMB._scanBusy = false;
				}
			});

			MessagingCenter.Subscribe<String>(this,
				ConfigMB._eventSignalRStatus, (label) => {
					Device.BeginInvokeOnMainThread(()=> {
						// The status text is the received label followed by the current navigation
						// stack depth in brackets.
						LabOnlineStatus.Text = $"{label} ({Navigation.NavigationStack.Count})";
						RefreshDeviceIdInfo();
					});
				});
			// These two stay while the page is hidden, so each appearance replaces its earlier ones.
			MessagingCenter.Unsubscribe<object, CultureChangedMessage>(this, string.Empty);
			MessagingCenter.Unsubscribe<BatterySimpleService>(this, ConfigMB._eventPowerChange);
			MessagingCenter.Subscribe<object, CultureChangedMessage>(this, string.Empty, OnCultureChanged);
			// On AC or USB power the customer phone and admin mode are cleared, and InCradlePage
			// is pushed unless it already exists.
			MessagingCenter.Subscribe<BatterySimpleService>(this, ConfigMB._eventPowerChange, (battery) =>
			{
				var tmpState = battery.PowerSource;
				// The charge level is multiplied by 100 before the percent sign is appended.
				Device.BeginInvokeOnMainThread(() => { LabPowerStatus.Text = $"{tmpState} {battery.ChargeLevel * 100}%"; });
				if (tmpState == BatteryPowerSource.AC || tmpState == BatteryPowerSource.Usb)
				{
					ConfigMB.SystemAPI_Customer_Phone = null;
					ConfigMB.IsAdminMode = false;
					Device.BeginInvokeOnMainThread(() =>
					{
						if (!PageExistsService.IsPageExists("InCradlePage"))
						{
							Navigation.PushAsync(new InCradlePage());
						}
					});
				}
			});
			TimeCheckIsPower_RunTimer();
			

		}
		/// <summary>
		/// Re-enabling the existing timer keeps Elapsed attached only once across repeated
		/// appearances.
		/// </summary>
		private void TimeCheckIsPower_RunTimer()
		{
			if (timerCheckIsPower != null) { timerCheckIsPower.Enabled = true;  }
			else
			{
				timerCheckIsPower = new System.Timers.Timer(9000);
				timerCheckIsPower.Start();
				timerCheckIsPower.Elapsed += timerCheckIsPower_ElapsedAsync;
			}
			
		}
		/// <summary>
		/// Disables the timer while it checks so ticks don't overlap. When external power is seen
		/// and admin mode is off, it navigates and returns with the timer left disabled; in every
		/// other case it re-enables the timer. Admin mode skips the cradle push.
		/// </summary>
		private void timerCheckIsPower_ElapsedAsync(object sender, ElapsedEventArgs e)
		{
			timerCheckIsPower.Enabled = false;
			var tmpState = BatteryLastState.PowerSource;
			if (tmpState == BatteryPowerSource.AC || tmpState == BatteryPowerSource.Usb)
			{
				if (!ConfigMB.IsAdminMode)
				{
					ConfigMB.SystemAPI_Customer_Phone = null;
					ConfigMB.IsAdminMode = false;
					// System.Timers.Timer raises Elapsed on a thread-pool thread, so navigation is
					// marshalled to the main thread.
					Device.BeginInvokeOnMainThread(() =>
					{
						if (!PageExistsService.IsPageExists("InCradlePage"))
						{
							Navigation.PushAsync(new InCradlePage());
						}
					});
					return;
				}
			}
			timerCheckIsPower.Enabled = true;
		}
		private void RefreshDeviceIdInfo()
		{
			Device.BeginInvokeOnMainThread(() =>
			{				
				// Three lines: the device id, the device name from the API and the last product
				// update time stamp.
				LabDeviceId.Text = $"{DeviceStatusService.DeviceId}\r\n{DeviceStatusService.DeviceNameFromApi}\r\n{DeviceStatusService.DeviceLastProductUpdateTimeStemp}";
			});
		}
		private void OnCultureChanged(object s, CultureChangedMessage ccm)
		{
			Device.BeginInvokeOnMainThread(async () => {
				await RefreshPage();
			});
		}
		/// <summary>
		/// These only toggle displayAlertIsShowing; each caller wraps one awaited dialog between
		/// them.
		/// </summary>
		private void DisplayAlertShow()
		{
			displayAlertIsShowing = true;

		}
		private void DisplayAlertClose()
		{
			displayAlertIsShowing = false;

		}
		/// <summary>
		/// Opens and closes its own SQLite helper per lookup. DocPositionAdd reads element 0 of the
		/// result and detects a missing product by comparing its Nazwa with a fixed not-found text.
		/// </summary>
		private IList<DataStructures.Table_ReadCodeInfoSimple> GetProduct(string barcode)
		{
			Services.LocalDB.SQLiteHelper sql = new Services.LocalDB.SQLiteHelper(ConfigMB._context);
			var product = sql.GetReadCodeInfoSimple(barcode, 0, "");
			sql.Close();
			return product;
		}
		/// <summary>
		/// Reads the weight-barcode format lines from the database, splits them on CRLF or LF, and
		/// decodes the code as EAN-13. Any exception, whether from the database or the decoder,
		/// yields content with IsValidCode false, so the caller treats the code as not being a
		/// weight code.
		/// </summary>
		private IWeighterCodeContent GetCheckBarcodeWeight(string barcode)
		{
			IWeighterCodeContent result;
			try
			{
				Services.LocalDB.SQLiteHelper sql = new Services.LocalDB.SQLiteHelper(ConfigMB._context);
			    result = (new CodeDecoder(sql.GetWeightBarcodeFormats().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList())).DecodeEAN13(barcode);
				sql.Close();
			}
			catch (Exception)
			{
				result = new WeighterCodeContent() { IsValidCode = false };
			}
			return result;
		}
		
		/// <summary>
		/// Each line is multiplied by QtyInCode, with values of 1 or less counting as 1. Example:
		/// Price 2.50, Qty 3, QtyInCode 6 gives 45.00, and a PricePack of 0.50 gives 9.00; the
		/// total shown is 54.00, with 9.00 on the pack line. The pack line is hidden when the pack
		/// sum is zero.
		/// </summary>
		private async Task ShowHide_LineSumeToPay()
		{
			if (!Parameters.par_ShowLineSumToPay) { LineSumToPay.IsVisible = false; LinePackSumToPay.IsVisible = false; return; }
			
			LineSumToPay.IsVisible = true;
			LineSumToPay_Caption.Text = LanguageResources.txtSumToPay;
			decimal sumTempPrice = 0;
			decimal sumToPay = 0;
			decimal sumToPayPack = 0;
			// ItemsSource must already hold the list set by RefreshPage; this and the other
			// ShowHide loops iterate it directly.
			foreach (var item in listView.ItemsSource as IList<DocPosition>)
			{
				sumTempPrice = item.Price * item.Qty * (item.QtyInCode <= 1 ? 1 : item.QtyInCode);
				sumToPay += sumTempPrice;

				sumTempPrice = item.PricePack * item.Qty * (item.QtyInCode <= 1 ? 1 : item.QtyInCode);
				sumToPayPack += sumTempPrice;
			}
			if (sumToPayPack == 0)
			{
				LineSumToPay_Caption.Text = LanguageResources.txtSumToPay;
				LinePackSumToPay.IsVisible = false;
			}
			else
			{
				LinePackSumToPay.IsVisible = true;
				LinePackSumToPay_Caption.Text = String.Format(LanguageResources.txtSumPackToPay, "");
				LinePackSumToPay_Value.Text = sumToPayPack.ToString("N2") + " zł";
			}
			
			LineSumToPay_Value.Text = (sumToPay + sumToPayPack).ToString("N2") + " zł";
		}
		private async Task ShowHide_LineInfo()
		{
			LineInfoBatteryIdStatus.IsVisible = Parameters.par_ShowLineInfo;
		}
		private async Task ShowHide_QtyInCart()
		{
			labelCountsCaption.IsVisible = Parameters.par_ShowQtyInCart;
			labelCounts.IsVisible = Parameters.par_ShowQtyInCart;
		}
		/// <summary>
		/// Fills the per-row display strings. PosLineSum is blank when par_ShowItemUnitSum is off,
		/// and LineBarcodePack gets the pack text only for rows with a non-zero PricePack.
		/// </summary>
		private async Task ShowHide_DocPosSum()
		{
			foreach (DocPosition item in listView.ItemsSource as IList<DocPosition>)
			{
				var posSum = item.Price * item.Qty * (item.QtyInCode <= 1 ? 1 : item.QtyInCode);
				item.PosLineSum = Parameters.par_ShowItemUnitSum ? posSum.ToString("N2") + " zł" : string.Empty;
				string barcodePack = item.PricePack != 0 ? LanguageResources.txtAddPackTextToBarcode : "";
				item.LineBarcode = $"{item.Barcode}" ?? "";
				item.LineBarcodePack = $"{barcodePack}" ?? "";
			}
		}
		private async Task ShowHide_DocPosPrice()
		{
			foreach (DocPosition item in listView.ItemsSource as IList<DocPosition>)
			{
			    // Uses the same multiplier as the totals. Example: Qty 2, QtyInCode 6, Price 1.00
			    // shows "12 x 1.00 zł", or "12" followed by the unit when the unit price setting
			    // is off.
			    var posPriceQty = $"{item.Qty * (item.QtyInCode <= 1 ? 1 : item.QtyInCode)} x {item.Price.ToString("N2")} zł";
				var posPriceUnit = $"{item.Qty * (item.QtyInCode <= 1 ? 1 : item.QtyInCode)} {item.Unit}";
				item.PosLinePrice = Parameters.par_ShowItemUnitPrice ? posPriceQty : posPriceUnit;
			}
		}
		/// <summary>
		/// Reloads positions from the database and cancels remove mode when the cart is empty. It
		/// then clears the DataWedge buffer and applies the parameter-driven visibility. The price,
		/// sum and total steps come last because they read the freshly assigned ItemsSource.
		/// </summary>
		private async Task RefreshPage()
		{
			listView.ItemsSource = await App.Database.GetDocPositionsAsync();
			if (IsListEmpty())
			{
				RemoveModeCancel();
			}
			datawedgeServices.BufforClear();
			btnCamera.IsVisible = Parameters.par_CameraButton;

			btnModeRemove.IsVisible = Parameters.par_ButtonForRemoveAtBottom;
			// When the remove button is shown at the bottom, the toolbar remove item gets a blank
			// icon and is disabled, so only one of the two is active.
			if (Parameters.par_ButtonForRemoveAtBottom)
			{
				toolbaritemRemoveMode.IconImageSource = "img_null";
				toolbaritemRemoveMode.IsEnabled = false;
			}
			else
			{
				toolbaritemRemoveMode.IconImageSource = "img_clear_filter_v7";
				toolbaritemRemoveMode.IsEnabled = true;
			}
			
			await ShowHide_QtyInCart();
			await ShowHide_LineInfo();
			
			if (!Parameters.par_EnabledDeleteLastPosition)
			{
				toolbaritemRemoveLast.IconImageSource = "img_null";
				toolbaritemRemoveLast.IsEnabled = false;
			}
			else
			{
				toolbaritemRemoveLast.IconImageSource = "img_delete_last";
				toolbaritemRemoveLast.IsEnabled = true;
			}
			await ShowHide_DocPosPrice();
			await ShowHide_DocPosSum();
			await ShowHide_LineSumeToPay();
		}
		public void showMessage(String text, Android.Widget.ToastLength duration)
		{
		}
		/// <summary>
		/// Counts positions and items, with each weight position counting as 1 whatever its weight.
		/// Example: a Qty 3 item plus a 0.75 weight item sets labelCounts to 4. It also sets the
		/// prompt message and enables or disables the QR toolbar items, which is why
		/// RemoveModeCancel calls it just for these side effects.
		/// </summary>
		private bool IsListEmpty()
		{
			bool result;
			int tmpQtyPosition = 0;
			decimal tmpQtyItems = 0;
			foreach (var item in listView.ItemsSource as IList<DocPosition>)
			{
				tmpQtyPosition += 1;
				tmpQtyItems += (item.IsWeight ? 1 : item.Qty);
			}


			if (tmpQtyPosition == 0)
			{
				result = true;
				labelMessage.Text = LanguageResources.txtScanFirst;
				toolbaritemBarcodeQRCreate.IsEnabled = false;
				toolbaritemBarcodeQRCreateText.IsEnabled = false;

			}
			else
			{
				result = false;
				labelMessage.Text = LanguageResources.txtScanNext;
				toolbaritemBarcodeQRCreate.IsEnabled = true;
				toolbaritemBarcodeQRCreateText.IsEnabled = true;
			}
			labelCounts.Text = $"{tmpQtyItems}";
			return result;
		}



		/// <summary>
		/// Formats 1.1 in the current culture and strips the ones to leave the decimal separator;
		/// for example "1,1" leaves ",". The other character is set to the opposite separator and
		/// is left unchanged for any other result.
		/// </summary>
		private void SprawdzPrzecinek()
		{
			double liczba = 1.1;
			Par_przecinek_ok_char = liczba.ToString().Replace("1", "");

			if (Par_przecinek_ok_char == ".")
			{
				Par_przecinek_nook_char = ",";
			}
			else if (Par_przecinek_ok_char == ",")
			{
				Par_przecinek_nook_char = ".";
			}
		}
		/// <summary>
		/// Everything up to SaveDocPositionAsync runs synchronously, so the multi-code loops that
		/// overwrite barcodeEntry and qtyEntry between calls still give each call its own code and
		/// quantity. Callers do not wait for the save.
		/// </summary>
		private async void  DocPositionAdd()
		{
			if (!(String.IsNullOrWhiteSpace(barcodeEntry) || String.IsNullOrWhiteSpace(qtyEntry)))
			{
				//Wyszukanie produktu na podstawie kodu towaru na półce
				var getErrorMessageIfBarcodeNotFound = "? Brak towaru w bazie.";
				bool saveProduct = false;
				bool isUnknownBarcodeToSave = false;
				DocPosition docPosition = null;
				IList<DataStructures.Table_ReadCodeInfoSimple> product = GetProduct(barcodeEntry);
				// A name equal to the not-found text sends the code to weight-barcode decoding;
				// any other name takes the branch below that builds the position from product[0].
				if (product[0].Nazwa == getErrorMessageIfBarcodeNotFound)
				{
					//Wyszukanie produktu w wagowym kodzie kreskowym
					IWeighterCodeContent check = GetCheckBarcodeWeight(barcodeEntry);
					if (check.IsValidCode)
					{
						//Wyszukanie produktu na podstawie kodu towaru na półce uzyskanego z kodu kreskowego wagowego
						var productByWeightCode = GetProduct(check.ReturnCode);
						// The weight position is built from the product found through the decoded
						// ReturnCode, or saved anyway when par_IngnoreUnknownBarcode is set. Its
						// Qty is the decoded weight or price.
						if ((productByWeightCode[0].Nazwa != getErrorMessageIfBarcodeNotFound) || Parameters.par_IngnoreUnknownBarcode)
						{
							docPosition = new DocPosition();
							docPosition.Barcode = barcodeEntry;
							docPosition.IsWeight = true;
							docPosition.Qty = check.WeightOrPrice;
							docPosition.Name = productByWeightCode[0].Nazwa;
							docPosition.Unit = productByWeightCode[0].Jednostka;
							docPosition.Price = Convert.ToDecimal(productByWeightCode[0].CenaPC2);
							saveProduct = true;
						}
					}
					else if (Parameters.par_IngnoreUnknownBarcode)
					{
						isUnknownBarcodeToSave = true;
					}

				}
				else
				{
					isUnknownBarcodeToSave = true;

				}
			
				if (isUnknownBarcodeToSave)
				{
					docPosition = new DocPosition();
					docPosition.Barcode = barcodeEntry;
					// decimal.Parse uses the current culture; the scan handlers pass whole-number
					// strings such as "1" or "3".
					docPosition.Qty = decimal.Parse(qtyEntry);
					docPosition.Name = product[0].Nazwa;
					docPosition.Unit = product[0].Jednostka;
					docPosition.Price = Convert.ToDecimal(product[0].CenaPC2);

					// Gramatura is normalised to the current separator, and only values above 1
					// become QtyInCode. For example, "6" gives 6, while "0,5" is ignored.
					if (!string.IsNullOrEmpty(product[0].Gramatura))
					{
						var productGramSave = product[0].Gramatura.Replace(Par_przecinek_nook_char, Par_przecinek_ok_char);
						decimal gram;
						if (decimal.TryParse(productGramSave, out gram) && gram > 1)
						{
							docPosition.QtyInCode = gram;
						}
					}
					// CenaZaJednostke is itself looked up as a code, and that row's CenaPC2
					// becomes PricePack.
					if (!string.IsNullOrEmpty(product[0].CenaZaJednostke))
					{
						var productCenaOpakowania = GetProduct(product[0].CenaZaJednostke);
						docPosition.PricePack = Convert.ToDecimal(productCenaOpakowania[0].CenaPC2);
					}
					saveProduct = true;
				}
				if (saveProduct)
				{
					await App.Database.SaveDocPositionAsync(docPosition);
					barcodeEntry = qtyEntry = string.Empty;
					player_ReadBarcode.Play();
					 await RefreshPage();
				}
				else
				{
					// On failure the warning sound plays, and the scanner is switched off by
					// message while the alert is open, then switched back on.
					DisplayAlertShow();
					player_QuestionOrMessage.Play();
					MessagingCenter.Send("", ConfigMB._eventBarcodeReaderOnOff, false);
					await messageServices.DisplayAlertWithStop(LanguageResources.txtAppName, LanguageResources.txtUnknownCodeNoAdded + Environment.NewLine + barcodeEntry);
					MessagingCenter.Send("", ConfigMB._eventBarcodeReaderOnOff, true);
					DisplayAlertClose();
				}
			}
		}

		/// <summary>
		/// Called without waiting; it saves the edited row and then reloads the page.
		/// </summary>
		private async void DocPositionUpdate(DocPosition docPosition)
		{
			await App.Database.SaveDocPositionAsync(docPosition);
			await RefreshPage();
		}
		/// <summary>
		/// Finds a removable position by code, asks for confirmation and deletes or updates it,
		/// reporting a miss when nothing is found or changed. RemoveModeCancel always runs at the
		/// end, so remove mode covers one scan.
		/// </summary>
		private async void DocPositionDelete()
		{
			if (!(String.IsNullOrWhiteSpace(barcodeEntry) || String.IsNullOrWhiteSpace(qtyEntry)))
			{
				// A scan while an alert is open clears barcodeEntry, so the code is kept here.
				string barcode = barcodeEntry;
				var deleteItem = await App.Database.DocPositionEnabledToRemoveAsyncByCode(barcode);
				if (deleteItem == null)
				{
					DisplayAlertShow();
					await DisplayAlert(LanguageResources.txtAppName, string.Format(LanguageResources.txtScanNoFind, barcode), "OK");
					DisplayAlertClose();
				}
				else
				{
					DisplayAlertShow();
					bool replace = await DisplayAlert(LanguageResources.txtAppName, string.Format(LanguageResources.txtScanRemoveQty, deleteItem.Barcode, deleteItem.Name), LanguageResources.btnYes, LanguageResources.btnNo);
					DisplayAlertClose();
					if (replace)
					{
						var recordsDeleted = await App.Database.DeleteOrUpdateDocPositionsAsyncByCode(barcode);
						if (recordsDeleted > 0)
						{
							DisplayAlertShow();
							await DisplayAlert(LanguageResources.txtAppName, string.Format(LanguageResources.txtScanRemoveItemSuccess, barcode), "OK");
							DisplayAlertClose();
							barcodeEntry = qtyEntry = string.Empty;
							await RefreshPage();
						}
						else
						{
							DisplayAlertShow();
							await DisplayAlert(LanguageResources.txtAppName, string.Format(LanguageResources.txtScanNoFind, barcode), "OK");
							DisplayAlertClose();
						}
					}
				}
				RemoveModeCancel();
			}
		}
		/// <summary>
		/// The resource names must match the embedded wav files in the App assembly. Each player is
		/// created only while its field is null.
		/// </summary>
		private void LoadPlayers()
		{
			if (player_ReadBarcode == null)
			{
				var assembly = typeof(App).GetTypeInfo().Assembly;
				audioStream_ReadBarcode = assembly.GetManifestResourceStream("SoldaVo.Audio.loudest.wav");
				player_ReadBarcode = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
				player_ReadBarcode.Load(audioStream_ReadBarcode);
			}
			if (player_QuestionOrMessage == null)
			{
				var assembly = typeof(App).GetTypeInfo().Assembly;
				audioStream_QuestionOrMessage = assembly.GetManifestResourceStream("SoldaVo.Audio.default2.wav");
				player_QuestionOrMessage = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
				player_QuestionOrMessage.Load(audioStream_QuestionOrMessage);
			}
		}
		/// <summary>
		/// The admin code sets admin mode and opens AboutJSPage before any other check. Any other
		/// code becomes the pending entry with quantity "1".
		/// </summary>
		private void OnDataWedgeRead(string _code)
		{
			if (_code == ConfigMB.BarcodeAdminCode)
			{
				ConfigMB.IsAdminMode = true;
				Navigation.PushAsync(new AboutJSPage());
				return;
			}
			barcodeEntry = _code;
			qtyEntry = "1";

			if (!displayAlertIsShowing)
			{
				if (!workModeRemove)
				{
					// Multi-line input is grouped by value. For example, "A\nB\nA" yields (A,2)
					// and (B,1), and each code is added once with its count; empty lines are
					// skipped.
					var results = _code.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
					if (results != null && results.Length == 1)
					{
						DocPositionAdd();
					}
					else
					{
						var codes = new List<(string, int)>();
						foreach (var code in results)
						{
							if (!String.IsNullOrEmpty(code))
							{
								// Value tuples are copies, so the incremented copy is written back
								// into the list.
								var counterByValue = codes.FindIndex(v => v.Item1 == code && v.Item2 > 0);
								if (counterByValue > -1)
								{
									var counter = codes.ElementAt(counterByValue);
									counter.Item2 += 1;
									codes[counterByValue] = counter;
								}
								else
								{
									codes.Add((code, 1));
								}
							}
						}
						foreach (var code in codes)
						{
							barcodeEntry = code.Item1;
							qtyEntry = $"{code.Item2}";
							DocPositionAdd();
						}
					}
				}
				else
				{
					// In remove mode the whole text is passed to DocPositionDelete without
					// splitting.
					DocPositionDelete();
					player_ReadBarcode.Play();
				}
			}
			else
			{
				// While a dialog is open, the pending input is cleared and the warning sound plays
				// instead.
				barcodeEntry = qtyEntry = string.Empty;
				player_QuestionOrMessage.Play();
			}
		}

		/// <summary>
		/// Pops the remove scanner page, then routes a non-empty result through OnDataWedgeRead, or
		/// cancels remove mode when the result is empty.
		/// </summary>
		private void OnScanRemoveBarcodeResults(object sender, string e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Navigation.PopAsync();
				if (!String.IsNullOrEmpty(e))
				{
					OnDataWedgeRead(e);
				}
				else
				{
					RemoveModeCancel();
				}
			});

		}
		async void OnCameraClicked(object sender, EventArgs e)
		{
			CameraScanning_v2();
		}
		/// <summary>
		/// With an empty cart it only shows an alert. Otherwise it enters remove mode and scans
		/// either with the camera (when par_CameraButton is set) or with ScanRemovePage, whose
		/// result pops that page and goes to OnDataWedgeRead.
		/// </summary>
		async void OnCameraClickedRemove(object sender, EventArgs e)
		{
			
				if (!IsListEmpty())
				{

				workModeRemove = true;
				if (Parameters.par_CameraButton)
				{
					CameraScanning_v2();
				}
				else
				{
					ScanRemovePage p = new ScanRemovePage();
					p.OnBarcodeResults += (s, result) =>
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							Navigation.PopAsync();
							if (!String.IsNullOrEmpty(result))
							{
								OnDataWedgeRead(result);
								return;
							}
							RemoveModeCancel();
						});
					};
					await Navigation.PushAsync(p);

				}
			}
				else
				{
					DisplayAlertShow();
					await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgShoppingCartEmpty, "OK");
					DisplayAlertClose();
				}
		}
		private void ScanRemovepage_OnBarcodeResults(object sender, string e)
		{
				DisplayAlertShow();
				DisplayAlert(LanguageResources.txtAppName, "Kod = " + e, "OK");
				DisplayAlertClose();
		}
		/// <summary>
		/// Cancelling the scan returns null, which leaves remove mode. Unlike OnDataWedgeRead, this
		/// path plays the beep before handling the code and does not check displayAlertIsShowing;
		/// the admin-code check and multi-line grouping work the same way.
		/// </summary>
		private async void CameraScanning_v2()
		{
			var scanner = new ZXing.Mobile.MobileBarcodeScanner();
			scanner.TopText = workModeRemove == false ? LanguageResources.txtScanCameraAddTitle : LanguageResources.txtScanCameraRemoveTitle;
			var result = await  scanner.Scan();
			if (result != null)
			{
				if (result.Text == ConfigMB.BarcodeAdminCode)
				{
					ConfigMB.IsAdminMode = true;
					await Navigation.PushAsync(new AboutJSPage());
					return;
				}
				Device.BeginInvokeOnMainThread(() =>
				{
					player_ReadBarcode.Play();
				});

				barcodeEntry = result.Text;
				qtyEntry = "1";
				if (workModeRemove == false)
				{
					var results = result.Text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
					if (results != null && results.Length == 1)
					{
						DocPositionAdd();
					}
					else
					{
						var codes = new List<(string, int)>();
						foreach (var code in results)
						{
							if (!String.IsNullOrEmpty(code))
							{
								var counterByValue = codes.FindIndex(v => v.Item1 == code && v.Item2 > 0);
								if (counterByValue > -1)
								{
									var counter = codes.ElementAt(counterByValue);
									counter.Item2 += 1;
									codes[counterByValue] = counter;
								}
								else
								{
									codes.Add((code, 1));
								}
							}
						}
						foreach (var code in codes)
						{
							barcodeEntry = code.Item1;
							qtyEntry = $"{code.Item2}";
							DocPositionAdd();
						}
					}
				}
				else
				{
					DocPositionDelete();
				}
			}
			else { RemoveModeCancel(); }
			
		}


		/// <summary>
		/// Uses a pushed ZXingScannerPage. scanPageResult records whether any result arrived, so
		/// the Disappearing handler can cancel remove mode when the page closes without a scan.
		/// </summary>
		private async void CameraScanning_v1()
		{
			ZXingScannerPage scanPage = new ZXingScannerPage();
			scanPageResult = null;
			scanPage.Title = workModeRemove == false ? LanguageResources.txtScanCameraAddTitle : LanguageResources.txtScanCameraRemoveTitle;
			scanPage.OnScanResult += (result) =>
			{
				scanPageResult = result;
				scanPage.IsScanning = false;

				Device.BeginInvokeOnMainThread(() =>
				{
					Navigation.PopAsync();
					barcodeEntry = result.Text;
					qtyEntry = "1";	
					if (workModeRemove == false)
					{
						DocPositionAdd();
					}
					else
					{
						DocPositionDelete();
					}
				});
				player_ReadBarcode.Play();
			};
			await Navigation.PushAsync(scanPage);
			// The Disappearing handler is attached only after PushAsync completes.
			scanPage.Disappearing += ScanPage_Disappearing;
		}

		private void ScanPage_Disappearing(object sender, EventArgs e)
		{
			if (scanPageResult == null)
			{
				RemoveModeCancel();
			}
		}

		private void ScanPage_ChildAdded(object sender, ElementEventArgs e)
		{
			var text = new Label
			{
				Text = "Test"
			};
		}

		/// <summary>
		/// Cancels remove mode first, then, after confirmation, deletes the last position and
		/// reloads.
		/// </summary>
		private async void OnClearLastClicked(object sender, EventArgs e)
		{
			RemoveModeCancel();
			if (IsListEmpty())
			{
				DisplayAlertShow();
				await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgShoppingCartEmpty, "OK");
				DisplayAlertClose();
			}
			else
			{
				DisplayAlertShow();
				bool clearLast = await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgClearLast, LanguageResources.btnYes, LanguageResources.btnNo);
				DisplayAlertClose();
				if (clearLast)
				{
					listView.ItemsSource = await App.Database.DeleteLastDocPositionsAsync();
					await RefreshPage();
				}
			}
		}

		private async void OnClearSelectedClicked(object sender, EventArgs e)
		{
			WorkModalRemoveRun();
		}

		/// <summary>
		/// Enters remove mode from the toolbar and shows the cancel button only when the bottom
		/// remove button is hidden. Nothing happens if remove mode is already on.
		/// </summary>
		private async void WorkModalRemoveRun(){
			if (!workModeRemove)
			{
				if (!IsListEmpty())
				{
					if (!btnModeRemove.IsVisible)
					{
						btnRemoveModeCancel.IsVisible = true;
					}
					workModeRemove = true;
					labelMessage.Text = LanguageResources.txtScanRemoveItem;
				}
				else
				{
					DisplayAlertShow();
					await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgShoppingCartEmpty, "OK");
					DisplayAlertClose();
				}
			}
		}
		/// <summary>
		/// Returns two results. The first is the full CRLF-separated list, with each non-weight
		/// item repeated once per loop step while i &lt; Qty (so Qty 2.5 repeats three times) and
		/// each weight item listed once. The second is that list cut into chunks of at most
		/// limitBarcode lines: 80 by default, or a positive par_QtyBarcodeInOneQR. Example: with a
		/// limit of 2, A Qty 3 and weight item B give the chunks "A A" and "A B".
		/// </summary>
		private (string dataResult, string[] separeteSave) GetDocPositionsToQRCodeString()
		{

			var qrCodeSaveDataCardString = String.Empty;
			var qrCodeSaveDataCardToSendList = new List<string>();
			var qrCodeSaveDataCardToSend = String.Empty;
			int tmpQtyRows = 0;
			int limitBarcode = 80;
		    if (int.TryParse(Parameters.par_QtyBarcodeInOneQR, out var parQtyBarcodeInOneQR) && parQtyBarcodeInOneQR > 0)
			{
				limitBarcode = parQtyBarcodeInOneQR;
			}
			foreach (DocPosition item in listView.ItemsSource as IList<DocPosition>)
			{
				var tmpItem = $"{item.Barcode}\r\n";
				if (!item.IsWeight)
				{
					for (int i = 0; i < item.Qty; i++)
					{
						tmpQtyRows += 1;
						qrCodeSaveDataCardString = qrCodeSaveDataCardString + $"{tmpItem}";
						if (tmpQtyRows <= limitBarcode)
						{
							qrCodeSaveDataCardToSend = qrCodeSaveDataCardToSend + $"{tmpItem}";
						}
						else
						{
							qrCodeSaveDataCardToSendList.Add(qrCodeSaveDataCardToSend);
							tmpQtyRows = 1;
							qrCodeSaveDataCardToSend = $"{tmpItem}";
						}
					}
				}
				else
				{
					tmpQtyRows += 1;
					qrCodeSaveDataCardString = qrCodeSaveDataCardString + $"{tmpItem}";
					if (tmpQtyRows <= limitBarcode)
					{
						qrCodeSaveDataCardToSend = qrCodeSaveDataCardToSend + $"{tmpItem}";
					}
					else
					{
						qrCodeSaveDataCardToSendList.Add(qrCodeSaveDataCardToSend);
						tmpQtyRows = 1;
						qrCodeSaveDataCardToSend = $"{tmpItem}";
					}
				}
			}
			if (!String.IsNullOrEmpty(qrCodeSaveDataCardToSend))
			{
				qrCodeSaveDataCardToSendList.Add(qrCodeSaveDataCardToSend);
			}
			return (qrCodeSaveDataCardString, qrCodeSaveDataCardToSendList.ToArray());
		}
		/// <summary>
		/// With askBeforeCreateQr false, the QR page is pushed directly with the list, the chunks
		/// and the item count; the other branch asks first and reports a refusal.
		/// </summary>
		private async void OnBarcodeQRCreateClicked(object sender, EventArgs e)
		{
			bool askBeforeCreateQr = false;

			RemoveModeCancel();
			if (IsListEmpty())
			{
				DisplayAlertShow();
				await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgShoppingCartEmpty, "OK");
				DisplayAlertClose();
				return;
			}
			if (!askBeforeCreateQr)
			{
				var(dataResult, separeteSave) = GetDocPositionsToQRCodeString();
				await Navigation.PushAsync(new QRCodePage(dataResult, separeteSave, labelCounts.Text));
			}
			else
			{
				DisplayAlertShow();
				bool createQr = await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgQRCreateQuestion, LanguageResources.btnYes, LanguageResources.btnNo);
				DisplayAlertClose();
				if (createQr)
				{
					var (dataResult, separeteSave) = GetDocPositionsToQRCodeString();
					await Navigation.PushAsync(new QRCodePage(dataResult, separeteSave, labelCounts.Text));
				}
				else
				{
					DisplayAlertShow();
					await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgQRCreateResigned, "OK");
					DisplayAlertClose();
				}
			}

		}

		private void barcodeEntry_Completed(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Hides the cancel button and leaves remove mode; IsListEmpty then restores the scan
		/// prompt that WorkModalRemoveRun replaced.
		/// </summary>
		private async void RemoveModeCancel()
		{
			btnRemoveModeCancel.IsVisible = false;
			workModeRemove = false;
			IsListEmpty();
		}
		private void OnRemoveModeCancelClicked(object sender, EventArgs e)
		{
			RemoveModeCancel();
		}

		/// <summary>
		/// Only non-weight positions can be edited. The scanner is off while the prompt is open;
		/// only a positive decimal parsed in the current culture, at most 2 characters long, is
		/// saved, and the scanner is switched back on either way.
		/// </summary>
		async void listView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			RemoveModeCancel();
			var item = (DocPosition)e.Item;
			if (!item.IsWeight)
			{
				MessagingCenter.Send("", ConfigMB._eventBarcodeReaderOnOff, false);
				DisplayAlertShow();
				var resultQty = await DisplayPromptAsync(LanguageResources.txtAppName, string.Format(LanguageResources.txtScanEditQty, item.Barcode, item.Name, item.Qty), LanguageResources.btnOK, LanguageResources.btnCancel, LanguageResources.txtScanEditQtyPrompt, 2, Keyboard.Numeric, "");
				DisplayAlertClose();
				if (!string.IsNullOrEmpty(resultQty) && decimal.TryParse(resultQty, out var newQty) && newQty > 0)
				{
					item.Qty = newQty;
					DocPositionUpdate(item);
				}

				MessagingCenter.Send("", ConfigMB._eventBarcodeReaderOnOff, true);
			}
		}
		/// <summary>
		/// Only the scan and status subscriptions are removed here. The timer is paused, and
		/// TimeCheckIsPower_RunTimer re-enables it on the next appearance.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<string>(this, ConfigMB._eventBarcodeRead);
			MessagingCenter.Unsubscribe<String>(this, ConfigMB._eventSignalRStatus);
			timerCheckIsPower.Enabled = false;

		}

	}
}
