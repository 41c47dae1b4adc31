using System.ComponentModel;
using SoldaVo.Languages;
using SoldaVo.Localization;
using Xamarin.Forms;

namespace SoldaVo.ViewModels
{
    /// <summary>
    /// The LanguageResources texts by key, in the culture ToolLanguages has set. When a
    /// CultureChangedMessage arrives every bound text is read again.
    /// </summary>
    public class LocalizedResources : INotifyPropertyChanged
    {
        public LocalizedResources()
        {
            MessagingCenter.Subscribe<object, CultureChangedMessage>(this, string.Empty, OnCultureChanged);
        }

        public string this[string key] => LanguageResources.ResourceManager.GetString(key, LanguageResources.Culture);

        public event PropertyChangedEventHandler PropertyChanged;

        void OnCultureChanged(object sender, CultureChangedMessage ccm)
        {
            // Bindings to an indexer refresh on "Item", the indexer's property name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
        }
    }
}
