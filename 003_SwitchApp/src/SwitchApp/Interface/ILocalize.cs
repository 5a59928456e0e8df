/*
 * Gets and sets the culture used as the current locale.
 */
using System.Globalization;

namespace SwitchApp.Interface
{
	public interface ILocalize
	{
		CultureInfo GetCurrentCultureInfo();

		void SetLocale(CultureInfo ci);
	}
}
