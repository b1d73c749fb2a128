/*
 * Runs the path of an installer that carries its payload. It exports the embedded text files to a
 * temp folder and reads AppInstallInfo from a local path. It then points all urls into that folder
 * and checks that the exported Data zip has the resource's length and sits where GetDataUrl looks.
 */
using Installer.Constants;
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using System.IO;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The embedded installer, as InstallerModel runs it: the tests take an installer built with Embedded\ as its payload.
    /// </summary>
    public class EmbeddedTests
    {
        [Fact]
        public void PayloadIsExportedInsteadOfDownloaded()
        {
            var temp = TestSupport.NewFolder("EmbeddedTests");
            try
            {
                ResourceHelper.ExportEmbeddedTextResources(temp);
                var appInstallInfo = WebHelper.GetXmlData<AppInstallInfo>(Path.Combine(temp, FileNames.AppInstallInfoXml));
                Assert.True(appInstallInfo.IsValid());
                // Turns the urls into local paths, so GetXmlData and the data lookup read files
                // instead of the web.
                appInstallInfo.AppendFolderPathToAllUrls(temp);
                Assert.True(WebHelper.GetXmlData<InstallerInfo>(appInstallInfo.InstallerInfoUrl).IsValid());
                Assert.True(File.Exists(appInstallInfo.DescriptionUrl));

                Assert.True(ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.DataZipResourceName, out long length));
                Assert.True(ResourceHelper.ExportEmbeddedResource(ExternalFilesEnum.Data, temp));
                // The export path must equal the data url, so the later steps find the file
                // already in place.
                Assert.Equal(appInstallInfo.GetDataUrl(true), ExternalFileInfo.GetFilePath(temp, ExternalFilesEnum.Data));
                Assert.Equal(length, new FileInfo(appInstallInfo.GetDataUrl(true)).Length);
            }
            finally
            {
                // Runs even when an assert fails, so no exported payload stays behind.
                Directory.Delete(temp, true);
            }
        }
    }
}
