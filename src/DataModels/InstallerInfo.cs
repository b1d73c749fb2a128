using System;
using System.Linq;
using Installer.Helpers;
using Installer.Interfaces;
using System.Xml.Serialization;
using System.IO;
using Installer.Constants;

namespace Installer.DataModels
{
    /// <summary>
    /// Specifies info about the installer.
    /// </summary>
    [Serializable()]
    public class InstallerInfo : IVersionedDataUrl
    {
        #region Public Properties

        /// <summary>
        /// Represents installer version information.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Represents url of the installer.
        /// It is slished data and it gives you minimum download time. 
        /// It depends on number of bytes your application need to perform successful. 
        /// </summary>
        public string InstallerUrl { get; set; }

        /// <summary>
        /// Represents fast url of the installer.
        /// It gets more time to download application because of more bytes is sending from client-side.
        /// </summary>
        public string InstallerFastUrl { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Strings start empty, not null. An element missing from the deserialized file therefore
        /// only makes IsValid return false.
        /// </summary>
        public InstallerInfo()
        {
            Version = string.Empty;
            InstallerUrl = string.Empty;
            InstallerFastUrl = string.Empty;
        }

        #endregion

        #region IVersionedDataUrl methods

        public System.Version GetVersion()
        {
            return ApplicationHelper.GetVersion(Version);
        }

        /// <summary>
        /// isFast returns InstallerFastUrl; otherwise InstallerUrl.
        /// </summary>
        public string GetDataUrl(bool isFast)
        {
            return isFast ? InstallerFastUrl : InstallerUrl;
        }

        /// <summary>
        /// Needs a version that parses and both installer urls non-empty.
        /// </summary>
        public bool IsValid()
        {
            return GetVersion() != null && !string.IsNullOrEmpty(InstallerUrl) && !string.IsNullOrEmpty(InstallerFastUrl);
        }

        #endregion
        
        /// <summary>
        /// Only the two installer urls get the folder prefix; Version is left alone. An empty url
        /// becomes folderPath itself.
        /// </summary>
        public void AppendFolderPathToAllUrls(string folderPath)
        {
            InstallerUrl = Path.Combine(folderPath, InstallerUrl);
            InstallerFastUrl = Path.Combine(folderPath, InstallerFastUrl);
        }

    }
}
