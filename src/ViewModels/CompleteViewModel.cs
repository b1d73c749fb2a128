/*
 * Shows the outcome of the install action and lets the user run the installed application or
 * close. Each property is computed from the model when it is read, so OnNavigateTo raises
 * PropertyChanged so the bindings read the final state when the screen is shown.
 */
using Installer.Interfaces;
using Installer.Localizer;
using Installer.Models;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Installer.ViewModels
{
    /// <summary>
    /// The complete screen: the result, running the installed application and closing.
    /// </summary>
    public class CompleteViewModel : ViewModelBase, INavigateAware
    {
        private readonly InstallerModel _model;

        public CompleteViewModel(InstallerModel model)
        {
            _model = model;
            RunCommand = new DelegateCommand(Run);
            // Exit returns a Task, which is what DelegateCommand needs.
            CloseCommand = new DelegateCommand(() => _model.Exit());
        }

        public string RunText => "Run <AppName>".Translate();

        public string CloseText => "Close".Translate();

        public bool IsError => _model.IsError;

        /// <summary>
        /// The model is queried on every read; ResultText uses it to tell an uninstall from a
        /// setup.
        /// </summary>
        public bool CanRunApplication => _model.CanRunInstalledApplication();

        /// <summary>
        /// Without an error the application can not be run only after an uninstall.
        /// </summary>
        public string ResultText => IsError
            ? "Something went wrong while setting up <AppName>. Please try again later.".Translate()
            : CanRunApplication
                ? "<AppName> has been set up successfully.".Translate()
                : "<AppName> has been uninstalled successfully.".Translate();

        public ICommand RunCommand { get; }

        public ICommand CloseCommand { get; }

        public void OnNavigateTo()
        {
            // The values may have changed since construction, because the action ran in between.
            OnPropertyChanged(nameof(IsError));
            OnPropertyChanged(nameof(CanRunApplication));
            OnPropertyChanged(nameof(ResultText));
        }

        private async Task Run()
        {
            // Exit follows whatever the run attempt returns, because its result is not checked.
            await _model.TryRunInstalledApplication();
            await _model.Exit();
        }
    }
}
