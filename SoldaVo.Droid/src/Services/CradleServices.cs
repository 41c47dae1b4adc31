using SoldaVo.Droid.Services;
using SoldaVo.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(CradleServices))]
namespace SoldaVo.Droid.Services
{
    public class CradleServices : ICradleServices
    {
        public void CradleUnlock()
        {
            MainActivity.MainActivityInstance.CradleUnlock();
        }
    }
}
