/*
 * Wraps a CultureInfo so a language change can be passed as one object, and the string constructor
 * builds that culture from its name.
 */
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace SoldaVo.Localization
{
    public class CultureChangedMessage
    {
        public CultureInfo NewCultureInfo { get; private set; }

        public CultureChangedMessage(string lngName) : this(new CultureInfo(lngName)){}

        public CultureChangedMessage(CultureInfo newCultureInfo)
        {
            this.NewCultureInfo = newCultureInfo;
        }
    }
}
