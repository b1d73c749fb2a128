/*
 * Keeps two analytics flags in an XML file inside the folder given to the constructor, using
 * XmlSerializer. Save creates the folder if needed and writes the object, while Load reads a fresh
 * instance and copies its flags into this one. Both log exceptions instead of throwing, and Load
 * returns false on failure.
 */
using Installer.Helpers;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using Installer.Enums;
using Installer.Constants;

namespace Installer.DataModels
{
    /// <summary>
    /// Represents optional install setting.
    /// </summary>
    [Serializable()]
    public class InstallSettings
    {
        #region Public properties

        /// <summary>
        /// Specifies that analytics should be disabled.
        /// </summary>
        public bool AnalyticsDisabled { get; set; }

        /// <summary>
        /// Indicates if analytics settings have been restored from server.
        /// </summary>
        public bool ServerAnalyticsSettingsNotified { get; set; }

        private const string _installSettingsFilename = "InstallSettings.xml";

        private readonly string _installSettingsDirectory;
        private readonly string _installSettingsPath;

        #endregion 

        /// <summary>
        /// Chains to the parameterless constructor first, so if Load finds no file or fails, the
        /// defaults stay: analytics enabled, server settings marked as notified.
        /// </summary>
        public InstallSettings(string appSettingsFolder) : this()
        {
            _installSettingsDirectory = appSettingsFolder;
            // For example, folder C:\Data gives the file C:\Data\InstallSettings.xml.
            _installSettingsPath = Path.Combine(_installSettingsDirectory, _installSettingsFilename);
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build the instance it reads,
        /// and that instance has no paths set.
        /// </summary>
        public InstallSettings()
        {
            AnalyticsDisabled = false;
            ServerAnalyticsSettingsNotified = true;
				}

        #region Public methoods

        /// <summary>
        /// Saves InstallSettings object to xml file. 
        /// </summary>
        public void Save()
        {
            // The Aurora bundle writes no file.
            if (ApplicationHelper.Data.Custom.BundleId == BundleIdEnum.Aurora)
            {
                return;
            }

            try
            {
                if (!Directory.Exists(_installSettingsDirectory))
                {
                    Directory.CreateDirectory(_installSettingsDirectory);
                }

                using (StreamWriter stream = new StreamWriter(_installSettingsPath))
                {
                    XmlSerializer x = new XmlSerializer(typeof(InstallSettings));
                    // Only public read-write properties are written, so the file holds the two
                    // flags but not the private paths.
                    x.Serialize(stream, this);
                }
            }
            catch (Exception exception)
            {
                // Failures are only logged, so the caller gets no signal.
                LogHelper.Error(LogHelper.ExceptionMessage(exception));
            }
        }

        /// <summary>
        /// Restores InstallSettings object from xml file.
        /// </summary>
        /// <returns>
        /// true - if file exists and read is successful; otherwise false.
        /// </returns>
        public bool Load()
        {
            if (!File.Exists(_installSettingsPath))
            {
                // A missing file returns false without logging.
                return false;
            }

            try
            {
                using (StreamReader stream = new StreamReader(_installSettingsPath))
                {
                    XmlSerializer x = new XmlSerializer(typeof(InstallSettings));

                    ReadSettings(x.Deserialize(stream) as InstallSettings);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Error(LogHelper.ExceptionMessage(exception));
                // A throw here happens before ReadSettings assigns anything, so both properties
                // keep their previous values.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies settings from the loaded object.
        /// </summary>
        private void ReadSettings(InstallSettings installSettings)
        {
            // Values are copied into this object because the deserialized copy lacks the
            // constructor-set paths.
            AnalyticsDisabled = installSettings.AnalyticsDisabled;
            ServerAnalyticsSettingsNotified = installSettings.ServerAnalyticsSettingsNotified;
        }
        #endregion
    }
}
