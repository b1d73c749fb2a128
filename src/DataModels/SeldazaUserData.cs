using System;

namespace Installer.DataModels
{
    /// <summary>
    /// Represents stored user data of the Seldaza app.
    /// </summary>
    [Serializable()]
    public class SeldazaUserData
    {
        /// <summary>
        /// Specifies the app name.
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// Specifies user email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Specifies activation code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Specifies web hash.
        /// </summary>
        public string WebHash { get; set; }

        /// <summary>
        /// Specifies hash code of the activation code.
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// Specifies HWID generation method.
        /// </summary>
        public int HwIdGenerationMethod { get; set; }

        /// <summary>
        /// Strings start empty, not null, so missing elements read back as empty.
        /// HwIdGenerationMethod 0 matches MotherboardSn_ProcessorId in HwIdGenerationMethodEnum.
        /// </summary>
        public SeldazaUserData()
        {
            AppName = string.Empty;
            Email = string.Empty;
            Code = string.Empty;
            WebHash = string.Empty;
            Hash = string.Empty;
            HwIdGenerationMethod = 0;
        }
    }
}
