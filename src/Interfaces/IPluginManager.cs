/*
 * Declares a source of the plugin set as IPlugin instances.
 */
using System.Collections.Generic;

namespace Installer.Interfaces
{
    interface IPluginManager
    {
        IEnumerable<IPlugin> GetPluginCollection();
    }
}
