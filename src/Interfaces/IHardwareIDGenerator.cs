namespace Installer.Interfaces
{
    /// <summary>
    /// Specifies hardwareId generator functional.
    /// </summary>
    public interface IHardwareIDGenerator
    {
        /// <summary>
        /// Generates and returns HardwareId.
        /// </summary>
        string GetHardwareId();
    }
}
