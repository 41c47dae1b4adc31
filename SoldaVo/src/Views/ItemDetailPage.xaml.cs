using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SoldaVo.Views
{
    /// <summary>
    /// Registered as a route by AppShell; nothing opens it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        public ItemDetailPage()
        {
            InitializeComponent();
        }
    }
}
