/*
 * Extracts a zip archive into a folder on a thread-pool task and reports through events, not
 * through the returned task. StartExtract clears the cancel flag, then runs Extract. Extract
 * resolves each entry against the target folder, refuses any entry that lands outside it, and
 * raises ProgressChanged after each entry. Any exception becomes ExtractError; otherwise
 * ExtractCompleted fires. StopExtract only sets a flag that the loop checks between entries. All
 * three events are raised on the worker thread, so handlers that touch the UI must marshal back
 * themselves.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Installer.Helpers
{
    /// <summary>
    /// Extracts one zip file into a folder on a worker thread; the results come as events.
    /// </summary>
    public class ZipHelper
    {
        private readonly string _folderPath;

        public string SourceFile { get; }

        /// <summary>
        /// Set by StopExtract and read between entries. A canceled run still ends in
        /// ExtractCompleted, so handlers tell a cancel apart by this flag.
        /// </summary>
        public bool IsCanceled { get; private set; }

        public event Action<int> ProgressChanged;
        public event Action ExtractCompleted;
        public event Action<Exception> ExtractError;

        public ZipHelper(string zipFile, string folderPath)
        {
            SourceFile = zipFile;
            _folderPath = folderPath;
        }

        /// <summary>
        /// Starts the extraction; overwrite says whether files already in the folder are replaced.
        /// </summary>
        public Task StartExtract(bool overwrite)
        {
            IsCanceled = false;
            return Task.Run(() =>
            {
                try
                {
                    Extract(overwrite);
                }
                catch (Exception exception)
                {
                    ExtractError?.Invoke(exception);
                    // Keeps ExtractCompleted from following an error, so each run raises exactly
                    // one of the two events.
                    return;
                }
                ExtractCompleted?.Invoke();
            });
        }

        public void StopExtract()
        {
            IsCanceled = true;
        }

        private void Extract(bool overwrite)
        {
            // The trailing separator keeps a sibling such as C:\InstallOther from passing the
            // prefix check for C:\Install.
            string folder = Path.GetFullPath(_folderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var archive = ZipFile.OpenRead(SourceFile))
            {
                for (int index = 0; index < archive.Entries.Count && !IsCanceled; index++)
                {
                    var entry = archive.Entries[index];
                    // GetFullPath resolves "..". For example "../Outside.txt" resolves to the
                    // parent of the folder, which fails the check below and ends the run through
                    // ExtractError.
                    string path = Path.GetFullPath(Path.Combine(_folderPath, entry.FullName));
                    if (!path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException($"The entry [{entry.FullName}] is outside the folder [{_folderPath}]");
                    }
                    // Entries whose names end in a slash have an empty Name and stand for folders.
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(path);
                    }
                    else if (overwrite || !File.Exists(path))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        // Overwrite is passed as true because the choice about keeping existing
                        // files was already made above.
                        entry.ExtractToFile(path, true);
                    }
                    // Skipped files still count. For 3 entries the values are 33, 66 and 100. An
                    // empty archive raises no progress at all.
                    ProgressChanged?.Invoke((index + 1) * 100 / archive.Entries.Count);
                }
            }
        }
    }
}
