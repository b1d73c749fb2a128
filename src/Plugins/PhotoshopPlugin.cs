namespace Installer.Plugins
{
    /// <summary>
    /// Adobe Photoshop: the plug-in goes into &lt;host&gt;\Plug-ins\&lt;applicationName&gt;\.
    /// </summary>
    public class PhotoshopPlugin : AdobePlugin
    {
        public PhotoshopPlugin(string applicationName)
            : base(PluginEnum.Photoshop, "Adobe Photoshop", "Photoshop", applicationName)
        {
        }
    }
}
