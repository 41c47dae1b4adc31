using System.Threading.Tasks;
using SoldaVo.Droid.Services;
using SoldaVo.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(AlertServices))]
namespace SoldaVo.Droid.Services
{
    public class AlertServices : IAlertServices
    {
        public Task<bool> DisplayAlertWithStop(string appName, string komunikat)
        {
            return MainActivity.MainActivityInstance.DisplayAlertWithStop(appName, komunikat);
        }
    }
}
