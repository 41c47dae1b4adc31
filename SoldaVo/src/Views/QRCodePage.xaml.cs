/*
 * Shows a set of codes as QR images, one at a time, chosen from a row of numbered buttons. The
 * constructor stores the codes and cart quantity, then builds one button per code into a grid.
 * Each time the page appears, it marks the first button red, sets the label to position one and
 * renders the first code. A click renders the chosen code and marks only that button red.
 * Appearing and disappearing send opposite barcode-reader messages, so scanning is stopped while
 * this page is visible.
 */
using SoldaVo.Languages;
using SoldaVo.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SoldaVo.Models;

namespace SoldaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRCodePage : ContentPage
    {
        private string _code;
        private string[] _codes;

        /// <summary>
        /// Filled in the same order as _codes, so buttonQRs[i] is the button for _codes[i].
        /// </summary>
        private List<Button> buttonQRs;
        Color MyBlue = Color.FromRgb(30, 150, 240);

        // service
        IQRServices qrServices = DependencyService.Get<IQRServices>();

        // constructor
        public QRCodePage(string code, string[] codes, string qtyInCart)
        {
            InitializeComponent();

            //passed values
            _code = code;
            _codes = codes;
            labelCounts.Text = qtyInCart;

            // Builds buttonQRs before OnAppearing reads buttonQRs[0] and _codes[0], so codes needs
            // at least one entry.
            AddBarcodesQRMenu();
        }
        #region Methods
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // stop scan
            MessagingCenter.Send<string, bool> ("", ConfigMB._eventBarcodeReaderOnOff, false);

            // The label always resets to position 1 here, so returning to the page shows the first
            // code whatever was selected before, and the first button is the red one again.
            foreach (Button button in buttonQRs)
                button.BackgroundColor = button == buttonQRs[0] ? Color.Red : MyBlue;
            labelMessage.Text = string.Format("{0} ( 1 / {1} )",
                                             LanguageResources.msgQRCodeLabelInfo,
                                             _codes.Length);

            // Uses the same sizing arguments as Button_Clicked, so the first image matches the
            // others.
            ScreenImage.Source = qrServices.QR(_codes[0], 400, 400, 5);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // resume scan
            MessagingCenter.Send<string, bool> ("", ConfigMB._eventBarcodeReaderOnOff, true);
        }

        // create top menu buttons
        void AddBarcodesQRMenu()
        {
            buttonQRs = new List<Button>();

            // grid
            var gridQRMenu = new Grid();

            // add row
            gridQRMenu.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto,
            });

            // Each code adds an equal star column, so three codes give three buttons each a third
            // of the width.
            for (int i = 0; i < _codes.Length; i++)
            {
                // add column
                gridQRMenu.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(0.5, GridUnitType.Star)
                });

                var newButton = new Button();

                if (i > 0)
                {
                    newButton.BackgroundColor = MyBlue;
                }
                else
                {
                    newButton.BackgroundColor = Color.Red;
                }

                newButton.Text = string.Format("{0} / {1}", i + 1, _codes.Length);
                // ClassId holds the index as text, which Button_Clicked parses back to pick the
                // code.
                newButton.ClassId = string.Format("{0}", i);
                newButton.Clicked += Button_Clicked;

                buttonQRs.Add(newButton);
                gridQRMenu.Children.Add(newButton, i, 0 );
            }

            // add grid with buttons
            BarcodesQRMenuStackLayout.Children.Add(gridQRMenu);

        }



        #endregion

        #region Event Handlers
        void Button_Clicked(object sender, EventArgs e)
        {
            Button thisButton = (Button)sender;
            thisButton.BackgroundColor = Color.Red;

            // With ClassId "2" and four codes, index is 2 and the label reads "( 3 / 4 )".
            int index = Convert.ToInt32(thisButton.ClassId);

            labelMessage.Text = string.Format("{0} ( {1} / {2} )",
                                             LanguageResources.msgQRCodeLabelInfo,
                                             index + 1,
                                             _codes.Length);

            ScreenImage.Source = qrServices.QR(_codes[index], 400, 400, 5);

            //set others buttons colors
            foreach (Button button in buttonQRs)
            {
                // ClassIds are unique indexes, so only the clicked button keeps red.
                if ( button.ClassId != thisButton.ClassId)
                {
                    button.BackgroundColor = MyBlue;
                }
            }
        }
        #endregion
    }
}
