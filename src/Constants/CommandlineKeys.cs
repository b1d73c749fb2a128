namespace Installer.Constants
{
    /// <summary>
    /// The startup switches this installer accepts, each with a leading slash.
    /// DependenciesArguments is not one of them: it is a whole argument string passed to dependency
    /// installers, asking for a quiet run without restart.
    /// </summary>
    public class CommandlineKeys
    {
        #region Public fields

        /// <summary>
        /// Represents "/modify" startup key.
        /// </summary>
        public const string Modify = "/modify";

        /// <summary>
        /// Represents "/repair" startup key.
        /// </summary>
        public const string Repair = "/repair";

        /// <summary>
        /// Represents "/update" startup key.
        /// </summary>
        public const string Update = "/update";

        /// <summary>
        /// Represents "/uninstall" startup key.
        /// </summary>
        public const string Uninstall = "/uninstall";

        /// <summary>
        /// Represents "/selfupdated" startup key.
        /// </summary>
        public const string SelfUpdated = "/selfupdated";

        /// <summary>
        /// Represents "/localurls" startup key.
        /// </summary>
        public const string LocalUrls = "/localurls";

        /// <summary>
        /// Represents dependencies installation command line arguments.
        /// </summary>
        public const string DependenciesArguments = "/q /norestart";
        #endregion
    }
}
