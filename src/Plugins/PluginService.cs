using Installer.Helpers;
using Installer.Interfaces;
using System;
using System.Collections.Generic;

namespace Installer.Plugins
{
    /// <summary>
    /// Installs the installed app's plug-in into the selected host applications and removes it from all of them.
    /// </summary>
    public class PluginService : IPluginService
    {
        private readonly IPluginManager _pluginManager;

        public PluginService(string manufacturerName, string applicationName)
        {
            _pluginManager = new PluginManager(manufacturerName, applicationName);
        }

        public IEnumerable<IPlugin> GetPluginCollection()
        {
            return _pluginManager.GetPluginCollection();
        }

        /// <summary>
        /// Installs into each plugin the user selected that can be installed.
        /// </summary>
        public void InstallPlugins(string installedAppExePath)
        {
            foreach (var plugin in _pluginManager.GetPluginCollection())
            {
                if (plugin.SelectedForInstall && plugin.CanInstall())
                {
                    plugin.Install(installedAppExePath);
                }
            }
        }

        /// <summary>
        /// Removes the plug-in from every host; a failure in one does not stop the others.
        /// </summary>
        public void UninstallPlugins(string installedAppExePath)
        {
            foreach (var plugin in _pluginManager.GetPluginCollection())
            {
                try
                {
                    plugin.Uninstall(installedAppExePath);
                }
                catch (Exception ex)
                {
                    LogHelper.Error($"{plugin.DisplayName} plugin uninstall error " + ex.Message);
                }
            }
        }
    }
}
