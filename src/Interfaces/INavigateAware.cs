namespace Installer.Interfaces
{
    /// <summary>
    /// Specifies that view interface can be aware that they are navigating to the view using WizardFramework.
    /// Cover base action before every navigation to these views and it can be used when pages need a special functionality.
    /// </summary>
		public interface INavigateAware
    {
        /// <summary>
        /// It is called after every navigation to this page
        /// </summary>
        void OnNavigateTo();
    }
}
