/*
 * Declares installing, uninstalling and listing plugins for the app at the given exe path.
 */
using System.Collections.Generic;

namespace Installer.Interfaces
{
    public interface IPluginService
    {
        void InstallPlugins(string installedAppExePath);
        void UninstallPlugins(string installedAppExePath);
        IEnumerable<IPlugin> GetPluginCollection();
    }
}
