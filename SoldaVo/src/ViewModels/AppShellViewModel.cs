namespace SoldaVo.ViewModels
{
    /// <summary>
    /// View model for AppShell; the flyout binds Resources through it.
    /// </summary>
    public class AppShellViewModel : BaseViewModel
    {
    }
}
