namespace Installer.Helpers.HardwareID
{
    /// <summary>
    /// Generates the hardware id of the PC (the type UserData keeps).
    /// </summary>
    public class HardwareInfoGenerator
    {
    }
}
