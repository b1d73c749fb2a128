namespace Installer.Constants
{
    /// <summary>
    /// Besides 0, both redistributable codes count as a successful install. Only 3010 also means a
    /// reboot is still pending, so it must not be treated as a failure.
    /// </summary>
    public class ExitCodes
    {
        #region Public fields

        /// <summary>
        /// It is exit code which is sent after a successfull .Net Framework installation, but the computer must be rebooted. 
        /// It is very rare case. For Windows Xp it is always true. 
        /// </summary>
        public const int RedistForceReboot = 3010;

        /// <summary>
        /// It is exit code which is sent after a successfull .Net Framework installation. 
        /// </summary>
        public const int RedistSuccess = 1638;

        /// <summary>
        /// Represetns succeess code path.
        /// </summary>
        public const int GeneralSuccess = 0;

        #endregion /Public fields
    }
}
