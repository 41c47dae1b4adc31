namespace SoldaVo.ViewModels
{
    /// <summary>
    /// View model for the InCradlePage; the page binds Resources through it.
    /// </summary>
    public class InCradleViewModel : BaseViewModel
    {
    }
}
