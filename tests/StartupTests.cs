/*
 * Checks how ApplicationHelper parses command-line keys and loads the installer data into its
 * static Startup and Data state, which the next call overwrites.
 */
using Installer.Constants;
using Installer.Helpers;
using System;
using System.IO;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The start: the command line and the installer's data, as App reads them.
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void CommandLineKeysAreRead()
        {
            // Key matching ignores case, as "/UPDATE" shows, and an unknown key such as "/other"
            // sets no flag.
            ApplicationHelper.InitStartup(new[] { "/UPDATE", CommandlineKeys.LocalUrls, "/other" });
            Assert.True(ApplicationHelper.Startup.IsUpdate);
            Assert.True(ApplicationHelper.Startup.IsLocalUrls);
            Assert.False(ApplicationHelper.Startup.IsRepair || ApplicationHelper.Startup.IsUninstall || ApplicationHelper.Startup.IsModify || ApplicationHelper.Startup.IsSelfUpdated);
        }

        [Fact]
        public void DataComesFromTheDataFile()
        {
            ApplicationHelper.InitData();
            var data = ApplicationHelper.Data;
            Assert.False(string.IsNullOrEmpty(data.Custom.ApplicationName));
            // The app data folder sits under the machine-wide program data folder, and the temp
            // folder inside its setup folder.
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), data.Custom.ApplicationName), data.AppDataFolderPath);
            Assert.Equal(Path.Combine(data.AppDataFolderPath, FileNames.SetupFolder, FileNames.TempFolder), data.TempFolderPath);
            Assert.StartsWith("http", UrlHelper.Urls.Installer.AppInstallInfo);
            Assert.True(data.IsEmbeddedInstaller);
        }
    }
}
