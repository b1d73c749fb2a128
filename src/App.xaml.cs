using Installer.Helpers;
using Installer.Interfaces.Views;
using Installer.Models;
using Installer.ViewModels;
using Installer.Views;
using System.Windows;
using Unity;

namespace Installer
{
    /// <summary>
    /// Starts the installer: reads the command line and the data, fills the container and runs the model.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ApplicationHelper.InitStartup(e.Args);
            ApplicationHelper.InitData();

            var container = IoCContainer.Instance;
            container.RegisterSingleton<InstallerModel>();

            container.RegisterSingleton<IMainView, MainWindow>();
            container.RegisterSingleton<ILicenseView, LicenseView>();
            container.RegisterSingleton<ISelectView, SelectView>();
            container.RegisterSingleton<IProgressView, ProgressView>();
            container.RegisterSingleton<ICompleteView, CompleteView>();

            container.RegisterSingleton<LicenseViewModel>();
            container.RegisterSingleton<SelectViewModel>();
            container.RegisterSingleton<ProgressViewModel>();
            container.RegisterSingleton<CompleteViewModel>();

            // The window must subscribe to CurrentViewChanged before the model's first Navigate.
            container.Resolve<IMainView>();
            container.Resolve<InstallerModel>().Init();
        }
    }
}
