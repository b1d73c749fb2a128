using Installer.Interfaces;
using Installer.Helpers;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Installer.Constants;

namespace Installer.DataModels
{
    /// <summary>
    /// Specifies application install info installation.
    /// </summary>
    [Serializable()]
    public class AppInstallInfo : IAppInstallInfo
    {
        #region Public Properties

        /// <summary>
        /// Represents installation version of the app.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Represents required .Net Framework version of the app.
        /// </summary>
        public string FrameworkVersion { get; set; }

        /// <summary>
        /// Represents an url to get description-data of the latest version of the app.
        /// It contains release notes or whats new features information of the latest version of the app.
        /// </summary>
        public string DescriptionUrl { get; set; }

        /// <summary>
        /// Represents an url to get installer version and installer url.
        /// </summary>
        public string InstallerInfoUrl { get; set; }

        /// <summary>
        /// Represents an url to download of the latest version of .Net Framework.
        /// It is slished data and it gives you minimum download time. 
        /// It depends on number of bytes your application need to perform successful. 
        /// </summary>
        public string FrameworkUrl { get; set; }

        /// <summary>
        /// Represents an url to download of the latest version of .Net Framework.
        /// It gets more time to download application because of more bytes is sending from client-side.
        /// </summary>
        public string FrameworkFastUrl { get; set; }

        /// <summary>
        /// Represents an url to download redistributables files of the framework for the latest version of the app.
        /// It is slished data and it gives you minimum download time. 
        /// It depends on number of bytes your application need to perform successful. 
        /// </summary>
        public string RedistributablesUrl { get; set; }

        /// <summary>
        /// Represents fast url to download redistributables files of the framework for the latest version of the app. 
        /// It gets more time to download application because of more bytes is sending from client-side.
        /// </summary>
        public string RedistributablesFastUrl { get; set; }
        
        /// <summary>
        /// Represents an url to download the data of the latest version of the app.
        /// It is slished data and it gives you minimum download time. 
        /// It depends on number of bytes your application need to perform successful. 
        /// </summary>
        public string DataUrl { get; set; }

        /// <summary>
        /// Represents an url to download of the installation file of the latest version of the app.
        /// It gets more time to download application because of more bytes is sending from client-side.
        /// </summary>
        public string DataFastUrl { get; set; }

        #endregion /Public Properties

        #region Constructor

        /// <summary>
        /// Every string starts empty rather than null. XmlSerializer builds the object through this
        /// constructor, so an element missing from the file stays empty and only makes IsValid
        /// return false. It also keeps Path.Combine in AppendFolderPathToAllUrls from being handed
        /// null, which would throw.
        /// </summary>
        public AppInstallInfo()
        {
            Version = string.Empty;
            FrameworkVersion = string.Empty;
            DescriptionUrl = string.Empty;
            InstallerInfoUrl = string.Empty;
            FrameworkUrl = string.Empty;
            FrameworkFastUrl = string.Empty;
            RedistributablesUrl = string.Empty;
            RedistributablesFastUrl = string.Empty;
            DataUrl = string.Empty;
            DataFastUrl = string.Empty;
        }

        #endregion /Constructor

        #region IAppInstallInfo methods

        /// <summary>
        /// Parses FrameworkVersion with ApplicationHelper.GetVersion. A null result makes IsValid
        /// fail.
        /// </summary>
        public System.Version GetFrameworkVersion()
        {
            return ApplicationHelper.GetVersion(FrameworkVersion);
        }

        /// <summary>
        /// isFast picks the FastUrl variant; otherwise the plain url is returned. The
        /// Redistributables and Data getters below follow the same rule.
        /// </summary>
        public string GetFrameworkUrl(bool isFast)
        {
            return isFast ? FrameworkFastUrl : FrameworkUrl;
        }

        public string GetRedistributablesUrl(bool isFast)
        {
            return isFast ? RedistributablesFastUrl : RedistributablesUrl;
        }

        public string GetDataUrl(bool isFast)
        {
            return isFast ? DataFastUrl : DataUrl;
        }

        #endregion /IAppInstallInfo methods

        #region IVersionedDataUrl methods

        public System.Version GetVersion()
        {
            return ApplicationHelper.GetVersion(Version);
        }

        /// <summary>
        /// The record is usable only when both versions parse and all eight urls are non-empty. A
        /// single empty url is enough to reject it.
        /// </summary>
        public bool IsValid()
        {
            var version = GetVersion();
            var frameworkVersion = GetFrameworkVersion();
            return version != null &&
                frameworkVersion != null && 
                !string.IsNullOrEmpty(DescriptionUrl) && 
                !string.IsNullOrEmpty(InstallerInfoUrl) && 
                !string.IsNullOrEmpty(FrameworkUrl) && 
                !string.IsNullOrEmpty(FrameworkFastUrl) &&
                !string.IsNullOrEmpty(RedistributablesUrl) &&
                !string.IsNullOrEmpty(RedistributablesFastUrl) &&
                !string.IsNullOrEmpty(DataUrl) &&
                !string.IsNullOrEmpty(DataFastUrl);
        }

        #endregion /IVersionedDataUrl methods

        /// <summary>
        /// Prefixes every download and info url with folderPath, for example "C:\Setup" and
        /// "Data.zip" give "C:\Setup\Data.zip". Version and FrameworkVersion are left alone. An
        /// empty url becomes folderPath itself, and calling this twice prefixes relative urls
        /// twice.
        /// </summary>
        public void AppendFolderPathToAllUrls(string folderPath)
        {
            DescriptionUrl = Path.Combine(folderPath, DescriptionUrl);
            InstallerInfoUrl = Path.Combine(folderPath, InstallerInfoUrl);
            FrameworkUrl = Path.Combine(folderPath, FrameworkUrl);
            FrameworkFastUrl = Path.Combine(folderPath, FrameworkFastUrl);
            RedistributablesUrl = Path.Combine(folderPath, RedistributablesUrl);
            RedistributablesFastUrl = Path.Combine(folderPath, RedistributablesFastUrl);
            DataUrl = Path.Combine(folderPath, DataUrl);
            DataFastUrl = Path.Combine(folderPath, DataFastUrl);
        }
    }
}
