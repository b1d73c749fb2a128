/*
 * Runs one dependency installer as a child process with the fixed dependency arguments on a
 * thread-pool thread and waits for it to exit. It reports through InstallCompleted or
 * InstallError, which are raised on that thread, not the caller's. The exit code decides the
 * outcome, and IsRebootForced records whether the installer asked for a restart.
 */
using Installer.Constants;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Installer.Helpers
{
    /// <summary>
    /// Runs one installer of the .Net Framework or of the redistributables and waits for it.
    /// </summary>
    public class DependencyHelper
    {
        private readonly bool _isRedist;

        public string Path { get; }

        /// <summary>
        /// Specifies whether the installer asked for a restart of the computer.
        /// </summary>
        public bool IsRebootForced { get; private set; }

        public event Action InstallCompleted;
        public event Action<Exception> InstallError;

        public DependencyHelper(string path, bool isRedist)
        {
            Path = path;
            _isRedist = isRedist;
        }

        public Task Install()
        {
            return Task.Run(() =>
            {
                int exitCode;
                // A start failure, such as a missing file, goes to InstallError and skips the exit
                // code check, leaving IsRebootForced as it was.
                try
                {
                    using (var process = Process.Start(new ProcessStartInfo(Path, CommandlineKeys.DependenciesArguments) { UseShellExecute = false }))
                    {
                        process.WaitForExit();
                        exitCode = process.ExitCode;
                    }
                }
                catch (Exception exception)
                {
                    InstallError?.Invoke(exception);
                    return;
                }

                LogHelper.Debug($"{(_isRedist ? "Redistributable" : ".Net Framework")} [{Path}] exit code {exitCode}");
                // IsRebootForced is set before either event so handlers can read it; a reboot
                // request counts as success, so the install goes on.
                IsRebootForced = exitCode == ExitCodes.RedistForceReboot;
                if (exitCode == ExitCodes.GeneralSuccess || exitCode == ExitCodes.RedistSuccess || IsRebootForced)
                {
                    InstallCompleted?.Invoke();
                }
                else
                {
                    InstallError?.Invoke(new Exception($"Exit code {exitCode} of [{Path}]"));
                }
            });
        }
    }
}
