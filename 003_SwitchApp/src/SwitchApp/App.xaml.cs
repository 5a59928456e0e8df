/*
 * Application object. On Android and iOS the constructor asks the platform ILocalize service for
 * the current culture, gives it to the resource strings and the thread locale, and then starts
 * navigation. The static fields hold screen size and an Android time-picker style id for other
 * code to read.
 */
using Xamarin.Forms;


using Rg.Plugins.Popup.Services;

using System.Threading;



using SwitchApp.Service;
using SwitchApp.Interface;
using SwitchApp.Localization;

namespace SwitchApp
{
    public partial class App : Application
    {
        public static int                       ScreenWidth;
        public static int                       ScreenHeight;
        public static int?                      AndroidTimePickerStyleId;

        public App()
        {
	     if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS) {
			// Initialize Globalization
			var ci = DependencyService.Get<ILocalize> ().GetCurrentCultureInfo ();
			LocalizedStrings.Culture = ci; // set the RESX for resource localization
			DependencyService.Get<ILocalize> ().SetLocale (ci); // set the Thread for locale-aware methods
		}

            // This runs after the culture is set, so pages created during navigation already get
            // localized strings.
            NavigationService.GetInstance().StartNavigation();
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }
    }
}
