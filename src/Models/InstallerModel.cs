/*
 * Drives a desktop installer through install, update, repair and uninstall, and switches the
 * window's views as it goes. Startup reads registry state, picks the first view and shows the main
 * window, and the actions start from Start. Start loads the install and installer descriptions,
 * may first replace the installer itself, and then runs the chosen action or shows the selection
 * view. Installing walks the external files one at a time through download (or export of an
 * embedded resource), extraction and dependency installs. Helper events call back into
 * ProcessCurrentFile until no file is left, and then EndInstall runs. IsError, set by
 * OnFatalError, is shared state that later steps check before they report success or launch the
 * app.
 */
using Installer.Constants;
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using Installer.Interfaces;
using Installer.Interfaces.Views;
using Installer.Localizer;
using Installer.Plugins;
using Installer.ViewModels;
using Installer.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using MessageBox = Installer.Helpers.MessageBox;

namespace Installer.Models
{
    public class InstallerModel
    {
        /// <summary>
        /// Parsed install description, filled by InitInstallInfo. It stays null until Start runs,
        /// or if loading it failed when it wasn't required.
        /// </summary>
        private IAppInstallInfo _appInstallInfo = null;
        private IVersionedDataUrl _installerInfo = null;
        /// <summary>
        /// Registry snapshot read by InitRegistryData in Init. Nearly every install step reads it,
        /// so Init must run before any of them.
        /// </summary>
        private RegistryDataModel _registryData = null;
        private IPluginService _pluginService = null;
        private IView _currentView = null;
        /// <summary>
        /// Set only in ExecuteInstallAction. Until then it keeps the enum's default value, which
        /// IsRepair, UrlHelper.Init and the analytics switch all read.
        /// </summary>
        private InstallActionEnum _installAction;
        /// <summary>
        /// The file the pipeline is working on. ProcessCurrentFile and every helper callback act on
        /// this one object.
        /// </summary>
        private ExternalFileInfo _currentFile = null;
        private DownloadHelper _downloader = null;
        private ZipHelper _extractor = null;
        private DependencyHelper _dependencyInstaller = null;
        /// <summary>
        /// Set to true once the Data file finishes downloading. It is a sticky flag and is never
        /// reset.
        /// </summary>
        private bool _isDataDownloaded = false;
        /// <summary>
        /// Sticky across all dependency installs: if any one asks for a reboot, the complete view
        /// shows the restart prompt.
        /// </summary>
        private bool _isRebootForced;

        /// <summary>
        /// A value of -1 means not yet computed. InitRequiredSize caches any positive result and
        /// returns early on later calls.
        /// </summary>
        public long RequiredSize { get; private set; } = -1;
        /// <summary>
        /// True for a repair requested on the command line or chosen in the UI. It decides where
        /// file URLs and the framework version come from.
        /// </summary>
        private bool IsRepair => ApplicationHelper.Startup.IsRepair || _installAction == InstallActionEnum.Repair;
        public bool IsError { get; private set; } = false;

        public event Action<InstallActionEnum> InstallActionChanged;
        public event Action<FrameworkElement> CurrentViewChanged;
        public event Action VersionToInstallDetermined;
        public Version InstalledVersion { get; private set; } = null;
        public Version VersionToInstall { get; private set; } = null;
        /// <summary>
        /// Sentinel version given to a detected legacy install, so that InstalledVersion is
        /// non-null and the app counts as installed.
        /// </summary>
        public Version DefaultLegacyAppVersion { get { return new Version("0.0.0.1"); } }
        public Action<int> ProgressChanged;

        /// <summary>
        /// Creates the plugin service on first use, and only when plugins are enabled in settings.
        /// Otherwise the service stays null and an empty list is returned.
        /// </summary>
        public IEnumerable<IPlugin> GetPlugins()
        {
            ReinitPluginService();
            return _pluginService?.GetPluginCollection() ?? new List<IPlugin>();
        }

        public string GetInstallFolderPath()
        {
            return _registryData.InstallFolderPath;
        }

        public void SetInstallFolderPath(string path)
        {
            _registryData.InstallFolderPath = path;          
        }

        public bool GetAnalyticsAllowed()
        {
            return !ApplicationHelper.InstallConfig.AnalyticsDisabled;
        }

        /// <summary>
        /// The config stores the opposite flag, AnalyticsDisabled, so equality with the argument
        /// means the setting actually changes. Passing the current value does nothing.
        /// </summary>
        public void SetAnalyticsAllowed(bool analyticsAllowed)
        {
            if(ApplicationHelper.InstallConfig.AnalyticsDisabled == analyticsAllowed)
            {
                ApplicationHelper.InstallConfig.AnalyticsDisabled = !analyticsAllowed;
                // Saved as not-yet-notified before the background send. If the send fails or never
                // finishes, the stored flag stays false.
                ApplicationHelper.InstallConfig.ServerAnalyticsSettingsNotified = false;
                ApplicationHelper.InstallConfig.Save();
                // Fire-and-forget: the caller doesn't wait for the server. The notified flag is
                // saved a second time with the send's result.
                Task.Run(async () =>
                {
                    var success = await AnalyticsHelper.SendEvent(analyticsAllowed 
                        ? AnalyticsEventsEnum.AnalyticsSettingsEnabled
                        : AnalyticsEventsEnum.AnalyticsSettingsDisabled);
                    ApplicationHelper.InstallConfig.ServerAnalyticsSettingsNotified = success;
                    ApplicationHelper.InstallConfig.Save();
                });
            }
        }

        /// <summary>
        /// Estimates the disk space needed from the three archive lengths, read from embedded
        /// resources or from HTTP content length. It returns false as soon as any length can't be
        /// read.
        /// </summary>
        public bool InitRequiredSize()
        {
            if (RequiredSize > 0)
            {
                return true;
            }

            long byteSizeFrameworkExpanded = 0;
            long byteSizeRedistributables = 0;
            long byteSizeData = 0;

            // The framework length is only read when the framework still has to be installed.
            // Otherwise its size stays 0.
            bool isNetFrameworkInstallationNeeded = !IsNecessaryNetFrameworkInstalled();

            if (ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                if (isNetFrameworkInstallationNeeded)
                {
                    if (!ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.FrameworkZipResourceName, out byteSizeFrameworkExpanded))
                    {
                        return false;
                    }
                }

                if (!ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.RedistributablesZipResourceName, out byteSizeRedistributables))
                {
                    return false;
                }

                if (!ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.DataZipResourceName, out byteSizeData))
                {
                    return false;
                }
            }
            else
            {
                // With no install description, URLs can't be resolved unless this is a repair,
                // which takes its sources from the uninstaller folder.
                if (_appInstallInfo == null && !IsRepair)
                {
                    return false;
                }

                // The argument is false for an update, whether it comes from the command line or
                // the chosen action. The same call is made in ExecuteInstallAction.
                UrlHelper.Init(!ApplicationHelper.Startup.IsUpdate && !(_installAction == InstallActionEnum.Update) );

                if (isNetFrameworkInstallationNeeded)
                {
                    if (!TryGetExternalFileLength(ExternalFilesEnum.Framework, out byteSizeFrameworkExpanded))
                    {
                        return false;
                    }
                }

                if (!TryGetExternalFileLength(ExternalFilesEnum.Redistributables, out byteSizeRedistributables))
                {
                    return false;
                }

                if (!TryGetExternalFileLength(ExternalFilesEnum.Data, out byteSizeData))
                {
                    return false;
                }
            }

            // Worked example: framework 100 MB, redistributables 20 MB, data 200 MB gives 100*3 +
            // 20*3 + 200*4.5 = 1260 MB. When the framework isn't needed its length is 0, so the
            // coefficient of 1 adds nothing.
            var compressedFilesCoefficient = isNetFrameworkInstallationNeeded ? 3 : 1;
            var byteSizeFramework = byteSizeFrameworkExpanded * compressedFilesCoefficient;
            var byteSizeRedistributablesCompressedAndExpanded = byteSizeRedistributables * 3;
            var byteSizeDataCompressedAndExpanded = (long)(byteSizeData * 4.5);

            RequiredSize = byteSizeFramework + byteSizeRedistributablesCompressedAndExpanded + byteSizeDataCompressedAndExpanded;
            
            return true;
        }

        /// <summary>
        /// On failure it returns false after reporting. A non-embedded repair relaunches the
        /// installer in update mode. Otherwise a web error dialog and fatal error follow, but only
        /// when the install description is required.
        /// </summary>
        private bool TryGetExternalFileLength(ExternalFilesEnum externalFile, out long length)
        {
            string sourceUrl = ExternalFileInfo.GetSourceUrl(externalFile, _appInstallInfo, _installerInfo, ApplicationHelper.Data.UninstallerFolderPath, IsRepair);
            if (!WebHelper.TryGetContentLengthFromUrl(sourceUrl, out length, out Exception exception))
            {
                string errorMessage = $"Error while getting size [{sourceUrl}]";
                if (!OnRepairError(errorMessage, exception) && IsInstallInfoNecessary())
                {
                    HandleWebError(errorMessage, exception);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a new helper for each file. Its completion and error events route back into the
        /// pipeline through OnDownloadCompleted and OnDownloadError.
        /// </summary>
        private DownloadHelper GetDownloader(string url, string filePath)
        {
            var downloader = new DownloadHelper(url, filePath);
            downloader.ProgressChanged += OnDownloadProgressChanged;
            downloader.DownloadCompleted += OnDownloadCompleted;
            downloader.DownloadError += OnDownloadError;
            return downloader;
        }

        private ZipHelper GetExtractor(string zipFile, string folderPath)
        {
            var extractor = new ZipHelper(zipFile, folderPath);
            extractor.ProgressChanged += OnExtractProgressChanged;
            extractor.ExtractCompleted += OnExtractCompleted;
            extractor.ExtractError += OnExtractError;
            return extractor;
        }

        /// <summary>
        /// The flag tells the helper whether the package comes from the redistributables archive.
        /// Completion pops the package from FilesToInstall and moves on.
        /// </summary>
        private DependencyHelper GetDependencyInstaller(string path, bool isRedist)
        {
            var installer =  new DependencyHelper(path, isRedist);
            installer.InstallCompleted += OnDependencyInstallCompleted;
            installer.InstallError += OnDependencyInstallError;
            return installer;
        }

        /// <summary>
        /// Makes sure the installer runs from the temp folder by relaunching a copy there when
        /// needed. Then it reads the registry and picks the first view. ShowWindow opens a modal
        /// dialog, so Init returns only after the main window closes.
        /// </summary>
        public void Init()
        {
            LogHelper.Debug($"{Environment.CommandLine}{Environment.NewLine}{ApplicationHelper.Data.InstallerVersion?.ToString()}");

            if (!ProcessHelper.IsRunFromTemp(ApplicationHelper.Data.TempFolderPath))
            {
                // Repair and uninstall relaunch under the fixed installer file name. Other runs
                // use the application-specific installer name.
                var installerFileName = ApplicationHelper.Startup.IsRepair || ApplicationHelper.Startup.IsUninstall
                    ? FileNames.Installer
                    : $"{ApplicationHelper.Data.Custom.ApplicationName}_Installer.exe";
                if (!ProcessHelper.RunCopyFromTemp(ApplicationHelper.Data.TempFolderPath, installerFileName))
                {
                    // The window is still shown so that the complete view set by OnFatalError is
                    // visible.
                    OnFatalError("Can not RunCopyFromTemp");
                    ShowWindow();
                    return;
                }
            }

            InitRegistryData();
            NavigateToFirstView();
            ShowWindow();
        }

        /// <summary>
        /// Start isn't run from here while the license view is showing or after a fatal error.
        /// </summary>
        public async Task OnLoaded()
        {
            if (!(_currentView is ILicenseView) && !IsError)
            {
                await Start();
            }
        }

        public async Task Start()
        {
            try
            {
                // A failure here is fatal only when IsInstallInfoNecessary holds, meaning a fresh
                // install or an update. Otherwise Start goes on without the description.
                InitInstallInfo();
            }
            catch (Exception exception)
            {
                if (IsInstallInfoNecessary())
                {
                    HandleWebError(exception.Message, exception);
                    return;
                }
            }

            Navigate<IProgressView>();

            // A newer installer takes priority over every action. UpdateInstaller relaunches the
            // downloaded copy.
            if (IsUpdateInstallerNecessary())
            {
                UpdateInstaller();
                return;
            }

            if (ApplicationHelper.Startup.IsUpdate)
            {
                await ExecuteInstallAction(InstallActionEnum.Update);
                return;
            }

            if (ApplicationHelper.Startup.IsRepair)
            {
                await ExecuteInstallAction(InstallActionEnum.Repair);
                return;
            }

            if (ApplicationHelper.Startup.IsUninstall)
            {
                await ExecuteInstallAction(InstallActionEnum.Uninstall);
                return;
            }

            // With no command-line action, the user picks one from the selection view.
            Navigate<ISelectView>();
        }

        /// <summary>
        /// True for an update from the command line, or for a fresh install with no modify, repair
        /// or uninstall key. Only these cases can't go on without the install description.
        /// </summary>
        private bool IsInstallInfoNecessary()
        {
            return (InstalledVersion == null && !ApplicationHelper.Startup.IsModify && !ApplicationHelper.Startup.IsRepair && !ApplicationHelper.Startup.IsUninstall)
                || ApplicationHelper.Startup.IsUpdate;
        }

        /// <summary>
        /// For a WebException, shows a dialog worded by status: protocol error means a server
        /// problem, and anything else means a connection problem. The fatal error is skipped while
        /// the license view is shown, so the user stays on it.
        /// </summary>
        private void HandleWebError(string errorString, Exception ex)
        {
            if (ex is WebException webEx)
            {
                var message = webEx.Status == WebExceptionStatus.ProtocolError
                        ? "Failed connect to server. Try again later.".Translate()
                        : "Please check your internet connection and try again.".Translate();
                var caption = "We're having trouble connecting.".Translate();
                MessageBox.Show(message, caption, MessageBoxButton.OK);
            }

            if (!(_currentView is ILicenseView))
            {
                OnFatalError(errorString, ex);
            }
        }

        private void InitRegistryData()
        {
            _registryData = RegistryHelper.GetRegistryDataModel(ApplicationHelper.Data.Custom);
            // A legacy-only install gets the sentinel version. With no install at all the version
            // stays null, which sends the first view to the license.
            InstalledVersion = _registryData.IsInstalled
                ? _registryData.InstalledVersion
                : _registryData.Legacy.IsInstalled ? DefaultLegacyAppVersion : null;
        }

        /// <summary>
        /// Does nothing if the current view already has type T. Otherwise it resolves the view from
        /// the container on the UI thread through the dispatcher, notifies its view model and
        /// raises CurrentViewChanged.
        /// </summary>
        public void Navigate<T>() where T : IView
        {
            if (_currentView is T)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                _currentView = IoCContainer.Instance.Resolve<T>();
                (((FrameworkElement)_currentView).DataContext as INavigateAware)?.OnNavigateTo();
                CurrentViewChanged?.Invoke((FrameworkElement)_currentView);
            });
        }

        private void ReinitPluginService()
        {
            if (ApplicationHelper.Data.Settings.IsPlugin)
            {
                _pluginService = _pluginService ?? new PluginService(ApplicationHelper.Data.Custom.ManufacturerName, ApplicationHelper.Data.Custom.ApplicationName);
            }
        }

        private void ShowWindow()
        {
            ((Window)IoCContainer.Instance.Resolve<IMainView>()).ShowDialog();
        }

        private void NavigateToFirstView()
        {
            // Only a fresh, non-self-updated run starts on the license. A self-updated run has
            // already passed it before relaunching.
            if (InstalledVersion == null && !ApplicationHelper.Startup.IsSelfUpdated)
            {
                Navigate<ILicenseView>();
            }
            else
            {
                Navigate<IProgressView>();
            }
        }

        /// <summary>
        /// Loads the install description from the local setup folder, or from the configured URL if
        /// the local copy is missing or invalid. An exception is thrown if both fail. Embedded
        /// installers first export their text resources into the temp folder and rewrite the URLs
        /// to point there.
        /// </summary>
        private void InitInstallInfo()
        {
            var appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationHelper.Data.Custom.ApplicationName, FileNames.SetupFolder);
            var setupFolder = ApplicationHelper.Data.IsEmbeddedInstaller
                ? ApplicationHelper.Data.TempFolderPath
                : appData;
            string localInstallInfo = Path.Combine(setupFolder, FileNames.AppInstallInfoXml);
            if (ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                ResourceHelper.ExportEmbeddedTextResources(setupFolder);
            }

            _appInstallInfo = WebHelper.GetXmlData<AppInstallInfo>(localInstallInfo);

            if (_appInstallInfo == null || !_appInstallInfo.IsValid())
            {
                string url = ApplicationHelper.Startup.IsLocalUrls
                    ? UrlHelper.Urls.Installer.AppInstallInfoLocal
                    : UrlHelper.Urls.Installer.AppInstallInfo;
                _appInstallInfo = WebHelper.GetXmlData<AppInstallInfo>(url);
            }

            // Reached after both the local file and the URL have been tried.
            if (_appInstallInfo == null || !_appInstallInfo.IsValid())
            {
                throw new Exception(_appInstallInfo == null ? "AppInstallInfo is null! " : "AppInstallInfo is not valid! ");
            }

            if (ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                ((AppInstallInfo)_appInstallInfo).AppendFolderPathToAllUrls(setupFolder);
            }

            string installerInfoUrl = ApplicationHelper.Data.IsEmbeddedInstaller
                ? Path.Combine(setupFolder, FileNames.InstallerInfoXml)
                : _appInstallInfo.InstallerInfoUrl;
            _installerInfo = WebHelper.GetXmlData<InstallerInfo>(installerInfoUrl);

            if (_installerInfo == null || !_installerInfo.IsValid())
            {
                var exceptionMessage = _installerInfo == null ? "InstallerInfo is null! " : "InstallerInfo is not valid! ";
                LogHelper.Error(exceptionMessage);
                // Embedded installers go on without installer info. A null value only turns off
                // the self-update check there.
                if (!ApplicationHelper.Data.IsEmbeddedInstaller)
                {
                    throw new Exception(exceptionMessage);
                }
            }

            if (ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                ((InstallerInfo)_installerInfo)?.AppendFolderPathToAllUrls(setupFolder);
            }

            VersionToInstall = _appInstallInfo.GetVersion();
            // Raised only after VersionToInstall is set, so handlers can read it.
            VersionToInstallDetermined?.Invoke();
        }

        private void UpdateInstaller()
        {
            InitFile(ExternalFilesEnum.Installer);
            ProcessCurrentFile();
        }

        /// <summary>
        /// Self-update runs only for a non-embedded installer that isn't already self-updated,
        /// repairing or uninstalling. Installer info must be present and newer than the running
        /// installer, and the app version offered must be newer than the installed one, or nothing
        /// is installed yet.
        /// </summary>
        private bool IsUpdateInstallerNecessary()
        {
            bool isVersionToInstallHigher = InstalledVersion == null || VersionToInstall > InstalledVersion;
            return !ApplicationHelper.Data.IsEmbeddedInstaller
                && !ApplicationHelper.Startup.IsSelfUpdated
                && !ApplicationHelper.Startup.IsRepair
                && !ApplicationHelper.Startup.IsUninstall
                && isVersionToInstallHigher
                && _installerInfo != null
                && ApplicationHelper.Data.InstallerVersion < _installerInfo.GetVersion();
        }

        /// <summary>
        /// The entry point for every action. It stops if the app stays running, records and
        /// announces the action, re-inits URLs, and branches. Repair and uninstall can first hand
        /// off to a different installer version kept in the uninstaller folder.
        /// </summary>
        public async Task ExecuteInstallAction(InstallActionEnum installAction)
        {
            if (await IsAppRunning())
            {
                return;
            }

            SendCidInfo();
            SendStartupAnalyticsEvent(installAction);
            _installAction = installAction;
            InstallActionChanged?.Invoke(_installAction);
            UrlHelper.Init(!ApplicationHelper.Startup.IsUpdate && !(_installAction == InstallActionEnum.Update));
            Navigate<IProgressView>();

            switch (_installAction)
            {
                case InstallActionEnum.Install:
                case InstallActionEnum.Update:
                    BeginInstall();
                    break;
                case InstallActionEnum.Repair:
                    // When TryRunUninstaller hands off to the stored installer, this process does
                    // nothing more.
                    if (TryRunUninstaller(CommandlineKeys.Repair))
                    {
                        return;
                    }
                    BeginInstall();
                    break;
                case InstallActionEnum.Uninstall:
                    if(TryRunUninstaller(CommandlineKeys.Uninstall))
                    {
                        return;
                    }
                    Uninstall();
                    break;
            }
        }

        /// <summary>
        /// Returns true when the installation must stop because the target app is running. Outside
        /// update mode it warns once. In update mode it polls once a second for up to 10 seconds,
        /// three rounds, warning after each round the app survives. A final check then raises a
        /// fatal error.
        /// </summary>
        private async Task<bool> IsAppRunning()
        {
            var runnedAppName = ProcessHelper.GetRunnedAppName(ApplicationHelper.Data.Custom);
            bool isAppRunned = !String.IsNullOrEmpty(runnedAppName);

            if (!isAppRunned)
            {
                return false;
            }

            if (!ApplicationHelper.Startup.IsUpdate)
            {
                MessageBox.Show(String.Format("Please close {0}".Translate(), runnedAppName), "Warning!".Translate());
                return true;
            }

            for (int msgCounter = 0; msgCounter < 3; msgCounter++)
            {
                for (int secCounter = 0; secCounter < 10; secCounter++)
                {
                    await Task.Delay(1000);
                    runnedAppName = ProcessHelper.GetRunnedAppName(ApplicationHelper.Data.Custom);
                    isAppRunned = !String.IsNullOrEmpty(runnedAppName);
                    if (!isAppRunned)
                    {
                        // This only leaves the inner loop. Later rounds still poll once, see the
                        // app closed, and show no message.
                        break;
                    }
                }

                if(isAppRunned)
                {
                    MessageBox.Show(String.Format("Please close {0}".Translate(), runnedAppName), "Warning!".Translate());
                }
            }

            runnedAppName = ProcessHelper.GetRunnedAppName(ApplicationHelper.Data.Custom);
            isAppRunned = !String.IsNullOrEmpty(runnedAppName);
            if (isAppRunned)
            {
                OnFatalError("Application is running.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Computes the required size and checks free space, then starts the file pipeline from the
        /// first file after None. A failure after InitRequiredSize has already reported one
        /// (IsError set) isn't reported again.
        /// </summary>
        private void BeginInstall()
        {
            if (InitRequiredSize())
            {
                if (CheckFreeSpace())
                {
                    InitNextFile(ExternalFilesEnum.None);
                    ProcessCurrentFile();
                    return;
                }

                var caption = "We're having trouble installing <AppName>.".Translate();
                MessageBox.Show("There isn't enough storage space available to install <AppName>.".Translate(), caption);
                OnFatalError("Not enough disk space.");
            }
            else if (!IsError)
            {
                OnFatalError("Can not get the required size.");
            }
        }       

        /// <summary>
        /// The file order comes from ExternalFileInfo.GetNextFileId. Starting from None gives the
        /// first file, and None returned again ends the install.
        /// </summary>
        private void InitNextFile(ExternalFilesEnum currentFileId)
        {
            ExternalFilesEnum nextFileId = ExternalFileInfo.GetNextFileId(currentFileId);
            InitFile(nextFileId);
        }

        private void InitFile(ExternalFilesEnum fileId)
        {
            _currentFile = new ExternalFileInfo(fileId,
                _appInstallInfo,
                _installerInfo,
                ApplicationHelper.Data.TempFolderPath,
                _registryData.InstallFolderPath,
                ApplicationHelper.Data.UninstallerFolderPath,
                IsRepair);
        }

        /// <summary>
        /// Advances the current file one step. The checks run in this order: end of list, download,
        /// self-update handoff, skipping the framework, extraction, dependency installs, next file.
        /// Steps that wait for a helper return here and are re-entered from the helper's completion
        /// event, so each call does at most one asynchronous step.
        /// </summary>
        private void ProcessCurrentFile()
        {
            if (_currentFile.Id == ExternalFilesEnum.None)
            {
                EndInstall();
                return;
            }

            // The framework download is skipped when the required framework is already present.
            // The later check then moves past that file.
            if(!_currentFile.IsDownloaded && !(_currentFile.Id == ExternalFilesEnum.Framework && IsNecessaryNetFrameworkInstalled()))
            {
                if (ApplicationHelper.Data.IsEmbeddedInstaller)
                {
                    // Embedded installers export the resource and go straight to download
                    // completion, which re-enters this method synchronously.
                    _currentFile.IsDownloaded = ResourceHelper.ExportEmbeddedResource(_currentFile.Id, ApplicationHelper.Data.TempFolderPath);
                    OnDownloadCompleted();
                    return;
                }

                // A leftover partial file is deleted so the download starts fresh.
                if (File.Exists(_currentFile.DownloadFilePath))
                {
                    File.Delete(_currentFile.DownloadFilePath);
                }
                _downloader = GetDownloader(_currentFile.SourceUrl, _currentFile.DownloadFilePath);
                _downloader.StartDownload();
                return;
            }

            if(_currentFile.Id == ExternalFilesEnum.Installer)
            {
                // The download is copied under a different name into temp, so it can be run while
                // the downloaded file stays in place. The file is then unblocked.
                var tempInstallerFileName = $"{ApplicationHelper.Data.Custom.ApplicationName}_New_Installer.exe";
                var newInstallerPath = Path.Combine(ApplicationHelper.Data.TempFolderPath, tempInstallerFileName);
                File.Copy(_currentFile.DownloadFilePath, newInstallerPath, true);
                FileSystemHelper.UnblockFile(newInstallerPath);

                // The self-updated key keeps the new installer from self-updating again and skips
                // its license view. The update and local-URL keys carry the current mode over.
                var argumentsList = new List<string> { CommandlineKeys.SelfUpdated };
                if (ApplicationHelper.Startup.IsUpdate)
                {
                    argumentsList.Add(CommandlineKeys.Update);
                }
                if (ApplicationHelper.Startup.IsLocalUrls)
                {
                    argumentsList.Add(CommandlineKeys.LocalUrls);
                }
                var arguments = ProcessHelper.GetArgsString(argumentsList);

                ProcessHelper.RunProcessExitCurrent(newInstallerPath, true, arguments);
                return;
            }

            if (_currentFile.Id == ExternalFilesEnum.Framework && IsNecessaryNetFrameworkInstalled())
            {
                InitNextFile(_currentFile.Id);
                ProcessCurrentFile();
                return;
            }

            if (_currentFile.IsExtractable && !_currentFile.IsExtracted)
            {
                _extractor = GetExtractor(_currentFile.DownloadFilePath, _currentFile.ExtractFolderPath);
                _extractor.StartExtract(true);
                return;
            }

            // Packages are installed one at a time, first in the list.
            // OnDependencyInstallCompleted removes the head of the list and calls back in here.
            if (_currentFile.FilesToInstall.Count > 0)
            {
                _dependencyInstaller = GetDependencyInstaller(_currentFile.FilesToInstall.FirstOrDefault(), _currentFile.Id == ExternalFilesEnum.Redistributables);
                _dependencyInstaller.Install();
                return;
            }

            InitNextFile(_currentFile.Id);
            ProcessCurrentFile();
        }

        /// <summary>
        /// Repair, or a run with no install description, checks the framework version stored in the
        /// registry. Otherwise it checks the version the description asks for.
        /// </summary>
        private bool IsNecessaryNetFrameworkInstalled()
        {
            return RegistryHelper.IsNetFrameworkInstalled(IsRepair || _appInstallInfo == null ? _registryData.FrameworkVersion : _appInstallInfo.GetFrameworkVersion());
        }

        /// <summary>
        /// The reboot prompt appears only on success, and only when a dependency install asked for
        /// a reboot.
        /// </summary>
        private void NavigateToComplete()
        {
            Navigate<ICompleteView>();
            SendOperationCompletedAnalyticsEvent();

            if (!IsError && _isRebootForced)
            {
                var caption = "New components have been installed.".Translate();
                MessageBox.Show("Please restart your computer to finish the installation.".Translate(), caption, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// The archives must be copied to the uninstaller folder before the temp folder is deleted.
        /// The registry is then filled from the installed files and written before plugins and
        /// shortcuts use the installed exe path.
        /// </summary>
        private void EndInstall()
        {
            RemoveLegacy();
            CopyInstallerFilesToUninstallerFolder();
            FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);
            UpdateRegistryDataWithCurrentState();
            RegistryHelper.Write(_registryData);

            var installedExePath = _registryData.GetInstalledExePath();

            // A plugin failure is logged and shown to the user, but doesn't fail the install.
            if (ApplicationHelper.Data.Settings.IsPlugin)
            {
                ReinitPluginService();
                try
                {
                    _pluginService.InstallPlugins(installedExePath);
                }
                catch(Exception ex)
                {
                    LogHelper.Error("Plugin install error " + ex.Message);
                    MessageBox.Show("Something went wrong during installing plugins. Please, install them manually".Translate());
                }
            }

            FileSystemHelper.CreateShortcuts(ApplicationHelper.Data.Custom.ApplicationName, installedExePath);
            NavigateToComplete();
        }

        /// <summary>
        /// Only runs when a legacy application name is configured. It uninstalls the legacy
        /// plugins, removes its registry path and shortcuts, and deletes the folder of its exe if
        /// one was found.
        /// </summary>
        private void RemoveLegacy()
        {
            if (String.IsNullOrEmpty(ApplicationHelper.Data.Custom.LegacyCustomApplicationName))
            {
                return;
            }

            var legacyExePath = RegistryHelper.GetApplicationPath(ApplicationHelper.Data.Custom.ManufacturerName, ApplicationHelper.Data.Custom.LegacyCustomApplicationName);

            try
            {
                var legacyPluginService = new PluginService(ApplicationHelper.Data.Custom.ManufacturerName, ApplicationHelper.Data.Custom.LegacyCustomApplicationName);
                legacyPluginService.UninstallPlugins(legacyExePath);
            }
            catch(Exception ex)
            {
                LogHelper.Error("Plugin uninstall error " + ex.Message);
            }

            RegistryHelper.RemoveApplicationPath(ApplicationHelper.Data.Custom.ManufacturerName, ApplicationHelper.Data.Custom.LegacyCustomApplicationName);
            FileSystemHelper.RemoveShortcuts(ApplicationHelper.Data.Custom.LegacyCustomApplicationName);
            
            if (!String.IsNullOrEmpty(legacyExePath))
            {
                FileSystemHelper.RemoveDirectory(Path.GetDirectoryName(legacyExePath));
            }
        }

        /// <summary>
        /// Keeps the archives and the running installer in the uninstaller folder, for later repair
        /// and uninstall runs. The framework archive is copied only if it exists. Any exception is
        /// logged and skips the copies after it, without failing the install.
        /// </summary>
        private void CopyInstallerFilesToUninstallerFolder()
        {
            try
            {
                string frameworkSourcePath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.TempFolderPath, ExternalFilesEnum.Framework);
                string frameworkDestinationPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Framework);
                if (File.Exists(frameworkSourcePath))
                {
                    File.Copy(frameworkSourcePath, frameworkDestinationPath, true);
                }

                string redistributablesSourcePath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.TempFolderPath, ExternalFilesEnum.Redistributables);
                string redistributablesDestinationPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Redistributables);
                File.Copy(redistributablesSourcePath, redistributablesDestinationPath, true);

                string dataSourcePath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.TempFolderPath, ExternalFilesEnum.Data);
                string dataDestinationPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Data);
                File.Copy(dataSourcePath, dataDestinationPath, true);

                string sourceInstallerPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Installer);
                File.Copy(ApplicationHelper.Data.InstallerRunningPath, sourceInstallerPath, true);
            }
            catch (Exception ex)
            {
                LogHelper.Error(LogHelper.ExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Directory removal runs on a worker thread. Registry, plugin and shortcut cleanup follow
        /// on the continuation.
        /// </summary>
        private async Task Uninstall()
        {
            await Task.Run(() =>
            {
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.UninstallerFolderPath);
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);
                FileSystemHelper.RemoveDirectory(_registryData.InstallFolderPath);
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.IconsFolderPath);
            });
            
            RegistryHelper.Remove(_registryData);

            if (ApplicationHelper.Data.Settings.IsPlugin)
            {
                ReinitPluginService();
                try
                {
                    var installedExePath = _registryData.GetInstalledExePath();
                    _pluginService.UninstallPlugins(installedExePath);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("Plugin uninstall error " + ex.Message);
                }
            }

            FileSystemHelper.RemoveShortcuts(ApplicationHelper.Data.Custom.ApplicationName);
            NavigateToComplete();
        }

        /// <summary>
        /// Hands off only when the registry records an installer version different from this one
        /// and that installer's file exists in the uninstaller folder. The local-URL key is passed
        /// along. A true result means this run must stop.
        /// </summary>
        private bool TryRunUninstaller(string commandlineKey)
        {
            string installerLocalPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Installer);
            if(_registryData.InstallerVersion != null && ApplicationHelper.Data.InstallerVersion != _registryData.InstallerVersion && File.Exists(installerLocalPath))
            {
                var runArguments = !ApplicationHelper.Startup.IsLocalUrls
                    ? commandlineKey
                    : ProcessHelper.GetArgsString(commandlineKey, CommandlineKeys.LocalUrls);
                ProcessHelper.RunProcessExitCurrent(installerLocalPath, true, runArguments);
                return true;
            }

            return false;
        }

        private void UpdateRegistryDataWithCurrentState()
        {
            string installedExePath = _registryData.GetInstalledExePath();
            // If the exe has no readable file version, the stored version becomes a default
            // Version (0.0).
            _registryData.InstalledVersion = FileSystemHelper.GetFileVersion(installedExePath) ?? new Version();
            Version frameworkVersion = IsRepair
                ? _registryData.FrameworkVersion
                : _appInstallInfo.GetFrameworkVersion();
            _registryData.FrameworkVersion = frameworkVersion;
            _registryData.InstallerVersion = ApplicationHelper.Data.InstallerVersion;
            _registryData.IsEmbeddedInstaller = ApplicationHelper.Data.IsEmbeddedInstaller;
            _registryData.UninstallerFolderPath = ApplicationHelper.Data.UninstallerFolderPath;
            _registryData.Extensions = ApplicationHelper.Data.Custom.Extensions;
            _registryData.IconsFolderPath = ApplicationHelper.Data.IconsFolderPath;
            _registryData.HelpLink = UrlHelper.Urls.Registry.HelpLink;
            _registryData.URLInfoAbout = UrlHelper.Urls.Registry.InfoAbout;
            _registryData.URLUpdateInfo = UrlHelper.Urls.Registry.UpdateInfo;

            long installFolderSize = FileSystemHelper.GetDirectorySize(_registryData.InstallFolderPath);
            long uninstallFolderSize = FileSystemHelper.GetDirectorySize(_registryData.UninstallerFolderPath);
            // Estimated size is the sum of the install folder and the uninstaller folder sizes.
            _registryData.EstimatedSize = installFolderSize + uninstallFolderSize;
        }

        /// <summary>
        /// Stops whichever helper matches the current stage: extraction once the file is
        /// downloaded, otherwise download. The temp folder is then removed.
        /// </summary>
        public void CancelProgress()
        {
            if (_currentFile != null)
            {
                if (_currentFile.IsDownloaded)
                {
                    _extractor?.StopExtract();
                }
                else
                {
                    _downloader?.StopDownload();
                }
            }

            FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);
        }

        /// <summary>
        /// Both the temp drive and the install drive must each have strictly more free space than
        /// RequiredSize. A size that was never computed fails the check.
        /// </summary>
        private bool CheckFreeSpace()
        {
            var tempFolderFreeSpace = FileSystemHelper.GetDriveFreeSpace(ApplicationHelper.Data.TempFolderPath);
            var installFolderFreeSpace = FileSystemHelper.GetDriveFreeSpace(_registryData.InstallFolderPath);
            return RequiredSize > 0 && tempFolderFreeSpace > RequiredSize && installFolderFreeSpace > RequiredSize;
        }

        public bool CanRunInstalledApplication()
        {
            // The installed app can't be launched after an uninstall or any fatal error.
            return _installAction != InstallActionEnum.Uninstall && !IsError;
        }

        public async Task TryRunInstalledApplication()
        {
            if (CanRunInstalledApplication())
            {
                RunInstalledApplication();
                await SendInstalledAppLaunchedAnalyticsEvent();
            }
        }

        private void RunInstalledApplication()
        {
            ProcessHelper.RunProcessNoAdmin(_registryData.GetInstalledExePath());
        }

        /// <summary>
        /// On the complete view the app closes at once. Anywhere else the user must confirm. A
        /// confirmed cancel sends analytics and, during progress, stops work and cleans up temp
        /// before shutdown.
        /// </summary>
        public async Task Exit()
        {
            if (_currentView is ICompleteView)
            {
                Application.Current.Shutdown();
                return;
            }

            if (ProcessHelper.AskExitConfirmation())
            {
                await SendCanceledAnalyticsEvent();
                if (_currentView is IProgressView)
                {
                    CancelProgress();
                }
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Both events are sent on background tasks without waiting. The install event carries the
        /// version about to be installed.
        /// </summary>
        private void SendStartupAnalyticsEvent(InstallActionEnum installAction)
        {
            Task.Run(() =>
            {
                var analyticsEvent = GetInstallEvent(installAction);
                var eventParams = new Dictionary<string, string>();
                eventParams.Add("App_Version_to_Install", VersionToInstall.ToString());
                AnalyticsHelper.SendEvent(analyticsEvent, eventParams);
            });
            Task.Run(()=> 
            {
                AnalyticsHelper.SendEvent(AnalyticsEventsEnum.Hardware);
            });
        }

        private AnalyticsEventsEnum GetInstallEvent(InstallActionEnum installAction) =>
            installAction switch
            {
                InstallActionEnum.Install => AnalyticsEventsEnum.InstallStarted,
                InstallActionEnum.Repair => AnalyticsEventsEnum.RepairStarted,
                InstallActionEnum.Update => AnalyticsEventsEnum.UpdateStarted,
                InstallActionEnum.Uninstall => AnalyticsEventsEnum.UninstallStarted,
                _ => AnalyticsEventsEnum.None,
            };

        private void SendCidInfo()
        {
            // A CidUpdate event is sent only when the installer's client id differs from the
            // current client id.
            if (ApplicationHelper.Data.InstallerClientId != ApplicationHelper.Data.ClientId)
            {
                AnalyticsHelper.SendEvent(AnalyticsEventsEnum.CidUpdate);
            }
        }

        private async Task SendCanceledAnalyticsEvent()
        {
            await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstallationCanceled);
        }

        private async Task SendFatalErrorAnalyticsEvent(string logMessage)
        {
            var analyticsParams = new Dictionary<string, string>();
            analyticsParams.Add("ErrorMessage", logMessage);
            await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.FatalError, analyticsParams);
        }

        private async Task SendInstalledAppLaunchedAnalyticsEvent()
        {
            await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstalledAppLaunched);
        }

        public async Task SendEmailEnteredAnalyticsEvent(string email)
        {
            await AnalyticsHelper.SendEmailEnteredEvent(email);
        }

        /// <summary>
        /// Success events are sent only without an error. An action with no matching case stays
        /// None and sends nothing.
        /// </summary>
        private void SendOperationCompletedAnalyticsEvent()
        {
            if (IsError)
            {
                return;
            }

            AnalyticsEventsEnum analyticsEvent = AnalyticsEventsEnum.None;
            switch (_installAction)
            {
                case InstallActionEnum.Install:
                    analyticsEvent = AnalyticsEventsEnum.InstalSuccess;
                    break;
                case InstallActionEnum.Update:
                    analyticsEvent = AnalyticsEventsEnum.UpdateSuccess;
                    break;
                case InstallActionEnum.Repair:
                    analyticsEvent = AnalyticsEventsEnum.RepairSuccess;
                    break;
                case InstallActionEnum.Uninstall:
                    analyticsEvent = AnalyticsEventsEnum.UninstallSuccess;
                    break;
            }

            if(analyticsEvent != AnalyticsEventsEnum.None)
            {
                AnalyticsHelper.SendEvent(analyticsEvent);
            }
        }

        /// <summary>
        /// A canceled download only cleans up temp and ends the chain. Otherwise the file is marked
        /// downloaded and the pipeline continues.
        /// </summary>
        private void OnDownloadCompleted()
        {
            if (_downloader != null && _downloader.IsCanceled)
            {
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);
                return;
            }
            _isDataDownloaded |= _currentFile.Id == ExternalFilesEnum.Data;
            _currentFile.IsDownloaded = true;
            ProcessCurrentFile();
        }

        /// <summary>
        /// Returns false outside a non-embedded repair. In that case callers do their usual error
        /// handling. During such a repair it logs, relaunches the running installer with the update
        /// key, and returns true so callers skip their own handling.
        /// </summary>
        private bool OnRepairError(string errorString, Exception exception)
        {
            if (!IsRepair || ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                return false;
            }

            LogHelper.Error($"{errorString} :[{LogHelper.ExceptionMessage(exception)}]");
            ProcessHelper.RunProcessExitCurrent(ProcessHelper.GetCurrentProcessPath(), true, CommandlineKeys.Update);
            
            return true;
        }

        private void OnDownloadError(Exception ex)
        {
            var errorString = $"Error while downloading [{_downloader.SourceUrl}]";
            if(OnRepairError(errorString, ex))
            {
                return;
            }

            string message = String.Empty;

            if (ex is WebException webEx)
            {
                // For name resolution, timeout and connect failures the user may retry, and the
                // same downloader restarts. Declining ends in a fatal error without the dialog
                // below.
                switch (webEx.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                    case WebExceptionStatus.Timeout:
                    case WebExceptionStatus.ConnectFailure:
                        if (ProcessHelper.AskTryAgainConfirmation())
                        {
                            _downloader.StartDownload();
                            return;
                        }
                        OnFatalError(errorString, ex);
                        return;
                    case WebExceptionStatus.ProtocolError:
                        message = "Failed connect to server. Try again later.".Translate();
                        break;
                }
            }
            else
            {
                message = "Please check your internet connection and try again.".Translate();
            }

            string caption = "We're having trouble connecting.".Translate();
            MessageBox.Show(message, caption, MessageBoxButton.OK);
            OnFatalError(errorString, ex);
        }

        /// <summary>
        /// Downloading the installer is left out of overall progress. Other files map their own
        /// percentage through ProgressHelper.GetTotalProgress.
        /// </summary>
        private void OnDownloadProgressChanged(int percents)
        {
            if (_currentFile.Id != ExternalFilesEnum.Installer)
            {
                int totalPercents = ProgressHelper.GetTotalProgress(_currentFile, percents);
                ProgressChanged?.Invoke(totalPercents);
            }
        }

        /// <summary>
        /// As with downloads, a canceled extraction only removes temp. On success, FilesToInstall
        /// is filled from the extracted files before the pipeline goes on.
        /// </summary>
        private void OnExtractCompleted()
        {
            if (_extractor.IsCanceled)
            {
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);
                return;
            }

            _currentFile.IsExtracted = true;
            _currentFile.InitFilesToInstall();
            ProcessCurrentFile();
        }

        private void OnExtractError(Exception ex)
        {
            var errorString = $"Error while extracting [{_extractor.SourceFile}]";
            if (!OnRepairError(errorString, ex))
            {
                OnFatalError(errorString, ex);
            }
        }

        private void OnExtractProgressChanged(int percents)
        {
            if (_currentFile.Id != ExternalFilesEnum.Installer)
            {
                int totalPercents = ProgressHelper.GetTotalProgress(_currentFile, percents);
                ProgressChanged?.Invoke(totalPercents);
            }
        }

        /// <summary>
        /// Removes the head of the list, the package just installed, which matches the
        /// FirstOrDefault pick in ProcessCurrentFile.
        /// </summary>
        private void OnDependencyInstallCompleted()
        {
            _currentFile.FilesToInstall.RemoveAt(0);
            _isRebootForced = _isRebootForced || _dependencyInstaller.IsRebootForced;
            ProcessCurrentFile();
        }

        private void OnDependencyInstallError(Exception ex)
        {
            var errorString = $"Error while installing [{_dependencyInstaller.Path}]";
            if (!OnRepairError(errorString, ex))
            {
                OnFatalError(errorString, ex);
            }
        }

        /// <summary>
        /// IsError is set first, so checks made during and after this call see the failure. It
        /// logs, sends the error event, cancels any running helper, removes temp and shows the
        /// complete view.
        /// </summary>
        public async Task OnFatalError(string shortMessage, Exception exception = null)
        {
            IsError = true;
            LogHelper.Error($"{shortMessage} :[{(exception == null ? null : LogHelper.ExceptionMessage(exception))}]");
            await SendFatalErrorAnalyticsEvent(shortMessage);
            CancelProgress();
            NavigateToComplete();
        }
    }
}
