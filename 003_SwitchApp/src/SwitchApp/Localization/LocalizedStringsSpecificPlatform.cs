/*
 * Fetches a resource string by key through LocalizedStrings' shared resource manager and its
 * culture override.
 */
namespace SwitchApp.Localization
{
    public class LocalizedStringsSpecificPlatform
    {
        public static string GetString(string text)
        {
           return LocalizedStrings.ResourceManager.GetString(text, LocalizedStrings.Culture);
        }
    }
}
