namespace Installer.Enums
{
    /// <summary>
    /// Represents possible root key branches.
    /// </summary>
    public enum RegistryRootEnum
    {
        /// <summary>
        /// Short names of the five root keys. HKCR is zero and so the default value.
        /// </summary>
        HKCR = 0,
        HKCU = 1,
        HKLM = 2,
        HKU = 3,
        HKCC = 4,
    }
}
