using System.Linq;
using Xamarin.Forms;

namespace SoldaVo.Services
{
    public static class PageExistsService
    {
        /// <summary>
        /// True when a page whose class has this name is on the current navigation stack.
        /// </summary>
        public static bool IsPageExists(string pageName)
        {
            var navigation = Application.Current?.MainPage?.Navigation;
            if (navigation == null)
            {
                return false;
            }

            return navigation.NavigationStack.Any(page => page?.GetType().Name == pageName);
        }
    }
}
