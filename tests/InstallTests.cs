/*
 * Exercises install and update against a local TestServer and the real registry. Each test serves
 * AppInstallInfo and InstallerInfo xml plus zips, then calls the helpers in the order
 * InstallerModel does: read info, walk the external files, download, extract, run dependency
 * installers, write the registry and read it back. A new GUID in the app name keeps registry keys
 * apart between runs. Dispose removes those keys and restores the Framework Release value saved at
 * construction. The tests write under HKEY_LOCAL_MACHINE and need the rights to do so.
 */
using Installer.Constants;
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Install and update from the web server, through the helpers in the order InstallerModel calls them.
    /// </summary>
    public class InstallTests : IDisposable
    {
        /// <summary>
        /// The tests set the Release value under this key to steer
        /// RegistryHelper.IsNetFrameworkInstalled.
        /// </summary>
        private const string NetFrameworkKeyPath = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";

        private readonly TestServer _server = new TestServer();
        private readonly string _root = TestSupport.NewFolder("InstallTests");
        private readonly InstallerCustomDataModel _custom = new InstallerCustomDataModel
        {
            ApplicationName = "InstallTest" + Guid.NewGuid().ToString("N"),
            ManufacturerName = "Maker",
            Extensions = new[] { ".installtest" }
        };
        /// <summary>
        /// Captured before any test changes it. It is null when the key or value is missing, and
        /// then Dispose deletes the value.
        /// </summary>
        private readonly object _frameworkRelease = Registry.LocalMachine.OpenSubKey(NetFrameworkKeyPath)?.GetValue("Release");

        /// <summary>
        /// Temp sits inside the uninstaller folder, so deleting _root clears both.
        /// </summary>
        private string Temp => Path.Combine(_root, "Setup", "Temp");
        private string InstallFolder => Path.Combine(_root, "Install");
        private string UninstallerFolder => Path.Combine(_root, "Setup");

        private AppInstallInfo NewAppInstallInfo(string version)
        {
            // Slow and fast urls live in separate server folders, so a test fails with 404 if the
            // wrong set is chosen.
            string Url(string kind, string fileName) => $"{_server.Url}{kind}/{fileName}";
            return new AppInstallInfo
            {
                Version = version,
                FrameworkVersion = "4.8",
                DescriptionUrl = _server.Url + FileNames.DescriptionTxt,
                InstallerInfoUrl = _server.Url + FileNames.InstallerInfoXml,
                FrameworkUrl = Url("slow", FileNames.FrameworkZip),
                FrameworkFastUrl = Url("fast", FileNames.FrameworkZip),
                RedistributablesUrl = Url("slow", FileNames.RedistributablesZip),
                RedistributablesFastUrl = Url("fast", FileNames.RedistributablesZip),
                DataUrl = Url("slow", FileNames.DataZip),
                DataFastUrl = Url("fast", FileNames.DataZip)
            };
        }

        private InstallerInfo NewInstallerInfo()
        {
            return new InstallerInfo { Version = "1.0.0.1", InstallerUrl = _server.Url + "slow/Installer.exe", InstallerFastUrl = _server.Url + "fast/Installer.exe" };
        }

        /// <summary>
        /// Uses XmlSerializer, the same serializer GetXmlData reads with, so the served bytes
        /// round-trip.
        /// </summary>
        private static byte[] Xml<T>(T data)
        {
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(stream, data);
                return stream.ToArray();
            }
        }

        private static void SetFrameworkRelease(object release)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(NetFrameworkKeyPath))
            {
                if (release == null)
                {
                    // The false argument means a missing value is not an error.
                    key.DeleteValue("Release", false);
                }
                else
                {
                    key.SetValue("Release", release, RegistryValueKind.DWord);
                }
            }
        }

        [Fact]
        public void InstallsFromTheServer()
        {
            UrlHelper.Urls.Installer.AppInstallInfo = _server.Url + FileNames.AppInstallInfoXml;
            _server.Files[FileNames.AppInstallInfoXml] = Xml(NewAppInstallInfo("2.0.0.1"));
            _server.Files[FileNames.InstallerInfoXml] = Xml(NewInstallerInfo());
            // The script writes its own arguments into args.txt beside itself, so the run can be
            // checked after the loop.
            _server.Files["fast/" + FileNames.RedistributablesZip] = TestSupport.Zip(new Dictionary<string, string>
            {
                { "vc/setup.exe", TestSupport.Script("echo \"$@\" > \"$(dirname \"$0\")/args.txt\"") }
            });
            // Data holds only <ApplicationName>.exe with the text "app", which GetInstalledExePath
            // must find.
            _server.Files["fast/" + FileNames.DataZip] = TestSupport.Zip(new Dictionary<string, string> { { _custom.ApplicationName + ".exe", "app" } });
            // This value must satisfy IsNetFrameworkInstalled for 4.8. The server holds no
            // Framework zip, so the loop would otherwise fail downloading one.
            SetFrameworkRelease(528040);

            var appInstallInfo = WebHelper.GetXmlData<AppInstallInfo>(UrlHelper.Urls.Installer.AppInstallInfo);
            Assert.True(appInstallInfo.IsValid());
            var installerInfo = WebHelper.GetXmlData<InstallerInfo>(appInstallInfo.InstallerInfoUrl);
            Assert.True(installerInfo.IsValid());
            var registryData = RegistryHelper.GetRegistryDataModel(_custom);
            // The GUID name guarantees no earlier install is found.
            Assert.False(registryData.IsInstalled);
            registryData.InstallFolderPath = InstallFolder;

            // True selects the fast urls, the only ones the server holds here.
            UrlHelper.Init(true);
            // GetNextFileId walks None, Framework, Redistributables, Data and back to None, which
            // ends the loop.
            for (var id = ExternalFileInfo.GetNextFileId(ExternalFilesEnum.None); id != ExternalFilesEnum.None; id = ExternalFileInfo.GetNextFileId(id))
            {
                if (id == ExternalFilesEnum.Framework && RegistryHelper.IsNetFrameworkInstalled(appInstallInfo.GetFrameworkVersion()))
                {
                    continue;
                }

                var file = new ExternalFileInfo(id, appInstallInfo, installerInfo, Temp, InstallFolder, UninstallerFolder, false);
                // The HEAD length must match the downloaded size, as it does for the progress
                // total.
                Assert.True(WebHelper.TryGetContentLengthFromUrl(file.SourceUrl, out long length, out _));
                Assert.Null(TestSupport.Download(file.SourceUrl, file.DownloadFilePath));
                Assert.Equal(length, new FileInfo(file.DownloadFilePath).Length);
                Assert.Null(TestSupport.Extract(file.DownloadFilePath, file.ExtractFolderPath));
                // For Data this list is empty (see FilesComeInOrderIntoTheirFolders), so only the
                // redistributable's setup.exe is run.
                file.InitFilesToInstall();
                foreach (var path in file.FilesToInstall)
                {
                    TestSupport.SetRunBit(path);
                    // True for Redistributables makes DependencyHelper pass
                    // CommandlineKeys.DependenciesArguments, which args.txt shows below.
                    Assert.Null(TestSupport.InstallDependency(new DependencyHelper(path, id == ExternalFilesEnum.Redistributables)));
                }
            }

            // Redistributables extract under Temp, while Data goes straight into InstallFolder.
            Assert.Equal(CommandlineKeys.DependenciesArguments, File.ReadAllText(Path.Combine(Temp, FileNames.RedistributablesFolder, "vc", "args.txt")).Trim());
            Assert.Equal("app", File.ReadAllText(registryData.GetInstalledExePath()));

            registryData.InstalledVersion = appInstallInfo.GetVersion();
            registryData.FrameworkVersion = appInstallInfo.GetFrameworkVersion();
            registryData.UninstallerFolderPath = UninstallerFolder;
            registryData.IconsFolderPath = Path.Combine(_root, FileNames.Icons);
            registryData.Extensions = _custom.Extensions;
            registryData.EstimatedSize = FileSystemHelper.GetDirectorySize(InstallFolder);
            // Everything RegistryHelper.Write needs is set first, including extensions for the
            // file association.
            RegistryHelper.Write(registryData);

            var installed = RegistryHelper.GetRegistryDataModel(_custom);
            Assert.True(installed.IsInstalled);
            Assert.Equal(new Version(2, 0, 0, 1), installed.InstalledVersion);
            Assert.Equal(new Version(4, 8), installed.FrameworkVersion);
            Assert.Equal(InstallFolder, installed.InstallFolderPath);
            Assert.Equal(_custom.Extensions, installed.Extensions);
            // The extension's DefaultIcon key shows that the association was written under HKLM
            // classes.
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\.installtest\DefaultIcon"));
        }

        [Fact]
        public void FilesComeInOrderIntoTheirFolders()
        {
            Assert.Equal(ExternalFilesEnum.Framework, ExternalFileInfo.GetNextFileId(ExternalFilesEnum.None));
            Assert.Equal(ExternalFilesEnum.Redistributables, ExternalFileInfo.GetNextFileId(ExternalFilesEnum.Framework));
            Assert.Equal(ExternalFilesEnum.Data, ExternalFileInfo.GetNextFileId(ExternalFilesEnum.Redistributables));
            Assert.Equal(ExternalFilesEnum.None, ExternalFileInfo.GetNextFileId(ExternalFilesEnum.Data));

            var appInstallInfo = NewAppInstallInfo("2.0");
            // InstallerInfo may be null for files other than Installer.
            var framework = new ExternalFileInfo(ExternalFilesEnum.Framework, appInstallInfo, null, Temp, InstallFolder, UninstallerFolder, false);
            Assert.Equal(Path.Combine(Temp, FileNames.FrameworkZip), framework.DownloadFilePath);
            Assert.Equal(Path.Combine(Temp, FileNames.FrameworkFolder), framework.ExtractFolderPath);

            var data = new ExternalFileInfo(ExternalFilesEnum.Data, appInstallInfo, null, Temp, InstallFolder, UninstallerFolder, false);
            Assert.Equal(InstallFolder, data.ExtractFolderPath);
            Directory.CreateDirectory(InstallFolder);
            File.WriteAllText(Path.Combine(InstallFolder, "App.exe"), "app");
            data.InitFilesToInstall();
            // A file already in the install folder is not listed for running.
            Assert.Empty(data.FilesToInstall);
        }

        [Fact]
        public void InstallTakesFastUrlsAndUpdateTheOthers()
        {
            var appInstallInfo = NewAppInstallInfo("2.0");
            UrlHelper.Init(true);
            Assert.Equal(appInstallInfo.DataFastUrl, new ExternalFileInfo(ExternalFilesEnum.Data, appInstallInfo, null, Temp, InstallFolder, UninstallerFolder, false).SourceUrl);
            // False selects the update urls, which are also used for the installer itself.
            UrlHelper.Init(false);
            Assert.Equal(appInstallInfo.RedistributablesUrl, new ExternalFileInfo(ExternalFilesEnum.Redistributables, appInstallInfo, null, Temp, InstallFolder, UninstallerFolder, false).SourceUrl);
            Assert.Equal(NewInstallerInfo().InstallerUrl, ExternalFileInfo.GetSourceUrl(ExternalFilesEnum.Installer, appInstallInfo, NewInstallerInfo(), UninstallerFolder, false));
        }

        [Fact]
        public void BadOrMissingInfoIsNotValid()
        {
            // A version that does not parse makes the info invalid.
            Assert.False(NewAppInstallInfo("2.x").IsValid());
            Assert.False(new InstallerInfo { Version = "", InstallerUrl = "a", InstallerFastUrl = "b" }.IsValid());
            // A missing local file gives null, but a missing http file throws WebException,
            // because the server serves nothing here.
            Assert.Null(WebHelper.GetXmlData<AppInstallInfo>(Path.Combine(_root, FileNames.AppInstallInfoXml)));
            Assert.Throws<WebException>(() => WebHelper.GetXmlData<AppInstallInfo>(_server.Url + FileNames.AppInstallInfoXml));
        }

        [Fact]
        public void FailedDownloadAndExtractAreReported()
        {
            // Nothing is served, so both the HEAD and the download end in ProtocolError.
            Assert.False(WebHelper.TryGetContentLengthFromUrl(_server.Url + "fast/" + FileNames.DataZip, out _, out Exception lengthError));
            Assert.Equal(WebExceptionStatus.ProtocolError, Assert.IsType<WebException>(lengthError).Status);

            var downloadError = TestSupport.Download(_server.Url + "fast/" + FileNames.DataZip, Path.Combine(Temp, FileNames.DataZip));
            Assert.Equal(WebExceptionStatus.ProtocolError, Assert.IsType<WebException>(downloadError).Status);

            var badZip = Path.Combine(_root, FileNames.DataZip);
            File.WriteAllText(badZip, "not a zip");
            // Text that is not a zip fails with InvalidDataException.
            Assert.IsType<InvalidDataException>(TestSupport.Extract(badZip, InstallFolder));

            File.WriteAllBytes(badZip, TestSupport.Zip(new Dictionary<string, string> { { "../Outside.txt", "x" } }));
            // An entry leading out of the folder is rejected, and nothing lands in its parent.
            Assert.IsType<IOException>(TestSupport.Extract(badZip, InstallFolder));
            Assert.False(File.Exists(Path.Combine(_root, "Outside.txt")));
        }

        [Fact]
        public void FailingDependencyInstallerIsAnError()
        {
            var path = Path.Combine(_root, "setup.exe");
            File.WriteAllText(path, TestSupport.Script("exit 1"));
            TestSupport.SetRunBit(path);
            var installer = new DependencyHelper(path, true);
            // A nonzero exit code counts as an error and forces no reboot.
            Assert.NotNull(TestSupport.InstallDependency(installer));
            Assert.False(installer.IsRebootForced);
        }

        [Fact]
        public void FrameworkCheckFollowsTheRelease()
        {
            // This value counts as 4.7.2 and older but not 4.8. A missing value counts as nothing
            // installed.
            SetFrameworkRelease(461808);
            Assert.True(RegistryHelper.IsNetFrameworkInstalled(new Version(4, 7, 2)));
            Assert.True(RegistryHelper.IsNetFrameworkInstalled(new Version(4, 5)));
            Assert.False(RegistryHelper.IsNetFrameworkInstalled(new Version(4, 8)));
            SetFrameworkRelease(null);
            Assert.False(RegistryHelper.IsNetFrameworkInstalled(new Version(4, 5)));
        }

        public void Dispose()
        {
            // Registry cleanup runs first and the restore second, so the machine's Framework value
            // comes back even though tests changed it.
            RegistryHelper.Remove(RegistryHelper.GetRegistryDataModel(_custom));
            SetFrameworkRelease(_frameworkRelease);
            _server.Dispose();
            Directory.Delete(_root, true);
        }
    }
}
