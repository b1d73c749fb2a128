/*
 * Downloads one url into one file with WebClient. StartDownload returns at once, and the outcome
 * comes later through ProgressChanged, DownloadCompleted or DownloadError. Each start makes a new
 * client, which the completion handler disposes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Installer.Helpers
{
    /// <summary>
    /// Downloads one file asynchronously; the results come as events.
    /// </summary>
    public class DownloadHelper
    {
        private readonly string _filePath;
        private WebClient _client;

        public string SourceUrl { get; }

        public bool IsCanceled { get; private set; }

        public event Action<int> ProgressChanged;
        public event Action DownloadCompleted;
        public event Action<Exception> DownloadError;

        public DownloadHelper(string url, string filePath)
        {
            SourceUrl = url;
            _filePath = filePath;
        }

        public void StartDownload()
        {
            IsCanceled = false;
            try
            {
                // The target folder is created first, since the download fails when it is missing;
                // a failure while setting up is reported through DownloadError on the caller's
                // thread.
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                _client = new WebClient();
                _client.DownloadProgressChanged += (sender, e) => ProgressChanged?.Invoke(e.ProgressPercentage);
                _client.DownloadFileCompleted += OnDownloadFileCompleted;
                _client.DownloadFileAsync(new Uri(SourceUrl), _filePath);
            }
            catch (Exception exception)
            {
                DownloadError?.Invoke(exception);
            }
        }

        public void StopDownload()
        {
            // Before any start the client is null and only the flag is set.
            IsCanceled = true;
            _client?.CancelAsync();
        }

        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            // A canceled download reaches DownloadCompleted, not DownloadError, so its handlers
            // must check IsCanceled.
            if (e.Error != null && !e.Cancelled)
            {
                DownloadError?.Invoke(e.Error);
                return;
            }
            DownloadCompleted?.Invoke();
        }
    }
}
