/*
 * Describes one of the installer's external files (Installer, Framework, Redistributables or Data)
 * by deriving from its id the source url, the download path in the temp folder and the extraction
 * folder. The static methods are also used by other code. GetFilePath names the files,
 * GetSourceUrl picks between a remote url and a kept local copy for a repair, and GetNextFileId
 * gives the order in which the files are processed. The IsDownloaded and IsExtracted flags are
 * left for the caller to set as the work goes on.
 */
using Installer.Constants;
using Installer.Enums;
using Installer.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Installer.Helpers
{
    /// <summary>
    /// Represents one file of the installation: where it comes from, where it goes and what it installs.
    /// </summary>
    public class ExternalFileInfo
    {
        public ExternalFilesEnum Id { get; }

        public string SourceUrl { get; }

        public string DownloadFilePath { get; }

        /// <summary>
        /// Apart from None, Installer is the only id that is used as downloaded and never
        /// extracted.
        /// </summary>
        public bool IsExtractable => Id == ExternalFilesEnum.Framework || Id == ExternalFilesEnum.Redistributables || Id == ExternalFilesEnum.Data;

        public string ExtractFolderPath { get; }

        public bool IsDownloaded { get; set; }

        public bool IsExtracted { get; set; }

        /// <summary>
        /// The installers to run, in order, once the file is extracted.
        /// </summary>
        public List<string> FilesToInstall { get; private set; } = new List<string>();

        public ExternalFileInfo(ExternalFilesEnum id, IAppInstallInfo appInstallInfo, IVersionedDataUrl installerInfo,
            string tempFolder, string installFolder, string uninstallerFolder, bool isRepair)
        {
            Id = id;
            // For None the object keeps only its id: the url and paths stay null and
            // FilesToInstall stays empty.
            if (id == ExternalFilesEnum.None)
            {
                return;
            }

            SourceUrl = GetSourceUrl(id, appInstallInfo, installerInfo, uninstallerFolder, isRepair);
            DownloadFilePath = GetFilePath(tempFolder, id);
            // Data unpacks straight into the install folder; Framework goes to its own temp
            // subfolder, and every other id goes to the redistributables subfolder.
            ExtractFolderPath = id == ExternalFilesEnum.Data
                ? installFolder
                : Path.Combine(tempFolder, id == ExternalFilesEnum.Framework ? FileNames.FrameworkFolder : FileNames.RedistributablesFolder);
        }

        /// <summary>
        /// Finds the installers that the extracted Framework or Redistributables hold; Data installs nothing.
        /// </summary>
        public void InitFilesToInstall()
        {
            // Must run after extraction, as GetFiles throws when the folder is missing. The exe
            // files of all subfolders are sorted by full path, so the run order is the same on
            // each run.
            FilesToInstall = Id == ExternalFilesEnum.Framework || Id == ExternalFilesEnum.Redistributables
                ? Directory.GetFiles(ExtractFolderPath, "*.exe", SearchOption.AllDirectories).OrderBy(path => path).ToList()
                : new List<string>();
        }

        /// <summary>
        /// Returns where the file comes from: a repair takes the copies kept in the uninstaller folder.
        /// </summary>
        public static string GetSourceUrl(ExternalFilesEnum id, IAppInstallInfo appInstallInfo, IVersionedDataUrl installerInfo, string uninstallerFolder, bool isRepair)
        {
            // A repair reads Framework, Redistributables and Data from the uninstaller folder,
            // under the same names they are downloaded with, while the Installer always comes from
            // its url.
            if (isRepair && id != ExternalFilesEnum.Installer)
            {
                return GetFilePath(uninstallerFolder, id);
            }

            switch (id)
            {
                case ExternalFilesEnum.Installer:
                    // UrlHelper.IsFast is passed on so each source chooses between its url
                    // variants.
                    return installerInfo.GetDataUrl(UrlHelper.IsFast);
                case ExternalFilesEnum.Framework:
                    return appInstallInfo.GetFrameworkUrl(UrlHelper.IsFast);
                case ExternalFilesEnum.Redistributables:
                    return appInstallInfo.GetRedistributablesUrl(UrlHelper.IsFast);
                case ExternalFilesEnum.Data:
                    return appInstallInfo.GetDataUrl(UrlHelper.IsFast);
                default:
                    return null;
            }
        }

        public static string GetFilePath(string folder, ExternalFilesEnum id)
        {
            // None and any other id yield null.
            switch (id)
            {
                case ExternalFilesEnum.Installer:
                    return Path.Combine(folder, FileNames.Installer);
                case ExternalFilesEnum.Framework:
                    return Path.Combine(folder, FileNames.FrameworkZip);
                case ExternalFilesEnum.Redistributables:
                    return Path.Combine(folder, FileNames.RedistributablesZip);
                case ExternalFilesEnum.Data:
                    return Path.Combine(folder, FileNames.DataZip);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the file that follows: None, Framework, Redistributables, Data, None.
        /// </summary>
        public static ExternalFilesEnum GetNextFileId(ExternalFilesEnum id)
        {
            // Installer, like Data, is followed by None, so a loop that starts at None visits the
            // three files once and stops.
            switch (id)
            {
                case ExternalFilesEnum.None:
                    return ExternalFilesEnum.Framework;
                case ExternalFilesEnum.Framework:
                    return ExternalFilesEnum.Redistributables;
                case ExternalFilesEnum.Redistributables:
                    return ExternalFilesEnum.Data;
                default:
                    return ExternalFilesEnum.None;
            }
        }
    }
}
