/*
 * XAML markup extension that turns the resource key in Text into its string from the
 * LocalizedStrings resources, using the culture read at construction. A missing key returns the
 * key itself, and a null Text returns an empty string.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Reflection;
using System.Resources;
using System.Globalization;

namespace SwitchApp
{
	// You exclude the 'Extension' suffix when using in Xaml markup
	[ContentProperty ("Text")]
	public class TranslateExtension : IMarkupExtension
	{
		readonly CultureInfo ci;
		const string ResourceId = "SwitchApp.Localization.LocalizedStrings";

		public TranslateExtension ()
		{
			// On other platforms ci stays null, and GetString then uses the current UI culture.
			if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS) {
				ci = Xamarin.Forms.DependencyService.Get<SwitchApp.Interface.ILocalize> ().GetCurrentCultureInfo ();
			}
		}

		public string Text { get; set; }

		public object ProvideValue (IServiceProvider serviceProvider)
		{
			if (Text == null)
				return "";

			ResourceManager temp = new ResourceManager (ResourceId, typeof(TranslateExtension).GetTypeInfo ().Assembly);

			var translation = temp.GetString (Text, ci);

			if (translation == null) {
				translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
			}
			return translation;
		}
	}
}
