using Installer.Enums;
using System.Xml.Serialization;

namespace Installer.DataModels
{
    /// <summary>
    /// Specifies custom installer data: the app this installer installs.
    /// </summary>
    public class InstallerCustomDataModel
    {
        /// <summary>
        /// Specifies the app's bundle.
        /// </summary>
        public BundleIdEnum BundleId { get; set; }

        /// <summary>
        /// Specifies the app's name.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Specifies the app's manufacturer.
        /// </summary>
        public string ManufacturerName { get; set; }

        /// <summary>
        /// Specifies the name of the legacy app this app replaces, or empty.
        /// </summary>
        public string LegacyCustomApplicationName { get; set; }

        /// <summary>
        /// Specifies the file extensions of the app, e.g. ".ext".
        /// </summary>
        public string[] Extensions { get; set; }

        public InstallerCustomDataModel()
        {
            ApplicationName = string.Empty;
            ManufacturerName = string.Empty;
            LegacyCustomApplicationName = string.Empty;
            Extensions = new string[] { };
        }
    }

    /// <summary>
    /// Represents the installer's data file: its custom data, settings and urls.
    /// </summary>
    [XmlRoot("Installer")]
    public class InstallerConfigDataModel
    {
        public InstallerCustomDataModel Custom { get; set; }

        public InstallerSettingsDataModel Settings { get; set; }

        public UrlPack Urls { get; set; }
    }
}
