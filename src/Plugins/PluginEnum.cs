/*
 * Identifies plugin kinds, and None, zero, is the default value.
 */
namespace Installer.Plugins
{
    public enum PluginEnum
    {
        None = 0,
        Photoshop = 1,
        Lightroom = 2,
        PsElements = 3
    }
}
