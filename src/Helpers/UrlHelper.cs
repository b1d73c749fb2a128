using Installer.DataModels;

namespace Installer.Helpers
{
    /// <summary>
    /// Holds the installer's urls (from its data file) and which download urls to use.
    /// </summary>
    public static class UrlHelper
    {
        public static UrlPack Urls { get; set; } = new UrlPack();

        /// <summary>
        /// Specifies whether the fast urls of AppInstallInfo and InstallerInfo are used.
        /// </summary>
        public static bool IsFast { get; private set; }

        /// <summary>
        /// Chooses the download urls: true for an install, false for an update.
        /// </summary>
        public static void Init(bool isFast)
        {
            IsFast = isFast;
        }
    }
}
