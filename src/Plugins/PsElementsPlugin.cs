namespace Installer.Plugins
{
    /// <summary>
    /// Adobe Photoshop Elements: the plug-in goes into &lt;host&gt;\Plug-ins\&lt;applicationName&gt;\.
    /// </summary>
    public class PsElementsPlugin : AdobePlugin
    {
        public PsElementsPlugin(string applicationName)
            : base(PluginEnum.PsElements, "Adobe Photoshop Elements", "Photoshop Elements", applicationName)
        {
        }
    }
}
