using Installer.Interfaces;
using System.Collections.Generic;

namespace Installer.Plugins
{
    /// <summary>
    /// Holds one plugin per PluginEnum value but None; the same objects on every call.
    /// </summary>
    internal class PluginManager : IPluginManager
    {
        private readonly List<IPlugin> _plugins;

        public PluginManager(string manufacturerName, string applicationName)
        {
            _plugins = new List<IPlugin>
            {
                new PhotoshopPlugin(applicationName),
                new LightroomPlugin(applicationName),
                new PsElementsPlugin(applicationName)
            };
        }

        public IEnumerable<IPlugin> GetPluginCollection()
        {
            return _plugins;
        }
    }
}
