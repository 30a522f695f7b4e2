/*
 * Downloads a package through an IDownloader and turns each progress update into an UpdateProgress
 * report on the given BackgroundWorker. File URLs are rewritten to paths under the installer's
 * folder before the download starts, and no cancellation token is passed.
 */
using PelvoNia.Network;
using System.ComponentModel;
using System.IO;
using System.Threading;
using SPA_Installer.Model;

namespace SPA_Installer.Services
{
    /// <summary>
    /// Package download implementation.
    /// </summary>
    public class DownloadService
    {
        private readonly IDownloader _downloader;

        public DownloadService(IDownloader downloader)
        {
            _downloader = downloader;
        }

        public static void DownloadPackage(
            BackgroundWorker worker,
            DownloadService downloadService,
            int bufferSize,
            string packageUrl,
            string destinationPath
        )
        {
            var progress = new SyncProgress<DownloadProgress>(
                p =>
                {
                    // The worker's integer percent is truncated, so 73.9 becomes 73, while
                    // UpdateProgress keeps the full value; an empty status becomes a Downloading
                    // message with the file name.
                    worker.ReportProgress(
                        (int)p.Percentage, new UpdateProgress()
                        {
                            Status = p.Status == "" ? $"Downloading {p.FileName}" : p.Status,
                            Percentage = p.Percentage,
                            DownloadedMB = p.ReceivedMB,
                            TotalMB = p.TotalMB,
                            IsError = p.IsError
                        });
                });

            if (new Uri(packageUrl).IsFile
                && Uri.TryCreate(packageUrl, UriKind.RelativeOrAbsolute, out Uri? uri)
                && uri != null
                && uri.IsAbsoluteUri
                && packageUrl.Contains("file://", StringComparison.OrdinalIgnoreCase))
            {
                packageUrl = Path.Combine(Installation.CurrentFolder, packageUrl.Replace("file://", "", StringComparison.OrdinalIgnoreCase));
            }

            downloadService._downloader.Download(
                packageUrl,
                destinationPath,
                bufferSize,
                progress,
                CancellationToken.None
            );
        }

        /// <summary>
        /// Reports on the downloading thread, so reports keep their order and end with the download.
        /// </summary>
        private sealed class SyncProgress<T>(Action<T> report) : IProgress<T>
        {
            public void Report(T value) => report(value);
        }
    }
}
