namespace Installer.DataModels
{
    public class UrlPack
    {
        public UrlInstaller Installer { get; set; }
        public UrlAnalytics Analytics { get; set; }
        public UrlRegistry Registry { get; set; }

        /// <summary>
        /// The three groups are created here and are never null, but every url inside them stays
        /// null until assigned.
        /// </summary>
        public UrlPack()
        {
            Installer = new UrlInstaller();
            Analytics = new UrlAnalytics();
            Registry = new UrlRegistry();
        }

        public class UrlInstaller
        {
            /// <summary>
            /// AppInstallInfo url.
            /// </summary>
            public string AppInstallInfo { get; set; }

            /// <summary>
            /// AppInstallInfo local url.
            /// </summary>
            public string AppInstallInfoLocal { get; set; }
        }

        public class UrlAnalytics
        {
            /// <summary>
            /// An url for sending email address.
            /// </summary>
            public string EmailEvent { get; set; }

            /// <summary>
            /// An url for sending installer events.
            /// </summary>
            public string InstallerEvents { get; set; }

            /// <summary>
            /// An url for sending statistics events.
            /// </summary>
            public string StatisticsEvents { get; set; }

            /// <summary>
            /// An url for sending hardware info.
            /// </summary>
            public string HardwareEvents { get; set; }
        }

        /// <summary>
        /// Values for the registry entries of the same names, mirrored by HelpLink, URLInfoAbout
        /// and URLUpdateInfo on RegistryDataModel.
        /// </summary>
        public class UrlRegistry
        {
            /// <summary>
            /// A content of the HelpLink registry key.
            /// </summary>
            public string HelpLink { get; set; }

            /// <summary>
            /// A content of the URLInfoAbout registry key.
            /// </summary>
            public string InfoAbout { get; set; }

            /// <summary>
            /// A content of the URLUpdateInfo registry key.
            /// </summary>
            public string UpdateInfo { get; set; }
        }
    }
}
