namespace Installer.Interfaces.Views
{
    /// <summary>
    /// Specifies a view of the Wizard core.
    /// </summary>
    public interface IView
    {
    }
}
