using SoldaVo.Droid.Services;
using SoldaVo.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(DataWedgeServices))]
namespace SoldaVo.Droid.Services
{
    public class DataWedgeServices : IDataWedgeServices
    {
        public void BufforClear()
        {
            MainActivity.BarcodeBuffor = string.Empty;
        }
    }
}
