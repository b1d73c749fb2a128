/*
 * Puts the Lightroom plug-in in the per-user Modules folder instead of a registry host folder,
 * then fills placeholders in the copied .lua files. Install and Uninstall ignore CustomAppPath and
 * the host folders, though PluginService still calls the inherited CanInstall before Install, so a
 * host must still be found.
 */
using Installer.Helpers;
using System;
using System.IO;
using System.Linq;

namespace Installer.Plugins
{
    /// <summary>
    /// Adobe Lightroom: the plug-in goes into %AppData%\Adobe\Lightroom\Modules\&lt;spacelessAppName&gt;.lrplugin\,
    /// with the LrPluginPlaceholders filled in its .lua files.
    /// </summary>
    public class LightroomPlugin : AdobePlugin
    {
        private const string LuaExtension = ".lua";

        public LightroomPlugin(string applicationName)
            : base(PluginEnum.Lightroom, "Adobe Lightroom", "Lightroom", applicationName)
        {
        }

        /// <summary>
        /// Only spaces are removed: "My App" becomes "MyApp".
        /// </summary>
        private string SpacelessAppName => ApplicationName.Replace(" ", String.Empty);

        /// <summary>
        /// The folder is per user under %AppData%, for example
        /// ...\Adobe\Lightroom\Modules\MyApp.lrplugin.
        /// </summary>
        private string ModuleFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Adobe", "Lightroom", "Modules", SpacelessAppName + ".lrplugin");

        public override void Install(string installedAppExePath)
        {
            // A new GUID is made on each install, so reinstalling writes a different value into
            // the .lua files.
            var guid = Guid.NewGuid().ToString();
            var written = CopyFolder(GetSourceFolder(installedAppExePath), ModuleFolder);
            // Only the files just copied are edited. The extension is compared without case, so
            // .LUA files are included.
            foreach (var file in written.Where(f => String.Equals(Path.GetExtension(f), LuaExtension, StringComparison.OrdinalIgnoreCase)))
            {
                // Each placeholder is replaced everywhere in the file. PluginPath receives the exe
                // path itself, not its folder.
                var text = File.ReadAllText(file)
                    .Replace(LrPluginPlaceholders.AppName, ApplicationName)
                    .Replace(LrPluginPlaceholders.PluginPath, installedAppExePath)
                    .Replace(LrPluginPlaceholders.SpacelessAppName, SpacelessAppName)
                    .Replace(LrPluginPlaceholders.Guid, guid);
                File.WriteAllText(file, text);
            }

            LogHelper.Debug("Lightroom plugin installed into " + ModuleFolder);
        }

        public override void Uninstall(string installedAppExePath)
        {
            // Only the Modules folder is removed. No host Plug-ins folder is touched.
            DeleteFolder(ModuleFolder);
        }
    }
}
