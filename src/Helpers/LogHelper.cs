/*
 * Appends lines with a timestamp and a level to one log file in
 * ApplicationHelper.Data.LogFolderPath, creating the folder when needed. A lock keeps lines from
 * different threads whole. Any write failure is swallowed, including one before InitData has set
 * the folder path.
 */
using System;
using System.IO;

namespace Installer.Helpers
{
    /// <summary>
    /// Writes the installer's log into Data.LogFolderPath.
    /// </summary>
    public static class LogHelper
    {
        private const string LogFileName = "Installer.log";
        private static readonly object _lock = new object();

        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static string ExceptionMessage(Exception exception)
        {
            // Gives the full text, with the stack trace and inner exceptions, not just the
            // message.
            return exception.ToString();
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(ApplicationHelper.Data.LogFolderPath);
                    File.AppendAllText(Path.Combine(ApplicationHelper.Data.LogFolderPath, LogFileName),
                        $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}{Environment.NewLine}");
                }
            }
            catch
            {
                // The log must never stop the installation.
            }
        }
    }
}
