namespace Installer.DataModels
{
    /// <summary>
    /// Represents a custom file association of the app (the type RegistryDataModel keeps).
    /// </summary>
    public class CustomFileAssotiationInfo
    {
    }
}
