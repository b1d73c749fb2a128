/*
 * Wraps the file system work of the installation: removing folders, measuring sizes and free
 * space, and reading file versions. It also removes the download mark and creates and removes the
 * all-users shortcuts. RemoveDirectory, UnblockFile and CreateShortcuts log their failures and go
 * on, while the other methods let exceptions reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Installer.Helpers
{
    /// <summary>
    /// Works with the folders, files and shortcuts of the installation.
    /// </summary>
    public static class FileSystemHelper
    {
        /// <summary>
        /// The mark lives in an alternate data stream of the file, reached by appending this name
        /// to the file's path.
        /// </summary>
        private const string ZoneIdentifierStream = ":Zone.Identifier";
        private const string ShortcutExtension = ".lnk";

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool DeleteFile(string path);

        /// <summary>
        /// Removes the folder with all it holds; errors are logged, not thrown.
        /// </summary>
        public static void RemoveDirectory(string path)
        {
            try
            {
                // A null, empty or missing path is no error and does nothing.
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Error($"Can not remove [{path}]: {exception.Message}");
            }
        }

        public static long GetDirectorySize(string path)
        {
            // Sums the byte length of every file in all subfolders; a missing folder counts as 0.
            return Directory.Exists(path)
                ? new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length)
                : 0;
        }

        public static long GetDriveFreeSpace(string path)
        {
            // A relative path is resolved against the current folder, and the space free for the
            // current user on its drive root is returned, e.g. on C:\ for a path under Program
            // Files.
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
        }

        /// <summary>
        /// Returns the file's version, or null when it has none.
        /// </summary>
        public static Version GetFileVersion(string path)
        {
            // A file without version info, or with a version text that does not parse, also gives
            // null.
            return File.Exists(path) ? ApplicationHelper.GetVersion(FileVersionInfo.GetVersionInfo(path).FileVersion) : null;
        }

        /// <summary>
        /// Removes the mark that Windows puts on downloaded files.
        /// </summary>
        public static void UnblockFile(string path)
        {
            try
            {
                // DeleteFile returns false when the file has no such stream, and the result is
                // ignored, so an unmarked file passes without a log entry.
                DeleteFile(path + ZoneIdentifierStream);
            }
            catch (Exception exception)
            {
                LogHelper.Error($"Can not unblock [{path}]: {exception.Message}");
            }
        }

        /// <summary>
        /// Creates the app's shortcuts on the desktop and in the start menu.
        /// </summary>
        public static void CreateShortcuts(string appName, string exePath)
        {
            try
            {
                // WScript.Shell is reached by late binding; any failure stops the remaining
                // shortcuts and is only logged.
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                foreach (var shortcutPath in GetShortcutPaths(appName))
                {
                    // CreateShortcut also opens an existing shortcut at that path, so Save
                    // overwrites it with the new target and working folder.
                    dynamic shortcut = shell.CreateShortcut(shortcutPath);
                    shortcut.TargetPath = exePath;
                    shortcut.WorkingDirectory = Path.GetDirectoryName(exePath);
                    shortcut.Save();
                }
            }
            catch (Exception exception)
            {
                LogHelper.Error($"Can not create shortcuts: {exception.Message}");
            }
        }

        public static void RemoveShortcuts(string appName)
        {
            // Only shortcuts that exist are deleted; a deletion error is thrown to the caller.
            foreach (var shortcutPath in GetShortcutPaths(appName).Where(File.Exists))
            {
                File.Delete(shortcutPath);
            }
        }

        private static string[] GetShortcutPaths(string appName)
        {
            // Both shortcuts are in the folders shared by all users: the desktop and the start
            // menu programs folder.
            return new[]
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), appName + ShortcutExtension),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), appName + ShortcutExtension)
            };
        }
    }
}
