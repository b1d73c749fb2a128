/*
 * Maps the app's install state to keys under HKEY_LOCAL_MACHINE. GetRegistryDataModel reads the
 * uninstall entry into a RegistryDataModel, with defaults where the entry is absent, and lists the
 * other uninstall entries that belong to this app or its legacy name. Write stores the model back,
 * sets the icon of each extension and deletes those legacy entries, while Remove deletes the entry
 * and the icon keys. IsNetFrameworkInstalled and the application path methods stand apart from the
 * model.
 */
using Installer.Constants;
using Installer.DataModels;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;

namespace Installer.Helpers
{
    /// <summary>
    /// Reads and writes the app's uninstall entry, its file icons, the legacy entries and the .Net Framework state.
    /// </summary>
    public static class RegistryHelper
    {
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string ClassesKeyPath = @"SOFTWARE\Classes";
        private const string DefaultIconKeyName = "DefaultIcon";
        private const string NetFrameworkKeyPath = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        private const string ApplicationPathValueName = "ApplicationPath";

        /// <summary>
        /// The lowest Release value of each .Net Framework 4.5+ version.
        /// </summary>
        private static readonly (Version Version, int Release)[] _netFrameworkReleases =
        {
            (new Version(4, 5), 378389), (new Version(4, 5, 1), 378675), (new Version(4, 5, 2), 379893),
            (new Version(4, 6), 393295), (new Version(4, 6, 1), 394254), (new Version(4, 6, 2), 394802),
            (new Version(4, 7), 460798), (new Version(4, 7, 1), 461308), (new Version(4, 7, 2), 461808),
            (new Version(4, 8), 528040), (new Version(4, 8, 1), 533320)
        };

        public static RegistryDataModel GetRegistryDataModel(InstallerCustomDataModel custom)
        {
            var data = new RegistryDataModel
            {
                ApplicationName = custom.ApplicationName,
                ManufacturerName = custom.ManufacturerName
            };

            // A missing entry means not installed and leaves the model's defaults in place; a
            // value that is missing or of another type reads as null.
            using (var key = Registry.LocalMachine.OpenSubKey(GetUninstallKeyPath(custom.ApplicationName)))
            {
                data.IsInstalled = key != null;
                if (key != null)
                {
                    data.InstalledVersion = ApplicationHelper.GetVersion(key.GetValue("DisplayVersion") as string);
                    data.FrameworkVersion = ApplicationHelper.GetVersion(key.GetValue("FrameworkVersion") as string);
                    data.InstallerVersion = ApplicationHelper.GetVersion(key.GetValue("InstallerVersion") as string);
                    // True only when the stored value is the number 1; a missing value or 0 gives
                    // false.
                    data.IsEmbeddedInstaller = Equals(key.GetValue("IsEmbeddedInstaller"), 1);
                    data.InstallFolderPath = key.GetValue("InstallLocation") as string;
                    data.UninstallerFolderPath = key.GetValue("UninstallerFolderPath") as string;
                    data.IconsFolderPath = key.GetValue("IconsFolderPath") as string;
                    // The stored extension list replaces the model's list only when it is present
                    // as a multi-string.
                    data.Extensions = key.GetValue("Extensions") as string[] ?? data.Extensions;
                }
            }

            // With no stored install location, the default is the Program Files folder, then the
            // manufacturer, then the app name.
            data.InstallFolderPath = data.InstallFolderPath
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), custom.ManufacturerName, custom.ApplicationName);

            using (var uninstallKey = Registry.LocalMachine.OpenSubKey(UninstallKeyPath))
            {
                // Legacy entries are the other subkeys of Uninstall whose display name equals the
                // app name or the legacy name, compared case-sensitively. The subkey named like
                // the app, in any case, is the current entry and is left out. E.g. with app Foo, a
                // subkey named by a guid that shows Foo is listed, but the subkey Foo is not. An
                // empty legacy name never matches, as IsLegacyEntry rejects empty display names.
                var appNames = new[] { custom.ApplicationName, custom.LegacyCustomApplicationName };
                // With no Uninstall key the list is empty.
                data.Legacy.UninstallSubKeyNameList = (uninstallKey?.GetSubKeyNames() ?? new string[] { })
                    .Where(name => !string.Equals(name, custom.ApplicationName, StringComparison.OrdinalIgnoreCase) && IsLegacyEntry(uninstallKey, name, appNames))
                    .ToList();
            }

            return data;
        }

        /// <summary>
        /// Writes the uninstall entry and the extensions' icons, and removes the legacy uninstall entries.
        /// </summary>
        public static void Write(RegistryDataModel data)
        {
            // The uninstall and modify commands run the installer copy kept in the uninstaller
            // folder, with its path quoted and the command line key appended.
            string installerPath = ExternalFileInfo.GetFilePath(data.UninstallerFolderPath, Enums.ExternalFilesEnum.Installer);
            using (var key = Registry.LocalMachine.CreateSubKey(GetUninstallKeyPath(data.ApplicationName)))
            {
                key.SetValue("DisplayName", data.ApplicationName);
                key.SetValue("Publisher", data.ManufacturerName);
                // InstalledVersion, UninstallerFolderPath, IconsFolderPath and Extensions must be
                // set, since ToString and SetValue do not take null here.
                key.SetValue("DisplayVersion", data.InstalledVersion.ToString());
                key.SetValue("DisplayIcon", data.GetInstalledExePath());
                key.SetValue("InstallLocation", data.InstallFolderPath);
                key.SetValue("UninstallString", $"\"{installerPath}\" {CommandlineKeys.Uninstall}");
                key.SetValue("ModifyPath", $"\"{installerPath}\" {CommandlineKeys.Modify}");
                // The size is stored in kilobytes: 10,485,760 bytes are written as 10240.
                key.SetValue("EstimatedSize", (int)(data.EstimatedSize / 1024), RegistryValueKind.DWord);
                key.SetValue("HelpLink", data.HelpLink ?? string.Empty);
                key.SetValue("URLInfoAbout", data.URLInfoAbout ?? string.Empty);
                key.SetValue("URLUpdateInfo", data.URLUpdateInfo ?? string.Empty);
                key.SetValue("FrameworkVersion", data.FrameworkVersion?.ToString() ?? string.Empty);
                key.SetValue("InstallerVersion", data.InstallerVersion?.ToString() ?? string.Empty);
                // Stored as the number 1 or 0, which is what GetRegistryDataModel compares
                // against.
                key.SetValue("IsEmbeddedInstaller", data.IsEmbeddedInstaller ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("UninstallerFolderPath", data.UninstallerFolderPath);
                key.SetValue("IconsFolderPath", data.IconsFolderPath);
                key.SetValue("Extensions", data.Extensions, RegistryValueKind.MultiString);
            }

            foreach (var extension in data.Extensions)
            {
                using (var key = Registry.LocalMachine.CreateSubKey(GetDefaultIconKeyPath(extension)))
                {
                    // The default value of the DefaultIcon key points to an icon named after the
                    // extension without its dot: .ext gives ext.ico in the icons folder.
                    key.SetValue(string.Empty, Path.Combine(data.IconsFolderPath, extension.TrimStart('.') + ".ico"));
                }
            }

            // Legacy entries are deleted only after the new entry is written; the false argument
            // makes a missing key no error.
            foreach (var legacySubKeyName in data.Legacy.UninstallSubKeyNameList)
            {
                Registry.LocalMachine.DeleteSubKeyTree(GetUninstallKeyPath(legacySubKeyName), false);
            }
        }

        /// <summary>
        /// Removes all that Write put in the registry.
        /// </summary>
        public static void Remove(RegistryDataModel data)
        {
            // Only the DefaultIcon subkey of each extension is deleted, and the extension key
            // itself stays; missing keys raise no error.
            Registry.LocalMachine.DeleteSubKeyTree(GetUninstallKeyPath(data.ApplicationName), false);
            foreach (var extension in data.Extensions)
            {
                Registry.LocalMachine.DeleteSubKeyTree(GetDefaultIconKeyPath(extension), false);
            }
        }

        /// <summary>
        /// Returns whether the .Net Framework of that version, or a later one, is installed.
        /// </summary>
        public static bool IsNetFrameworkInstalled(Version version)
        {
            // No required version means nothing is needed, so it counts as installed.
            if (version == null)
            {
                return true;
            }

            using (var key = Registry.LocalMachine.OpenSubKey(NetFrameworkKeyPath))
            {
                if (key == null)
                {
                    return false;
                }

                // The required Release is the highest table entry whose version is not above the
                // one asked for. For example, 4.7.2 needs 461808, and 4.6.5 falls back to 394802.
                // A version below 4.5 needs 0, so any Release passes once the key exists. A
                // Release value that is missing or not a number reads as 0.
                int requiredRelease = _netFrameworkReleases.Where(release => release.Version <= version).Select(release => release.Release).DefaultIfEmpty(0).Max();
                return (key.GetValue("Release") as int? ?? 0) >= requiredRelease;
            }
        }

        /// <summary>
        /// Returns the exe path of an app the manufacturer registered, or null.
        /// </summary>
        public static string GetApplicationPath(string manufacturerName, string appName)
        {
            // Reads the ApplicationPath value of SOFTWARE\manufacturer\app; a missing key or a
            // value that is not text gives null.
            using (var key = Registry.LocalMachine.OpenSubKey(GetApplicationKeyPath(manufacturerName, appName)))
            {
                return key?.GetValue(ApplicationPathValueName) as string;
            }
        }

        public static void RemoveApplicationPath(string manufacturerName, string appName)
        {
            // Deletes the whole key with every value and subkey in it, not only ApplicationPath; a
            // missing key is no error.
            Registry.LocalMachine.DeleteSubKeyTree(GetApplicationKeyPath(manufacturerName, appName), false);
        }

        private static bool IsLegacyEntry(RegistryKey uninstallKey, string subKeyName, string[] appNames)
        {
            // A subkey that cannot be opened counts as not legacy.
            using (var key = uninstallKey.OpenSubKey(subKeyName))
            {
                var displayName = key?.GetValue("DisplayName") as string;
                return !string.IsNullOrEmpty(displayName) && appNames.Contains(displayName);
            }
        }

        private static string GetUninstallKeyPath(string appName)
        {
            return $@"{UninstallKeyPath}\{appName}";
        }

        private static string GetDefaultIconKeyPath(string extension)
        {
            return $@"{ClassesKeyPath}\{extension}\{DefaultIconKeyName}";
        }

        private static string GetApplicationKeyPath(string manufacturerName, string appName)
        {
            return $@"SOFTWARE\{manufacturerName}\{appName}";
        }
    }
}
