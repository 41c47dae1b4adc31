using SoldaVo.Droid.Services;
using SoldaVo.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(RebootDeviceServices))]
namespace SoldaVo.Droid.Services
{
    public class RebootDeviceServices : IRebootDeviceServices
    {
        public void RebootDevice()
        {
            MainActivity.MainActivityInstance.SetRestartDevice();
        }
    }
}
