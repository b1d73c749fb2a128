/*
 * The progress screen follows two model events: ProgressChanged sets the percent, and
 * InstallActionChanged resets the percent to zero and shows the action's text. Cancel calls the
 * same Exit as Close on the complete screen.
 */
using Installer.Enums;
using Installer.Localizer;
using Installer.Models;
using System.Windows.Input;

namespace Installer.ViewModels
{
    /// <summary>
    /// The progress screen: the running action, its percent and the cancel.
    /// </summary>
    public class ProgressViewModel : ViewModelBase
    {
        private readonly InstallerModel _model;
        private int _progress;
        /// <summary>
        /// Shown until the first action event arrives; GetActionText also uses it for unlisted
        /// actions.
        /// </summary>
        private string _actionText = "Please wait...".Translate();

        public ProgressViewModel(InstallerModel model)
        {
            _model = model;
            // Progress comes from worker threads; WPF marshals PropertyChanged of scalar properties itself.
            _model.ProgressChanged += progress => Progress = progress;
            // Unlike ProgressChanged, this handler sets two properties, both through their own
            // setters.
            _model.InstallActionChanged += OnInstallActionChanged;
            CancelCommand = new DelegateCommand(() => _model.Exit());
        }

        public string CancelText => "Cancel".Translate();

        public int Progress
        {
            get { return _progress; }
            private set
            {
                _progress = value;
                OnPropertyChanged();
            }
        }

        public string ActionText
        {
            get { return _actionText; }
            private set
            {
                _actionText = value;
                OnPropertyChanged();
            }
        }

        public ICommand CancelCommand { get; }

        private void OnInstallActionChanged(InstallActionEnum installAction)
        {
            // Resets before the new action's own progress events, so a new phase does not start at
            // the previous phase's percent.
            Progress = 0;
            ActionText = GetActionText(installAction);
        }

        /// <summary>
        /// Any value not listed falls back to "Please wait...".
        /// </summary>
        private static string GetActionText(InstallActionEnum installAction) =>
            installAction switch
            {
                InstallActionEnum.Install => "Installing <AppName>...".Translate(),
                InstallActionEnum.Update => "Updating <AppName>...".Translate(),
                InstallActionEnum.Repair => "Repairing <AppName>...".Translate(),
                InstallActionEnum.Uninstall => "Uninstalling <AppName>...".Translate(),
                _ => "Please wait...".Translate(),
            };
    }
}
