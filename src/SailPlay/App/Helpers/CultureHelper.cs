using System.Collections;
using System.Globalization;
using System.Resources;
using System.Windows;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// The plugin's strings, from Strings.resx beside the WPF code.
    /// </summary>
    public static class CultureHelper
    {
        private static readonly ResourceManager Strings =
            new ResourceManager("Plugin.SailPlay.App.Wpf.Resources.Strings", typeof(CultureHelper).Assembly);

        public static string GetCultureString(string key)
        {
            return Strings.GetString(key);
        }

        /// <summary>
        /// Puts every string into the element's resources, for the XAML's DynamicResource.
        /// </summary>
        public static void SetLanguageDictionary(FrameworkElement element)
        {
            foreach (DictionaryEntry entry in Strings.GetResourceSet(CultureInfo.CurrentUICulture, true, true))
                element.Resources[entry.Key] = entry.Value;
        }
    }
}
