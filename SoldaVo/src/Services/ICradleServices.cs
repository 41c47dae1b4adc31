namespace SoldaVo.Services
{
    /// <summary>
    /// The terminal's cradle; the platform project registers the implementation with DependencyService.
    /// </summary>
    public interface ICradleServices
    {
        /// <summary>
        /// Releases the terminal from its cradle.
        /// </summary>
        void CradleUnlock();
    }
}
