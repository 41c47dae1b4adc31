namespace SoldaVo.ViewModels
{
    /// <summary>
    /// View model for the DocPositionsPage; the page binds Resources through it.
    /// </summary>
    public class DocPositionsViewModel : BaseViewModel
    {
    }
}
