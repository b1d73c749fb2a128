/*
 * Describes one plugin: its id, display name and icon, whether it can install, and install or
 * uninstall against the installed app's exe path.
 */
using Installer.Plugins;

namespace Installer.Interfaces
{
    public interface IPlugin
    {
        PluginEnum Id { get; }
        string DisplayName { get; }
        bool CanInstall();
        void Install(string installedAppExePath);
        void Uninstall(string installedAppExePath);
        bool IsAppDetected { get; }
        string IconPath { get; }
        string CustomAppPath { get; set; }
        bool SelectedForInstall { get; set; }
    }
}
