using Installer.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;

namespace Installer.DataModels
{
    /// <summary>
    /// IsInstalled looks only at UninstallSubKeyNameList. Entries in UfhArpValueNameList alone do
    /// not mark a legacy install.
    /// </summary>
    public class RegistryLegacyDataModel
    {
        /// <summary>
        /// Represents a list of legacy UninstallSubKeyName used for detecting that Aurora/Luminar was installed.
        /// </summary>
        public List<string> UninstallSubKeyNameList { get; set; }

        /// <summary>
        /// Represents a list of legacy ArpValueName (registry entry) used for detecting that Aurora/Luminar was installed.
        /// </summary>
        public List<string> UfhArpValueNameList { get; set; }

        /// <summary>
        /// Specifies whether there are any legacy app registry info or not.
        /// </summary>
        public bool IsInstalled => UninstallSubKeyNameList.Count > 0;

        /// <summary>
        /// Both lists start empty, so IsInstalled is false and Count never meets a null list unless
        /// one is replaced.
        /// </summary>
        public RegistryLegacyDataModel()
        {
            UninstallSubKeyNameList = new List<string>();
            UfhArpValueNameList = new List<string>();
        }
    }

    public class RegistryDataModel
    {
        /// <summary>
        /// Represents legacy app registry information.
        /// </summary>
        public RegistryLegacyDataModel Legacy { get; set; }

        /// <summary>
        /// Specifies whether the app is installed or not.
        /// </summary>
        public bool IsInstalled { get; set; }

        /// <summary>
        /// Specifies whether the installer is embedded inside of the app or not.
        /// </summary>
        public bool IsEmbeddedInstaller { get; set; }

        /// <summary>
        /// Represents installed version of the app.
        /// </summary>
        public Version InstalledVersion { get; set; }

        /// <summary>
        /// Represents .Net Framework version.
        /// </summary>
        public Version FrameworkVersion { get; set; }

        /// <summary>
        /// Represents the installer version.
        /// </summary>
        public Version InstallerVersion { get; set; }

        /// <summary>
        /// RegistryKey is disposable, and this model never closes it. Whoever opens the key must
        /// dispose it.
        /// </summary>
        public RegistryKey UninstallKey { get; set; }

        public string ApplicationName { get; set; }

        public string ManufacturerName { get; set; }

        /// <summary>
        /// It is used for Setting DefaultIcon registry key.
        /// </summary>
        public string[] Extensions { get; set; }

        /// <summary>
        /// It is used for Setting DefaultIcon registry key.
        /// </summary>
        public List<CustomFileAssotiationInfo> CustomFileAssotiations { get; set; }

        public string InstallFolderPath { get; set; }

        public string UninstallerFolderPath { get; set; }

        public string IconsFolderPath { get; set; }

        public long EstimatedSize { get; set; }

        public string HelpLink { get; set; }

        public string URLInfoAbout { get; set; }

        public string URLUpdateInfo { get; set; }

        /// <summary>
        /// Extensions and CustomFileAssotiations start empty so callers can iterate them without
        /// null checks. Versions, paths and names stay null until they are set.
        /// </summary>
        public RegistryDataModel()
        {
            Legacy = new RegistryLegacyDataModel();
            Extensions = new string[] { };
            CustomFileAssotiations = new List<CustomFileAssotiationInfo>();
        }

        /// <summary>
        /// InstallFolderPath and ApplicationName must both be set first, because Path.Combine
        /// throws on a null argument.
        /// </summary>
        public string GetInstalledExePath()
        {
            return Path.Combine(InstallFolderPath, ProcessHelper.ToExeName(ApplicationName));
        }
    }
}
