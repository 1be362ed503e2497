/*
 * Compile-time settings shared by the plugin: the license module id, a Sentry DSN, a log URL, and
 * the release, project, source and plugin names used as log tags.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public const string SentryDsn = "https://<sentry-public-key>@sentry.example/15";

        public const string ElkUrl = "https://logs.example";

        public const string ReleaseVersion = "10.12";

        public const string ReleaseType = "dev";

        public const string ProjectName = "iiko-sailplay";

        public const string SourceName = "plugin";

        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
