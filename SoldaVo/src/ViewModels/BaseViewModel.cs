using System.ComponentModel;
using Xamarin.Essentials;

namespace SoldaVo.ViewModels
{
    /// <summary>
    /// Base of the page view models: the texts the pages bind as Resources[key] and the app's
    /// version.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public LocalizedResources Resources { get; } = new LocalizedResources();

        public string APKVersion => AppInfo.VersionString;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
