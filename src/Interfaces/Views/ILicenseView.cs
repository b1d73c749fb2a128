namespace Installer.Interfaces.Views
{
    /// <summary>
    /// Specifies the license view of the Wizard core.
    /// </summary>
    public interface ILicenseView : IView
    {
    }
}
