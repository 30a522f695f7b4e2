/*
 * Declares the download contract that Downloader implements: synchronous and asynchronous entry
 * points that pick a route by source, plus the separate URL and local-path routes. Each method can
 * report progress through an optional IProgress.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PelvoNia.Network
{
    public interface IDownloader
    {
        /// <summary>
        /// Gets the internal HttpClient, shared for better performance when downloading in parallel
        /// </summary>
        HttpClient HttpClient { get; }

        void Download(string source, string destination, int bufferSize, IProgress<DownloadProgress>? progress = null, CancellationToken cancellationToken = default);

        Task DownloadAsync(string source, string destination, int bufferSize, IProgress<DownloadProgress>? progress = null, CancellationToken cancellationToken = default);

        Task DownloadFromUrlAsync(string url, string destination, int bufferSize, IProgress<DownloadProgress>? progress = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the other download methods, this one takes no buffer size and no cancellation
        /// token.
        /// </summary>
        Task DownloadFromPathAsync(string filePath, string destination, IProgress<DownloadProgress>? progress = null);
    }
}
