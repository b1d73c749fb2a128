using System;
using System.Xml.Serialization;
using Installer.Helpers;
using Installer.Enums;
using Installer.Constants;

namespace Installer.DataModels
{
    /// <summary>
    /// Represents user settings which is optional.
    /// </summary>
    [Serializable()]
    public class UserSettings
    {
        #region Public properties

        /// <summary>
        /// Specifies user email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Specifies activation code.
        /// </summary>
        public string ActivationCode { get; set; }

        /// <summary>
        /// Specifies hash code of the activation code.
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Specifies whether user activation code is full or not.
        /// </summary>
        public bool IsExtended { get; set; }

        #endregion

        /// <summary>
        /// Strings start empty, not null. IsExtended starts false, meaning the activation code is
        /// not a full one until set.
        /// </summary>
        public UserSettings()
        {
            Email = string.Empty;
            ActivationCode = string.Empty;
            Hash = string.Empty;
            IsExtended = false;
        }
    }
}
