namespace Installer.Enums
{
    /// <summary>
    /// It is used for switching download url path.
    /// </summary>
    public enum ExternalFilesEnum
    {
        /// <summary>
        /// None is zero, the value of an unset field, and names no file.
        /// </summary>
        None = 0,
        Installer = 1,
        Framework = 2,
        Redistributables = 3,
        Data = 4
    }
}
