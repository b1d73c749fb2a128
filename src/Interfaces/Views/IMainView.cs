namespace Installer.Interfaces.Views
{
    /// <summary>
    /// Specifies the main view of the Wizard core.
    /// </summary>
    public interface IMainView : IView
    {
        /// <summary>
        /// Shows the main view as a modal dialog.
        /// </summary>
        bool? ShowDialog();
    }
}
