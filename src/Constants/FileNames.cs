namespace Installer.Constants
{
    /// <summary>
    /// Represents data file names.
    /// </summary>
		public class FileNames
    {
        /// <summary>
        /// (legacy) Represents GA settings file name.
        /// </summary>
        public const string AnalyticsClientId = "id.dat";

        /// <summary>
        /// Represents setup subfolder name since it is containing installer resources.
        /// </summary>
        public const string SetupFolder = "Setup";

        /// <summary>
        /// Represents temporary subfolder name of the setup folder.
        /// </summary>
        public const string TempFolder = "Temp";

        /// <summary>
        /// Represents the installer file name.
        /// </summary>
        public const string Installer = "Installer.exe";

        /// <summary>
        /// Represents the AppInstallInfo file name.
        /// </summary>
        public const string AppInstallInfoXml = "AppInstallInfo.xml";

        /// <summary>
        /// Represents the InstallerInfo file name.
        /// </summary>
        public const string InstallerInfoXml = "InstallerInfo.xml";

        /// <summary>
        /// Represents the Description file name.
        /// </summary>
        public const string DescriptionTxt = "Description.txt";

        /// <summary>
        /// Represents the Framework archive file name.
        /// </summary>
        public const string FrameworkZip = "Framework.zip";

        /// <summary>
        /// Represents the Framework subfolder name.
        /// </summary>
        public const string FrameworkFolder = "Framework";

        /// <summary>
        /// Represents the Redistributables archive file name.
        /// </summary>
        public const string RedistributablesZip = "Redistributables.zip";

        /// <summary>
        /// Represents the Redistributables subfolder name.
        /// </summary>
        public const string RedistributablesFolder = "Redistributables";

        /// <summary>
        /// Represents the Data archive file name.
        /// </summary>
        public const string DataZip = "Data.zip";

        /// <summary>
        /// Represents the Icons subfolder name.
        /// </summary>
        public const string Icons = "Icons";
    }
}
