/*
 * Drives the registry, file system, download, zip and process helpers directly against
 * HKEY_LOCAL_MACHINE and a temp root. The tests cover repair, uninstall, legacy detection and
 * restart arguments. WriteInstalled records an install the way RegistryHelper.Write stores it, and
 * the tests read it back through GetRegistryDataModel. Dispose removes that registry data, the
 * manufacturer key and the temp root.
 */
using Installer.Constants;
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Repair, uninstall, legacy removal and the installer's restarts, through the helpers InstallerModel calls.
    /// </summary>
    public class RepairUninstallTests : IDisposable
    {
        /// <summary>
        /// Ends in a backslash so an app name or a GUID subkey name can be appended directly.
        /// </summary>
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        private readonly string _root = TestSupport.NewFolder("RepairUninstallTests");
        /// <summary>
        /// Random suffixes on all three names keep each test's keys apart from a real install and
        /// from other tests; the extension drives the file association entries that uninstall must
        /// remove.
        /// </summary>
        private readonly InstallerCustomDataModel _custom = new InstallerCustomDataModel
        {
            ApplicationName = "UninstallTest" + Guid.NewGuid().ToString("N"),
            ManufacturerName = "Maker" + Guid.NewGuid().ToString("N"),
            LegacyCustomApplicationName = "Legacy" + Guid.NewGuid().ToString("N"),
            Extensions = new[] { ".uninstalltest" }
        };

        private string UninstallerFolder => Path.Combine(_root, FileNames.SetupFolder);

        private RegistryDataModel WriteInstalled()
        {
            // Starts from what the registry holds for these names, then fills in the paths and
            // version an install would record, 2.0 here.
            var data = RegistryHelper.GetRegistryDataModel(_custom);
            data.InstallFolderPath = Directory.CreateDirectory(Path.Combine(_root, "Install")).FullName;
            data.InstalledVersion = new Version(2, 0);
            data.UninstallerFolderPath = UninstallerFolder;
            data.IconsFolderPath = Path.Combine(_root, FileNames.Icons);
            data.Extensions = _custom.Extensions;
            RegistryHelper.Write(data);
            return data;
        }

        [Fact]
        public void RepairTakesTheKeptCopies()
        {
            Directory.CreateDirectory(UninstallerFolder);
            File.WriteAllBytes(Path.Combine(UninstallerFolder, FileNames.DataZip), TestSupport.Zip(new Dictionary<string, string> { { "App.exe", "app" } }));
            var installerInfo = new InstallerInfo { Version = "1.0", InstallerUrl = "http://127.0.0.1/Installer.exe", InstallerFastUrl = "http://127.0.0.1/Installer.exe" };
            var temp = Path.Combine(UninstallerFolder, FileNames.TempFolder);
            var install = Path.Combine(_root, "Install");

            // With the final true, the data source is the zip kept in the uninstaller folder
            // rather than a URL, so no server runs for this test.
            var data = new ExternalFileInfo(ExternalFilesEnum.Data, null, installerInfo, temp, install, UninstallerFolder, true);
            Assert.Equal(Path.Combine(UninstallerFolder, FileNames.DataZip), data.SourceUrl);
            // The content-length, download and extract helpers must accept that plain file path as
            // they would a URL, and the downloaded copy must match the reported length.
            Assert.True(WebHelper.TryGetContentLengthFromUrl(data.SourceUrl, out long length, out _));
            Assert.Null(TestSupport.Download(data.SourceUrl, data.DownloadFilePath));
            Assert.Equal(length, new FileInfo(data.DownloadFilePath).Length);
            Assert.Null(TestSupport.Extract(data.DownloadFilePath, data.ExtractFolderPath));
            // ExtractFolderPath resolves to the install folder, so the zip's App.exe appears
            // there.
            Assert.Equal("app", File.ReadAllText(Path.Combine(install, "App.exe")));

            // The installer itself is still taken from its URL under the same flag.
            Assert.Equal(installerInfo.InstallerUrl, ExternalFileInfo.GetSourceUrl(ExternalFilesEnum.Installer, null, installerInfo, UninstallerFolder, true));
        }

        [Fact]
        public void UninstallRemovesAllThatInstallWrote()
        {
            var installed = WriteInstalled();
            using (var key = Registry.LocalMachine.OpenSubKey(UninstallKeyPath + _custom.ApplicationName))
            {
                // The uninstall entry runs the kept installer copy, its path quoted, followed by
                // the uninstall key.
                Assert.Equal($"\"{Path.Combine(UninstallerFolder, FileNames.Installer)}\" {CommandlineKeys.Uninstall}", key.GetValue("UninstallString"));
            }

            var data = RegistryHelper.GetRegistryDataModel(_custom);
            Assert.Equal(installed.InstallFolderPath, data.InstallFolderPath);
            FileSystemHelper.RemoveDirectory(data.InstallFolderPath);
            RegistryHelper.Remove(data);

            Assert.False(Directory.Exists(installed.InstallFolderPath));
            Assert.False(RegistryHelper.GetRegistryDataModel(_custom).IsInstalled);
            // Removal also deletes the DefaultIcon class key for the recorded extension.
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\.uninstalltest\DefaultIcon"));
        }

        [Fact]
        public void LegacyAppIsFoundAndRemovedOnInstall()
        {
            // Legacy entries are found by DisplayName under an uninstall subkey, here a GUID-style
            // name, not by the key name.
            var legacySubKeyName = "{" + Guid.NewGuid() + "}";
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKeyPath + legacySubKeyName))
            {
                key.SetValue("DisplayName", _custom.LegacyCustomApplicationName);
            }
            using (var key = Registry.LocalMachine.CreateSubKey($@"SOFTWARE\{_custom.ManufacturerName}\{_custom.LegacyCustomApplicationName}"))
            {
                key.SetValue("ApplicationPath", @"C:\Legacy\Legacy.exe");
            }

            var legacy = RegistryHelper.GetRegistryDataModel(_custom).Legacy;
            Assert.True(legacy.IsInstalled);
            Assert.Equal(new[] { legacySubKeyName }, legacy.UninstallSubKeyNameList);
            Assert.Equal(@"C:\Legacy\Legacy.exe", RegistryHelper.GetApplicationPath(_custom.ManufacturerName, _custom.LegacyCustomApplicationName));

            RegistryHelper.RemoveApplicationPath(_custom.ManufacturerName, _custom.LegacyCustomApplicationName);
            // After the application path is removed and the new install written, the legacy entry
            // no longer counts as installed.
            WriteInstalled();
            Assert.Null(RegistryHelper.GetApplicationPath(_custom.ManufacturerName, _custom.LegacyCustomApplicationName));
            Assert.False(RegistryHelper.GetRegistryDataModel(_custom).Legacy.IsInstalled);
        }

        [Fact]
        public void RestartsKeepTheirArguments()
        {
            Assert.Equal("/repair /localurls", ProcessHelper.GetArgsString(CommandlineKeys.Repair, CommandlineKeys.LocalUrls));
            // Arguments are joined with spaces, and one containing a space is wrapped in quotes.
            Assert.Equal("/selfupdated \"C:\\My Folder\"", ProcessHelper.GetArgsString(new List<string> { CommandlineKeys.SelfUpdated, "C:\\My Folder" }));

            Assert.True(ProcessHelper.IsRunFromTemp(Path.GetDirectoryName(ProcessHelper.GetCurrentProcessPath())));
            // _root sits under the system temp path yet must not count, so the check is more than
            // a prefix test on that path.
            Assert.False(ProcessHelper.IsRunFromTemp(_root));
        }

        public void Dispose()
        {
            RegistryHelper.Remove(RegistryHelper.GetRegistryDataModel(_custom));
            // Passing false keeps this from throwing when a test never created the manufacturer
            // key.
            Registry.LocalMachine.DeleteSubKeyTree($@"SOFTWARE\{_custom.ManufacturerName}", false);
            Directory.Delete(_root, true);
        }
    }
}
