using System;

namespace Installer.Interfaces
{
    /// <summary>
    /// Specifies application install info class functional.
    /// </summary>
    public interface IAppInstallInfo : IVersionedDataUrl
    {
        /// <summary>
        /// Url for description-data of the data.
        /// </summary>
        string DescriptionUrl { get; }

        /// <summary>
        /// Url for installer bundle xml.
        /// </summary>
        string InstallerInfoUrl { get; }

        /// <summary>
        /// Returns .Net Framework version.
        /// </summary>
        System.Version GetFrameworkVersion();

        /// <summary>
        /// Returns url to download .Net Framework. 
        /// </summary>
        /// <param name="isFast">
        /// True - returns fast url.
        /// False - returns slished url.
        /// </param>
        string GetFrameworkUrl(bool isFast);

        /// <summary>
        /// Returns url to download redistributables of .Net Framework. 
        /// </summary>
        /// <param name="isFast">
        /// True - returns fast url.
        /// False - returns slished url.
        /// </param>
        string GetRedistributablesUrl(bool isFast);
    }
}
