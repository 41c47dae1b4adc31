using System.Threading.Tasks;

namespace SoldaVo.Services
{
    /// <summary>
    /// Native alerts; the platform project registers the implementation with DependencyService.
    /// </summary>
    public interface IAlertServices
    {
        /// <summary>
        /// Shows a blocking alert with a single OK button; the task completes when it is pressed.
        /// </summary>
        Task<bool> DisplayAlertWithStop(string appName, string komunikat);
    }
}
