// Stand-ins for the Android halves of the third-party Forms packages that MainActivity starts: ZXing.Net.Mobile
// (platform init, camera permission results), Messier16 (renderer registration) and Syncfusion's range slider
// renderer. Nothing is rendered here, so there is nothing for them to register.
namespace ZXing.Net.Mobile.Forms.Android
{
	public static class Platform
	{
		public static void Init() { }
	}
}

namespace ZXing.Net.Mobile.Android
{
	public static class PermissionsHandler
	{
		// The scanner stand-in asks no permission of its own: no request is waiting for these results.
		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }
	}
}

namespace Messier16.Forms.Android.Controls
{
	public static class Messier16Controls
	{
		public static void InitAll() { }
	}
}

namespace Syncfusion.SfRangeSlider.XForms.Droid
{
	public class SfRangeSliderRenderer
	{
	}
}
