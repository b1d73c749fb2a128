/*
 * Finds an Adobe host application's install folders in HKLM and copies the app's plug-in files
 * into them or deletes them. GetRegistryHostFolders is the only source of registry folders:
 * IsAppDetected, GetHostFolder (used by CanInstall and Install) and Uninstall all call it, and it
 * reads the registry and disk again on every call. For installs, a CustomAppPath entered by the
 * user replaces the registry lookup; for uninstalls, it is added to the registry folders.
 * Subclasses pass the product name, and may override Install and Uninstall while reusing
 * GetSourceFolder, CopyFolder and DeleteFolder.
 */
using Installer.Helpers;
using Installer.Interfaces;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Installer.Plugins
{
    /// <summary>
    /// An Adobe host application found through HKLM\SOFTWARE\Adobe\&lt;Product&gt;\&lt;version&gt;\ApplicationPath
    /// or the user's CustomAppPath. By default the plug-in goes into &lt;host&gt;\Plug-ins\&lt;applicationName&gt;\.
    /// </summary>
    public abstract class AdobePlugin : IPlugin
    {
        /// <summary>
        /// The product name is appended directly to this key, so the trailing backslash is
        /// required; "Photoshop" gives SOFTWARE\Adobe\Photoshop, whose subkeys are each read as a
        /// version.
        /// </summary>
        private const string AdobeRegistryKey = @"SOFTWARE\Adobe\";
        private const string ApplicationPathValue = "ApplicationPath";
        /// <summary>
        /// The host folder is spelled with a hyphen, while the source folder in the app's install
        /// folder is not; the two names must not be swapped.
        /// </summary>
        private const string HostPluginsFolder = "Plug-ins";
        private const string SourcePluginsFolder = "Plugins";

        private readonly string _productName;

        protected AdobePlugin(PluginEnum id, string displayName, string productName, string applicationName)
        {
            Id = id;
            DisplayName = displayName;
            _productName = productName;
            ApplicationName = applicationName;
            // _productName must already be set here, because IsAppDetected builds its registry key
            // from it. The selection is computed once, so a later CustomAppPath entry does not
            // select the plugin by itself.
            SelectedForInstall = IsAppDetected;
        }

        public PluginEnum Id { get; }
        public string DisplayName { get; }
        public string IconPath => "pack://application:,,,/Resources/PluginIcon.png";
        public string CustomAppPath { get; set; }
        public bool SelectedForInstall { get; set; }

        /// <summary>
        /// True when the host's install folder was found in the registry.
        /// </summary>
        public bool IsAppDetected => GetRegistryHostFolders().Any();

        /// <summary>
        /// Names the folder created under the host's Plug-ins folder; Lightroom also writes it into
        /// the .lua files.
        /// </summary>
        protected string ApplicationName { get; }

        /// <summary>
        /// True when a host folder (CustomAppPath or registry) exists on disk.
        /// </summary>
        public bool CanInstall()
        {
            // If CustomAppPath is set but missing on disk, this is false even when the registry
            // lists a host, because GetHostFolder does not fall back to the registry.
            return GetHostFolder() != null;
        }

        /// <summary>
        /// Copies &lt;install folder&gt;\Plugins\&lt;Id&gt;\ into &lt;host&gt;\Plug-ins\&lt;applicationName&gt;\.
        /// </summary>
        public virtual void Install(string installedAppExePath)
        {
            // The host folder is looked up again here instead of reusing the result of CanInstall.
            var hostFolder = GetHostFolder() ?? throw new InvalidOperationException(DisplayName + " is not found");
            // With host C:\Host and ApplicationName "My App", the destination is
            // C:\Host\Plug-ins\My App.
            var destination = Path.Combine(hostFolder, HostPluginsFolder, ApplicationName);
            // When several versions are registered, only the first host folder receives the
            // plug-in, while Uninstall removes it from all of them.
            CopyFolder(GetSourceFolder(installedAppExePath), destination);
            LogHelper.Debug($"{DisplayName} plugin installed into {destination}");
        }

        /// <summary>
        /// Deletes &lt;host&gt;\Plug-ins\&lt;applicationName&gt;\ in every host folder found. Does not need the install folder.
        /// </summary>
        public virtual void Uninstall(string installedAppExePath)
        {
            // GetRegistryHostFolders builds a new list on each call, so adding CustomAppPath to it
            // does not affect other callers.
            var hostFolders = GetRegistryHostFolders();
            if (!String.IsNullOrEmpty(CustomAppPath))
            {
                // The path is added without an existence check, and it may repeat a registry
                // folder; DeleteFolder checks existence, so a missing or repeated folder is
                // harmless.
                hostFolders.Add(CustomAppPath);
            }

            foreach (var hostFolder in hostFolders)
            {
                DeleteFolder(Path.Combine(hostFolder, HostPluginsFolder, ApplicationName));
            }
        }

        /// <summary>
        /// The installed app's plug-in files: &lt;folder of installedAppExePath&gt;\Plugins\&lt;Id&gt;\.
        /// </summary>
        protected string GetSourceFolder(string installedAppExePath)
        {
            // With installedAppExePath C:\Apps\Tool\tool.exe and Id Photoshop, this gives
            // C:\Apps\Tool\Plugins\Photoshop. The enum member name is the folder name.
            return Path.Combine(Path.GetDirectoryName(installedAppExePath), SourcePluginsFolder, Id.ToString());
        }

        /// <summary>
        /// CustomAppPath when set, otherwise the first registry host folder; null when it does not exist.
        /// </summary>
        protected string GetHostFolder()
        {
            if (!String.IsNullOrEmpty(CustomAppPath))
            {
                return Directory.Exists(CustomAppPath) ? CustomAppPath : null;
            }

            // This is the first existing folder, in the order the registry returns the version
            // subkeys, or null when there is none.
            return GetRegistryHostFolders().FirstOrDefault();
        }

        /// <summary>
        /// Copies the folder's files recursively and returns the paths written.
        /// </summary>
        protected static List<string> CopyFolder(string source, string destination)
        {
            var written = new List<string>();
            // Every file under the source is copied, subfolders included. An empty source writes
            // nothing and does not create the destination.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // The source prefix is cut off, and a leading separator is trimmed whether or not
                // source ends with one. For example, source C:\S and file C:\S\sub\a.dll give
                // destination\sub\a.dll.
                var target = Path.Combine(destination, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // Existing files are overwritten. Files in the destination that are not in the
                // source stay.
                File.Copy(file, target, true);
                written.Add(target);
            }

            // LightroomPlugin uses this list to find the copied .lua files.
            return written;
        }

        protected static void DeleteFolder(string path)
        {
            if (Directory.Exists(path))
            {
                // Deletes recursively, so every file the user put in the plug-in folder is removed
                // as well.
                Directory.Delete(path, true);
                LogHelper.Debug("Plugin removed from " + path);
            }
        }

        private List<string> GetRegistryHostFolders()
        {
            var folders = new List<string>();
            try
            {
                // On a 64-bit OS the 64-bit view is opened, so a 32-bit process still sees 64-bit
                // host keys.
                var view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default;
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var productKey = baseKey.OpenSubKey(AdobeRegistryKey + _productName))
                {
                    // A missing product key gives an empty array and no folders, not an exception.
                    foreach (var version in productKey?.GetSubKeyNames() ?? new string[0])
                    {
                        using (var versionKey = productKey.OpenSubKey(version))
                        {
                            // A missing or non-string value becomes null through the as cast and
                            // is skipped.
                            var path = versionKey?.GetValue(ApplicationPathValue) as string;
                            // Only folders that exist are kept, so registry entries for removed
                            // installs are ignored.
                            if (!String.IsNullOrEmpty(path) && Directory.Exists(path))
                            {
                                folders.Add(path);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any registry error is logged, and the folders collected so far are returned, so
                // detection reports nothing found instead of throwing.
                LogHelper.Error($"{DisplayName} registry read error " + ex.Message);
            }

            return folders;
        }
    }
}
