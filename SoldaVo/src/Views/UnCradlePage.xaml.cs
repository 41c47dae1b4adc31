using SoldaVo.Models;
using SoldaVo.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SoldaVo.Views
{
    /// <summary>
    /// Opened by InCradlePage's service button: releases the terminal from its cradle once, when
    /// the page is made, and records when that happened.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnCradlePage : ContentPage
    {
        ICradleServices cradleServices = DependencyService.Get<ICradleServices>();

        public UnCradlePage()
        {
            InitializeComponent();

            cradleServices.CradleUnlock();
            ConfigMB.UnCradleStart = DateTime.Now;
            unCradleText.Text = $"Cradle unlocked {ConfigMB.UnCradleStart:HH:mm:ss}";
        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
