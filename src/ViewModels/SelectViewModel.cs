/*
 * The select screen shows the install folder, the required space, plugins and versions, and offers
 * the install actions. OnNavigateTo refreshes all of these, and starts the size calculation
 * without waiting for it. The version flags are computed from the model's InstalledVersion and
 * VersionToInstall, so RefreshVersions, which also handles VersionToInstallDetermined, re-raises
 * all of them. Each action button calls ExecuteInstallAction with its own enum value.
 */
using Installer.Enums;
using Installer.Helpers;
using Installer.Interfaces;
using Installer.Localizer;
using Installer.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Installer.ViewModels
{
    /// <summary>
    /// The select screen: install folder, required size, plugins, versions and the install actions.
    /// </summary>
    public class SelectViewModel : ViewModelBase, INavigateAware
    {
        /// <summary>
        /// A double, so the size is divided in floating point before rounding up.
        /// </summary>
        private const double BytesInMegabyte = 1024 * 1024;

        private readonly InstallerModel _model;
        private string _requiredSizeText;
        /// <summary>
        /// Starts as an empty list, so bindings get no null before the first navigation.
        /// </summary>
        private IEnumerable<IPlugin> _plugins = new List<IPlugin>();

        public SelectViewModel(InstallerModel model)
        {
            _model = model;
            // The version to install may become known after the screen is shown; this event
            // updates the buttons then.
            _model.VersionToInstallDetermined += RefreshVersions;
            InstallCommand = new DelegateCommand(() => _model.ExecuteInstallAction(InstallActionEnum.Install));
            UpdateCommand = new DelegateCommand(() => _model.ExecuteInstallAction(InstallActionEnum.Update));
            RepairCommand = new DelegateCommand(() => _model.ExecuteInstallAction(InstallActionEnum.Repair));
            UninstallCommand = new DelegateCommand(() => _model.ExecuteInstallAction(InstallActionEnum.Uninstall));
        }

        public string InstallFolderLabelText => "Install folder:".Translate();

        public string PluginsLabelText => "Install plugins for:".Translate();

        public string PluginsHintText => "If an application was not found, enter the path to its folder.".Translate();

        public string InstallText => "Install".Translate();

        public string UpdateText => "Update".Translate();

        public string RepairText => "Repair".Translate();

        public string UninstallText => "Uninstall".Translate();

        public string InstallFolderPath
        {
            get { return _model.GetInstallFolderPath(); }
            set
            {
                // No copy is kept here; the getter reads the model's path back.
                _model.SetInstallFolderPath(value);
                OnPropertyChanged();
            }
        }

        public string RequiredSizeText
        {
            get { return _requiredSizeText; }
            private set
            {
                _requiredSizeText = value;
                OnPropertyChanged();
            }
        }

        public bool IsPlugin => ApplicationHelper.Data.Settings.IsPlugin;

        public IEnumerable<IPlugin> Plugins
        {
            get { return _plugins; }
            private set
            {
                _plugins = value;
                OnPropertyChanged();
            }
        }

        public Version InstalledVersion => _model.InstalledVersion;

        public Version VersionToInstall => _model.VersionToInstall;

        /// <summary>
        /// String.Format writes a null version as empty text, so with nothing installed this reads
        /// "Installed version: ".
        /// </summary>
        public string InstalledVersionText => String.Format("Installed version: {0}".Translate(), InstalledVersion);

        public string VersionToInstallText => String.Format("Version to install: {0}".Translate(), VersionToInstall);

        public bool IsInstalled => InstalledVersion != null;

        public bool IsVersionToInstallKnown => VersionToInstall != null;

        /// <summary>
        /// Install is offered only when no version is installed.
        /// </summary>
        public bool CanInstall => !IsInstalled;

        /// <summary>
        /// Update needs both versions and a newer target: 1.2 installed and 1.3 to install gives
        /// true; equal versions give false.
        /// </summary>
        public bool CanUpdate => IsInstalled && IsVersionToInstallKnown && VersionToInstall > InstalledVersion;

        /// <summary>
        /// Repair and Uninstall only need an installed version.
        /// </summary>
        public bool CanRepair => IsInstalled;

        public bool CanUninstall => IsInstalled;

        public ICommand InstallCommand { get; }

        public ICommand UpdateCommand { get; }

        public ICommand RepairCommand { get; }

        public ICommand UninstallCommand { get; }

        public void OnNavigateTo()
        {
            OnPropertyChanged(nameof(InstallFolderPath));
            // Assigned through the setter, so the plugin list binding is notified.
            Plugins = _model.GetPlugins();
            RefreshVersions();
            // Not awaited, so showing the screen is not blocked by the size calculation.
            _ = InitRequiredSize();
        }

        /// <summary>
        /// Asks the model for the required size away from the UI thread: it may ask the server for the file sizes.
        /// </summary>
        private async Task InitRequiredSize()
        {
            RequiredSizeText = "Calculating the required space...".Translate();
            // The model runs on a worker thread because it may query the server. The assignment
            // after await returns to the UI context; false means the size is unknown and the text
            // is cleared.
            bool isKnown = await Task.Run(() => _model.InitRequiredSize());
            // Rounds up to whole megabytes: 150,000,000 bytes / 1,048,576 = 143.05, shown as 144
            // MB. N0 adds group separators, as in 1,024.
            RequiredSizeText = isKnown
                ? String.Format("Required space: {0:N0} MB".Translate(), Math.Ceiling(_model.RequiredSize / BytesInMegabyte))
                : String.Empty;
        }

        /// <summary>
        /// None of these properties has a stored value, so each must be re-raised for the bindings
        /// to read it again.
        /// </summary>
        private void RefreshVersions()
        {
            OnPropertyChanged(nameof(InstalledVersion));
            OnPropertyChanged(nameof(VersionToInstall));
            OnPropertyChanged(nameof(InstalledVersionText));
            OnPropertyChanged(nameof(VersionToInstallText));
            OnPropertyChanged(nameof(IsInstalled));
            OnPropertyChanged(nameof(IsVersionToInstallKnown));
            OnPropertyChanged(nameof(CanInstall));
            OnPropertyChanged(nameof(CanUpdate));
            OnPropertyChanged(nameof(CanRepair));
            OnPropertyChanged(nameof(CanUninstall));
        }
    }
}
