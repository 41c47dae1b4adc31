/*
 * Stores the chosen language code and sets the LanguageResources culture, so later resource
 * lookups, including parameter descriptions, use it.
 */
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using SoldaVo.Languages;

namespace SoldaVo.Localization
{
  public static class ToolLanguages
  {
    public static string CurrentLanguage = "pl";

    public static void SetLang(string lang)
    {
      CurrentLanguage = lang;
      Languages.LanguageResources.Culture = new CultureInfo(lang);
    }
  }
}
