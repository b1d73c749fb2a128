using Installer.DataModels;
using Installer.Localizer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Installer.Helpers
{
    /// <summary>
    /// Starts and finds processes: the installer's own restarts, the installed app and the user's confirmations.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// True when the running exe sits directly in tempFolder. Both sides are made full and lose
        /// a trailing separator, and case is ignored, so "C:\Temp\" and "c:\temp" match.
        /// </summary>
        public static bool IsRunFromTemp(string tempFolder)
        {
            // Without TrimEnd, a tempFolder given with a trailing separator would never equal the
            // directory name, which has none.
            return string.Equals(Path.GetFullPath(Path.GetDirectoryName(GetCurrentProcessPath())).TrimEnd(Path.DirectorySeparatorChar),
                Path.GetFullPath(tempFolder).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the installer into the temp folder, starts the copy with the same arguments and ends this one.
        /// </summary>
        public static bool RunCopyFromTemp(string tempFolder, string fileName)
        {
            try
            {
                Directory.CreateDirectory(tempFolder);
                string copyPath = Path.Combine(tempFolder, fileName);
                // Overwrites a copy left in the temp folder by an earlier run.
                File.Copy(GetCurrentProcessPath(), copyPath, true);
                // Skip(1) drops the exe path, which GetCommandLineArgs puts first. On success this
                // call ends the process, so false comes back only when the copy or the start
                // throws.
                RunProcessExitCurrent(copyPath, true, GetArgsString(Environment.GetCommandLineArgs().Skip(1)));
                return true;
            }
            catch (Exception exception)
            {
                LogHelper.Error(LogHelper.ExceptionMessage(exception));
                return false;
            }
        }

        /// <summary>
        /// Starts the process, elevated when asAdmin, and ends the current one.
        /// </summary>
        public static void RunProcessExitCurrent(string path, bool asAdmin, string arguments)
        {
            LogHelper.Debug($"Run [{path}] {arguments}");
            // Verb only takes effect with UseShellExecute; "runas" asks for elevation, and an
            // empty verb starts the process normally.
            Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = true, Verb = asAdmin ? "runas" : string.Empty });
            // The new process is not waited for; this one exits at once with code 0.
            Environment.Exit(0);
        }

        public static string GetArgsString(params string[] args)
        {
            return GetArgsString((IEnumerable<string>)args);
        }

        /// <summary>
        /// Joins the arguments into a command line, quoting those with spaces.
        /// </summary>
        public static string GetArgsString(IEnumerable<string> args)
        {
            // Only arguments with a space are quoted: "C:\My Folder" becomes "\"C:\My Folder\"".
            return string.Join(" ", args.Select(arg => arg.Contains(" ") ? $"\"{arg}\"" : arg));
        }

        public static string GetCurrentProcessPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }

        /// <summary>
        /// Returns the name of the app (or of its legacy app) that is running, else empty.
        /// </summary>
        public static string GetRunnedAppName(InstallerCustomDataModel custom)
        {
            // ApplicationName is checked before the legacy name. Null or empty names are skipped
            // before any process lookup.
            return new[] { custom.ApplicationName, custom.LegacyCustomApplicationName }
                .Where(name => !string.IsNullOrEmpty(name))
                .FirstOrDefault(name => Process.GetProcessesByName(name).Any())
                ?? string.Empty;
        }

        /// <summary>
        /// Starts the app without the installer's elevation, through the shell.
        /// </summary>
        public static void RunProcessNoAdmin(string path)
        {
            // The path is quoted so spaces in it survive as one argument.
            Process.Start("explorer.exe", $"\"{path}\"");
        }

        /// <summary>
        /// Yes is the only answer that returns true.
        /// </summary>
        public static bool AskExitConfirmation()
        {
            return MessageBox.Show("Are you sure you want to exit <AppName> Setup?".Translate(),
                "Exit".Translate(), MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// OK is the only answer that returns true; closing the box counts as Cancel.
        /// </summary>
        public static bool AskTryAgainConfirmation()
        {
            return MessageBox.Show("Please check your internet connection and press OK to try again.".Translate(),
                "We're having trouble connecting.".Translate(), MessageBoxButton.OKCancel) == MessageBoxResult.OK;
        }

        /// <summary>
        /// "App" becomes "App.exe".
        /// </summary>
        public static string ToExeName(string appName)
        {
            return $"{appName}.exe";
        }
    }
}
