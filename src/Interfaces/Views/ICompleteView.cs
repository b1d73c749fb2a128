namespace Installer.Interfaces.Views
{
    /// <summary>
    /// Specifies the complete view of the Wizard core.
    /// </summary>
    public interface ICompleteView : IView
    {
    }
}
