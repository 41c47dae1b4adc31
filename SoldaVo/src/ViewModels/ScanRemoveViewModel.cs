namespace SoldaVo.ViewModels
{
    /// <summary>
    /// View model for the ScanRemovePage; the page binds Resources through it.
    /// </summary>
    public class ScanRemoveViewModel : BaseViewModel
    {
    }
}
