/*
 * Declares a view model that adds nothing beyond BaseViewModel.
 */
using SoldaVo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SoldaVo.ViewModels
{
    public class AboutJSViewModel : BaseViewModel
    {
 
        public AboutJSViewModel()
        {
        }
    }
}
