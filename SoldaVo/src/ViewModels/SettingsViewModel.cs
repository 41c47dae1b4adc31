namespace SoldaVo.ViewModels
{
    /// <summary>
    /// View model for the SettingsPage; the page binds Resources through it.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
    }
}
