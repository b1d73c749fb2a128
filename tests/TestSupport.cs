/*
 * Provides the shared fixtures: a loopback HTTP server that serves byte arrays and records posts,
 * and helpers for temp folders, in-memory zips and runnable scripts. Other helpers wait on the
 * event-driven download, extract and dependency helpers. Each of these wrappers hooks both the
 * completion and error events to one TaskCompletionSource before starting, then blocks up to 30
 * seconds for whichever fires first. Test parallelization is turned off for the whole assembly.
 */
using Installer.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The helpers keep their state in static classes (ApplicationHelper, UrlHelper): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Installer.Tests
{
    /// <summary>
    /// Serves files and takes posts on 127.0.0.1, as the installer's web and analytics servers do.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Keyed by request path without the leading slash, so a request for /data.zip looks up
        /// "data.zip".
        /// </summary>
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();
        /// <summary>
        /// Each entry is the path, a question mark and the URL-decoded request body.
        /// </summary>
        public List<string> Posts { get; } = new List<string>();
        public int PostStatusCode { get; set; } = 200;
        public string Url { get; }

        public TestServer()
        {
            // Port 0 makes the system pick a free port; the TCP listener is stopped at once so
            // HttpListener can bind that port.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/";
            tcp.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The serve loop runs in the background and handles one request at a time.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener in Dispose makes this throw, which ends the loop.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var request = context.Request;
                var path = request.Url.AbsolutePath.TrimStart('/');
                if (request.HttpMethod == "POST")
                {
                    // Posts is locked because the loop runs on a pool thread while tests read the
                    // list.
                    lock (Posts)
                    {
                        Posts.Add(path + "?" + WebUtility.UrlDecode(new StreamReader(request.InputStream).ReadToEnd()));
                    }
                    context.Response.StatusCode = PostStatusCode;
                }
                else if (Files.TryGetValue(path, out var bytes))
                {
                    // The length is set for HEAD too, so size probes see it, but only GET receives
                    // the body.
                    context.Response.ContentLength64 = bytes.Length;
                    if (request.HttpMethod == "GET")
                    {
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                // Closing sends the response; until then the client keeps waiting.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    internal static class TestSupport
    {
        public static string NewFolder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name + Guid.NewGuid().ToString("N"))).FullName;
        }

        public static byte[] Zip(Dictionary<string, string> files)
        {
            using (var stream = new MemoryStream())
            {
                // The archive must be disposed before ToArray so that its central directory is
                // written to the stream.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (var file in files)
                    {
                        using (var writer = new StreamWriter(archive.CreateEntry(file.Key).Open()))
                        {
                            writer.Write(file.Value);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A shell script with a run bit stands in for an installer exe.
        /// </summary>
        public static string Script(string body)
        {
            return "#!/bin/sh\n" + body + "\n";
        }

        public static void SetRunBit(string path)
        {
            // chmod +x sets the run bit so the script can be started in place of an installer exe.
            using (var process = System.Diagnostics.Process.Start("chmod", $"+x \"{path}\""))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Runs the helper as the model does, through its events; returns the error it reported, or null.
        /// </summary>
        public static Exception Download(string url, string filePath)
        {
            var result = new TaskCompletionSource<Exception>();
            var downloader = new DownloadHelper(url, filePath);
            // TrySetResult keeps the first event's outcome and ignores any later one.
            downloader.DownloadCompleted += () => result.TrySetResult(null);
            downloader.DownloadError += exception => result.TrySetResult(exception);
            downloader.StartDownload();
            return Wait(result.Task);
        }

        public static Exception Extract(string zipFile, string folder)
        {
            var result = new TaskCompletionSource<Exception>();
            var extractor = new ZipHelper(zipFile, folder);
            extractor.ExtractCompleted += () => result.TrySetResult(null);
            extractor.ExtractError += exception => result.TrySetResult(exception);
            extractor.StartExtract(true);
            return Wait(result.Task);
        }

        public static Exception InstallDependency(DependencyHelper installer)
        {
            var result = new TaskCompletionSource<Exception>();
            installer.InstallCompleted += () => result.TrySetResult(null);
            installer.InstallError += exception => result.TrySetResult(exception);
            installer.Install();
            return Wait(result.Task);
        }

        private static Exception Wait(Task<Exception> task)
        {
            // A helper that never raises either event fails the test here instead of hanging it.
            Assert.True(task.Wait(TimeSpan.FromSeconds(30)), "No event within 30 seconds");
            return task.Result;
        }
    }
}
