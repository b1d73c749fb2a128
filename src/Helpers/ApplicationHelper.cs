/*
 * Keeps the installer's shared state in static properties that the other helpers read: Data,
 * Startup and InstallConfig. InitStartup fills Startup from the command line. InitData loads the
 * embedded xml into Data and UrlHelper.Urls, derives the folders from the app name, reads the
 * analytics client id and then loads the install settings. InitData must run before anything that
 * logs, sends analytics or reads the folders.
 */
using Installer.Constants;
using Installer.DataModels;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Installer.Helpers
{
    /// <summary>
    /// Holds the installer's data, its startup options and its install settings.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// Represents the installer's own data file, embedded in the exe.
        /// </summary>
        public const string InstallerConfigResourceName = "InstallerConfig.xml";

        public static InstallerDataModel Data { get; set; } = new InstallerDataModel();

        public static InstallerStartupDataModel Startup { get; set; } = new InstallerStartupDataModel();

        public static InstallSettings InstallConfig { get; set; }

        /// <summary>
        /// Returns the version the text holds, or null when it holds none.
        /// </summary>
        public static Version GetVersion(string version)
        {
            // Version.TryParse needs at least a major and a minor part: "1.2.3" gives 1.2.3, while
            // "1", an empty text or null give null.
            return Version.TryParse(version, out Version result) ? result : null;
        }

        /// <summary>
        /// Reads the command line keys into Startup.
        /// </summary>
        public static void InitStartup(string[] args)
        {
            // Keys match whole arguments, in any order and case; an absent key leaves its flag
            // false, and each call replaces Startup entirely.
            bool HasKey(string key) => args.Contains(key, StringComparer.OrdinalIgnoreCase);
            Startup = new InstallerStartupDataModel
            {
                IsModify = HasKey(CommandlineKeys.Modify),
                IsRepair = HasKey(CommandlineKeys.Repair),
                IsUpdate = HasKey(CommandlineKeys.Update),
                IsUninstall = HasKey(CommandlineKeys.Uninstall),
                IsSelfUpdated = HasKey(CommandlineKeys.SelfUpdated),
                IsLocalUrls = HasKey(CommandlineKeys.LocalUrls)
            };
        }

        /// <summary>
        /// Fills Data, UrlHelper.Urls and InstallConfig from the data file and the machine.
        /// </summary>
        public static void InitData()
        {
            InstallerConfigDataModel config;
            using (var stream = ResourceHelper.GetEmbeddedResourceStream(InstallerConfigResourceName))
            {
                config = (InstallerConfigDataModel)new XmlSerializer(typeof(InstallerConfigDataModel)).Deserialize(stream);
            }

            // Custom must be set before the folder paths, since they are built from
            // Custom.ApplicationName.
            Data.Custom = config.Custom;
            Data.Settings = config.Settings;
            UrlHelper.Urls = config.Urls;

            // Every other folder sits under the app's folder in the shared program data folder;
            // logs go straight into that folder.
            Data.AppDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Data.Custom.ApplicationName);
            Data.UninstallerFolderPath = Path.Combine(Data.AppDataFolderPath, FileNames.SetupFolder);
            Data.TempFolderPath = Path.Combine(Data.UninstallerFolderPath, FileNames.TempFolder);
            Data.IconsFolderPath = Path.Combine(Data.AppDataFolderPath, FileNames.Icons);
            Data.LogFolderPath = Data.AppDataFolderPath;

            string clientIdPath = Path.Combine(Data.AppDataFolderPath, FileNames.AnalyticsClientId);
            // The id stored by an earlier run is reused, trimmed. With no file, ClientId stays
            // null and InstallerClientId gets a fresh guid on every run.
            Data.ClientId = File.Exists(clientIdPath) ? File.ReadAllText(clientIdPath).Trim() : null;
            Data.InstallerClientId = Data.ClientId ?? Guid.NewGuid().ToString();

            Data.InstallerRunningPath = ProcessHelper.GetCurrentProcessPath();
            Data.InstallerVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // The installer counts as embedded when the data zip is packed into its own exe.
            Data.IsEmbeddedInstaller = ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.DataZipResourceName, out _);

            // Settings are loaded last, from the app data folder set above.
            InstallConfig = new InstallSettings(Data.AppDataFolderPath);
            InstallConfig.Load();
        }
    }
}
