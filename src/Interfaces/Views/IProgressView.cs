namespace Installer.Interfaces.Views
{
    /// <summary>
    /// Specifies the progress view of the Wizard core.
    /// </summary>
    public interface IProgressView : IView
    {
    }
}
