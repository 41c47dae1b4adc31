namespace SoldaVo.ViewModels
{
    /// <summary>
    /// View model for the QRCodePage; the page binds Resources through it.
    /// </summary>
    public class QRCodeViewModel : BaseViewModel
    {
    }
}
