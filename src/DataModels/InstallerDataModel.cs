using System;

namespace Installer.DataModels
{
    /// <summary>
    /// Runtime state shared across the installer: folder paths, analytics client ids, the installer
    /// version and location, and nested custom data and settings.
    /// </summary>
    public class InstallerDataModel
    {
        /// <summary>
        /// Specifies the application data folder path: %ProgramData%\%AppName%.
        /// </summary>
        public string AppDataFolderPath { get; set; }

        /// <summary>
        /// Specifies the uninstaller gui folder path.
        /// </summary>
        public string UninstallerFolderPath { get; set; }

        /// <summary>
        /// Specifies the icons folder path.
        /// </summary>
        public string IconsFolderPath { get; set; }

        /// <summary>
        /// Specifies the temporary folder path.
        /// </summary>
        public string TempFolderPath { get; set; }

        /// <summary>
        /// Specifies the log folder path.
        /// </summary>
        public string LogFolderPath { get; set; }

        /// <summary>
        /// Specifies a Google analytics client id.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Specifies a Google analytics client id for the installer.
        /// </summary>
        public string InstallerClientId { get; set; }

        /// <summary>
        /// Specifies the installer running path.
        /// </summary>
        public string InstallerRunningPath { get; set; }

        /// <summary>
        /// Specifies the installer version.
        /// </summary>
        public Version InstallerVersion { get; set; }

        /// <summary>
        /// Specifies whether the installer is embedded inside of the app or not.
        /// </summary>
        public bool IsEmbeddedInstaller { get; set; }

        /// <summary>
        /// Specifies custom installer data.
        /// </summary>
        public InstallerCustomDataModel Custom { get; set; }

        /// <summary>
        /// Specifies installer settings.
        /// </summary>
        public InstallerSettingsDataModel Settings { get; set; }

        /// <summary>
        /// Custom and Settings are created up front, so they are never null unless replaced. The
        /// path, id and version properties stay null until they are assigned.
        /// </summary>
        public InstallerDataModel()
        {
            Custom = new InstallerCustomDataModel();
            Settings = new InstallerSettingsDataModel();
        }
    }
}
