namespace SoldaVo.Services
{
    /// <summary>
    /// The hardware scanner's input; the platform project registers the implementation with
    /// DependencyService.
    /// </summary>
    public interface IDataWedgeServices
    {
        /// <summary>
        /// Empties the buffer of scanned codes not yet handed to the app.
        /// </summary>
        void BufforClear();
    }
}
