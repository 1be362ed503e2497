using System;
using System.IO;
using Newtonsoft.Json;
using Resto.Front.Api;

namespace Plugin.SailPlay
{
    /// <summary>
    /// What the SailPlay part of the plugin shares: the host's operations, the UI thread and the
    /// settings shipped beside the plugin.
    /// </summary>
    public static class PluginContext
    {
        public const string SettingsFileName = "SailPlay.settings.json";

        public static IOperationService Operations { get; private set; }

        public static Awesome.Iiko.ViewSession.ViewSession ViewSession => Awesome.Iiko.ViewSession.ViewSession.Current;

        public static Settings Settings { get; private set; }

        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
            // CodeBase: where the plugin was loaded from, also when the host runs a shadow copy.
            var directory = Path.GetDirectoryName(new Uri(typeof(PluginContext).Assembly.CodeBase).LocalPath);
            Settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(directory, SettingsFileName)));
        }
    }

    public class Settings
    {
        public string SailPlayUrl { get; set; }

        public string MtsUrl { get; set; }

        /// <summary>
        /// The preference product that the "add preferences" window offers.
        /// </summary>
        public Guid? PreferenceProductId { get; set; }
    }
}
