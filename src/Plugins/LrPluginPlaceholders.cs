namespace Installer.Plugins
{
    public static class LrPluginPlaceholders
    {
        /// <summary>
        /// These tokens are internal constants, visible only inside this assembly.
        /// </summary>
        internal const string AppName = "<appName>";
        internal const string PluginPath = "<pluginPath>";
        internal const string SpacelessAppName = "<spacelessAppName>";

        /// <summary>
        /// For Installer internal purpose. Cannot be used in LrPluginInfo#properties.
        /// </summary>
        internal const string Guid = "<GUID>";
    }
}
