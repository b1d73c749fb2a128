namespace Installer.Enums
{
    /// <summary>
    /// Represents the action role of the installer.
    /// </summary>
    public enum InstallActionEnum
    {
        /// <summary>
        /// Zero, so an unset action reads as Unknown.
        /// </summary>
        Unknown = 0,

        Install = 1,

        Update = 2,

        Repair = 3,

        Uninstall = 4
    }
}
