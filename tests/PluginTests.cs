/*
 * Exercises PluginService against real folders under a per-test temp root and, for Photoshop, a
 * real version key under HKEY_LOCAL_MACHINE. Each test builds a fake install whose Plugins folder
 * holds one file and lets the service detect hosts through GetPluginCollection. It then checks
 * what InstallPlugins copied and what UninstallPlugins(null) removed. Dispose deletes the temp
 * root and prunes the registry keys the tests created.
 */
using Installer.Plugins;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Installer.Tests
{
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own root folder and registry
        /// version name; the version also ends up in the Lightroom module name.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "PluginTests" + Guid.NewGuid().ToString("N"));
        private readonly string _version = "Test" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// An install folder with Plugins\&lt;plugin&gt;\&lt;file&gt;; returns its exe path.
        /// </summary>
        private string MakeInstall(PluginEnum plugin, string file, string text)
        {
            var folder = Directory.CreateDirectory(Path.Combine(_root, "install", "Plugins", plugin.ToString())).FullName;
            File.WriteAllText(Path.Combine(folder, file), text);
            // App.exe itself is never written; the service finds Plugins beside it, so only its
            // folder matters.
            return Path.Combine(_root, "install", "App.exe");
        }

        [Fact]
        public void InstallsIntoRegistryHostAndUninstalls()
        {
            var host = Directory.CreateDirectory(Path.Combine(_root, "Photoshop")).FullName;
            // Photoshop is detected through the ApplicationPath value of this version key; writing
            // under LocalMachine needs an elevated test run.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Adobe\Photoshop\" + _version))
            {
                key.SetValue("ApplicationPath", host);
            }
            var exe = MakeInstall(PluginEnum.Photoshop, "a.8bf", "filter");
            var service = new PluginService("Maker", "App");
            // Later steps change properties on one returned collection and expect InstallPlugins
            // to act on them, so repeated calls must agree.
            Assert.Equal(service.GetPluginCollection(), service.GetPluginCollection());
            var photoshop = service.GetPluginCollection().Single(p => p.Id == PluginEnum.Photoshop);
            Assert.True(photoshop.IsAppDetected);
            Assert.True(photoshop.SelectedForInstall);

            service.InstallPlugins(exe);
            // The file lands in the host's Plug-ins folder, in a subfolder named after the app
            // name given to the constructor, with its text unchanged.
            Assert.Equal("filter", File.ReadAllText(Path.Combine(host, "Plug-ins", "App", "a.8bf")));

            service.UninstallPlugins(null);
            Assert.False(Directory.Exists(Path.Combine(host, "Plug-ins", "App")));
        }

        [Fact]
        public void LightroomFillsPlaceholders()
        {
            // The name has spaces so the two name placeholders can be told apart: with a version
            // of Test1, "Test App Test1" becomes "TestAppTest1".
            var appName = "Test App " + _version;
            var exe = MakeInstall(PluginEnum.Lightroom, "Info.lua",
                "id = '<GUID>' name = '<appName>' path = [[<pluginPath>]] module = '<spacelessAppName>'");
            var service = new PluginService("Maker", appName);
            var lightroom = service.GetPluginCollection().Single(p => p.Id == PluginEnum.Lightroom);
            // Lightroom has no registry key here; an existing CustomAppPath plus an explicit
            // selection is what lets it install.
            lightroom.CustomAppPath = Directory.CreateDirectory(Path.Combine(_root, "Lightroom")).FullName;
            lightroom.SelectedForInstall = true;
            var module = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Adobe", "Lightroom", "Modules", "TestApp" + _version + ".lrplugin");

            // The module goes to the user's roaming AppData, outside _root, so the finally block
            // removes it even when an assert fails.
            try
            {
                service.InstallPlugins(exe);
                var text = File.ReadAllText(Path.Combine(module, "Info.lua"));
                Assert.DoesNotContain("<", text);
                Assert.Contains("name = '" + appName + "'", text);
                // <pluginPath> is replaced by the exe path, not by a plugin folder.
                Assert.Contains("[[" + exe + "]]", text);
                Assert.Contains("module = 'TestApp" + _version + "'", text);

                service.UninstallPlugins(null);
                Assert.False(Directory.Exists(module));
            }
            finally
            {
                if (Directory.Exists(module))
                {
                    Directory.Delete(module, true);
                }
            }
        }

        [Fact]
        public void MissingHostIsNotInstalled()
        {
            var exe = MakeInstall(PluginEnum.Photoshop, "a.8bf", "filter");
            var service = new PluginService("Maker", "App");
            var elements = service.GetPluginCollection().Single(p => p.Id == PluginEnum.PsElements);
            Assert.False(elements.IsAppDetected);
            // CanInstall is false without a detected host, and the call below checks that
            // selecting it anyway still makes InstallPlugins skip it.
            Assert.False(elements.CanInstall());

            // Would throw: the install folder has no Plugins\PsElements.
            elements.SelectedForInstall = true;
            service.InstallPlugins(exe);
        }

        public void Dispose()
        {
            // The version key is removed outright; its parents go only when empty, since other
            // software may keep values there.
            DeleteEmptyKey(@"SOFTWARE\Adobe\Photoshop\" + _version, force: true);
            DeleteEmptyKey(@"SOFTWARE\Adobe\Photoshop", force: false);
            DeleteEmptyKey(@"SOFTWARE\Adobe", force: false);
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        private static void DeleteEmptyKey(string path, bool force)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(path))
            {
                // A missing key is left alone, and unless forced, a key with any subkey or value
                // is kept; the key is closed before its tree is deleted.
                if (key == null || (!force && (key.SubKeyCount > 0 || key.ValueCount > 0)))
                {
                    return;
                }
            }
            Registry.LocalMachine.DeleteSubKeyTree(path, false);
        }
    }
}
