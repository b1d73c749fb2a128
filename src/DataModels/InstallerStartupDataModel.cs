using System.Linq;

namespace Installer.DataModels
{
    /// <summary>
    /// Specifies installer startup options and settings.
    /// </summary>
    public class InstallerStartupDataModel
    {
        /// <summary>
        /// Specifies whether to perform modification startup.
        /// </summary>
        public bool IsModify { get; set; }

        /// <summary>
        /// Specifies whether to perform repairation startup.
        /// </summary>
        public bool IsRepair { get; set; }

        /// <summary>
        /// Specifies whether to perform update startup.
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// Specifies whether to perform uninstallation startup.
        /// </summary>
        public bool IsUninstall { get; set; }

        /// <summary>
        /// Specifies whether to perform installation with already downloaded latest installer version.
        /// It happens after the installer self updates itself.
        /// </summary>
        public bool IsSelfUpdated { get; set; }

        /// <summary>
        /// Specifies whether to use urls from local files.
        /// It is useful for debug purposes.
        /// </summary>
        public bool IsLocalUrls { get; set; }
    }

    /// <summary>
    /// Specifies installer settings.
    /// </summary>
    public class InstallerSettingsDataModel
    {
        /// <summary>
        /// Specifies whether an email field is shown in the ui.
        /// </summary>
        public bool IsEmail { get; set; }

        /// <summary>
        /// Specifies whether a plugin selection is shown in the ui.
        /// </summary>
        public bool IsPlugin { get; set; }

        /// <summary>
        /// Specifies whether a installer ui is shown with Chinese language.
        /// </summary>
        public bool IsChinese { get; set; }

        /// <summary>
        /// Specifies whether the installer is a test version.
        /// </summary>
        public bool IsBetaTest { get; set; }
    }
}
