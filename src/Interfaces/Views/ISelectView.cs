namespace Installer.Interfaces.Views
{
    /// <summary>
    /// Specifies the select view of the Wizard core.
    /// </summary>
    public interface ISelectView : IView
    {
    }
}
