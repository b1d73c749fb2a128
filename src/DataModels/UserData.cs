using Installer.Helpers.HardwareID;
using System;
using System.Xml.Serialization;

namespace Installer.DataModels
{
    /// <summary>
    /// Represents user data which is entered in the GUI.
    /// </summary>
    [Serializable()]
    public class UserData
    {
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
        /// Specifies hardwareId generator.
        /// </summary>
        public HardwareInfoGenerator HardwareInfoGenerator { get; set; }

        /// <summary>
        /// Specifies HWID generation method.
        /// </summary>
        public int HwIdGenerationMethod { get; set; }

        /// <summary>
        /// HardwareInfoGenerator is left null and has to be assigned separately.
        /// </summary>
        public UserData()
        {
            Email = string.Empty;
            ActivationCode = string.Empty;
            Hash = string.Empty;
            HwIdGenerationMethod = 0;
        }

        /// <summary>
        /// Copies properties of UserData to another UserData object.
        /// </summary>
        public void CopyTo(UserData userData)
        {
            // userData must not be null. All five properties are copied, so any new property needs
            // its own line here too.
            userData.Email = this.Email;
            userData.ActivationCode = this.ActivationCode;
            userData.Hash = this.Hash;
            userData.HwIdGenerationMethod = this.HwIdGenerationMethod;
            userData.HardwareInfoGenerator = this.HardwareInfoGenerator;
        }
    }
}
