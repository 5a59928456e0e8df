/*
 * Converts the phone's Java default locale into a .NET CultureInfo and applies a chosen culture to
 * the current thread.
 */
using System.Globalization;
using System.Threading;
using SwitchApp.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(SwitchApp.Droid.LocalizeDroid))]
namespace SwitchApp.Droid
{
    /// <summary>
    /// Language of the phone, for the resources and the formats
    /// </summary>
    public class LocalizeDroid : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            // Java writes locales as "en_US" or "sr_RS_#Latn"; dropping the "#" part, trailing "_"
            // and swapping "_" for "-" gives "en-US" or "sr-RS".
            return new CultureInfo(Java.Util.Locale.Default.ToString().Split('#')[0].TrimEnd('_').Replace("_", "-"));
        }

        public void SetLocale(CultureInfo ci)
        {
            // CurrentCulture drives formats, CurrentUICulture the resources; both are set on this
            // thread only.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
