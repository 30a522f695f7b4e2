/*
 * Copies a file into a destination path from either a local file path or an HTTP address, and
 * reports progress as DownloadProgress values. DownloadAsync picks the route from the parsed URI,
 * and Download wraps it synchronously. The URL route resumes a partly written destination with a
 * Range request and retries network failures up to the configured count. Both routes end in
 * SaveToLocalDiskAsync, which streams the bytes to disk and reports the running total after each
 * chunk.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PelvoNia.Network
{
    public class Downloader : IDownloader
    {
        /// <summary>
        /// One client per Downloader, reused across every call and every retry attempt.
        /// </summary>
        private readonly HttpClient _client;
        private readonly int _maxRetry;
        /// <summary>
        /// Explicit implementation, so the client is reachable only through an IDownloader
        /// reference.
        /// </summary>
        HttpClient IDownloader.HttpClient => _client; 
        /// <summary>
        /// The timeout is in seconds and applies to each request the shared client sends.
        /// </summary>
        public Downloader(int maxRetry, int timeout = 0)
        {
            _client = new HttpClient();

            // If timeout is 0, it means no timeout limit.
            _client.Timeout = timeout == 0 ? Timeout.InfiniteTimeSpan : TimeSpan.FromSeconds(timeout);
            _maxRetry = maxRetry;
        }

        public async Task DownloadAsync(string source, string destination, int bufferSize, IProgress<DownloadProgress>? progress = null, CancellationToken cancellationToken = default)
        {
            // An absolute local path such as C:\data\a.zip parses as a file URI and is copied,
            // while an http or https address is fetched over the network.
            if (new Uri(source).IsFile)
                await DownloadFromPathAsync(source, destination, progress);
            else
                await DownloadFromUrlAsync(source, destination, bufferSize, progress, cancellationToken);
        }

        public void Download(string source, string destination, int bufferSize, IProgress<DownloadProgress>? progress = null, CancellationToken cancellationToken = default)
        {
            // Blocks the calling thread until the async download finishes, and lets its exceptions
            // surface directly.
            DownloadAsync(source, destination, bufferSize, progress, cancellationToken).GetAwaiter().GetResult();
        }

        public async Task DownloadFromPathAsync(string filePath, string destination, IProgress<DownloadProgress>? progress = null)
        {
            // A missing source file ends the call with no copy and no progress report.
            if (!File.Exists(filePath))
                return;

            // FileShare.None keeps other processes from opening the source while it is being
            // copied.
            await using var sourceStream = new FileStream(
                filePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.None);

            long totalBytes = sourceStream.Length;
            string fileName = Path.GetFileName(filePath);
            await SaveToLocalDiskAsync(
                sourceStream,
                totalBytes,
                currentLength: 0,
                fileName,
                262144, 
                false,
                destination,
                progress);
        }

        public async Task DownloadFromUrlAsync(string url, string destination, int bufferSize, IProgress<DownloadProgress>? progress = null, CancellationToken cancellationToken = default)
        {
            long existingLength = 0;
            long totalBytes = 0;

            // The size of an existing destination becomes the resume offset for the first request.
            if (File.Exists(destination))
                existingLength = new FileInfo(destination).Length;

            // The name is taken from the URL path and used only in progress messages.
            string fileName = Path.GetFileName(new Uri(url).LocalPath);

            int attempt = 0;
            // A maxRetry of 0 or less sends no request at all. Both the 416 path and network
            // errors count toward the same attempt limit, and the last one is thrown.
            while (attempt < _maxRetry)
            {
                try
                {
                    // The request is built anew on each attempt, because an HttpRequestMessage
                    // cannot be sent twice.
                    using var request = new HttpRequestMessage(HttpMethod.Get, url);
                    if (existingLength > 0)
                        request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(existingLength, null);

                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // rather than held in memory.
                    using var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

                    // A 416 means the saved offset lies beyond the server's file, so the partial
                    // file is discarded and the next attempt fetches it from the start.
                    if (response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                    {
                        if (File.Exists(destination))
                            File.Delete(destination);
                        existingLength = 0;
                        attempt++;
                        // The last attempt ends with the 416 as an error, not with a missing file.
                        if (attempt == _maxRetry) response.EnsureSuccessStatusCode();
                        continue;
                    }

                    response.EnsureSuccessStatusCode();
                    // For a 206 the Content-Range total is the full file size; for example "bytes
                    // 1000-4999/5000" gives 5000, not the 4000 bytes left to send.
                    totalBytes = response.Content.Headers.ContentRange != null
                        ? response.Content.Headers.ContentRange.Length ?? 0
                        : response.Content.Headers.ContentLength ?? 0;

                    // Check if we actually have the whole file already
                    if (totalBytes > 0 && existingLength >= totalBytes)
                    {
                        // This report carries only a status and the totals, with an empty file
                        // name.
                        progress?.Report(new DownloadProgress { BytesReceived = existingLength, TotalBytes = totalBytes, Status = $"Downloaded {fileName}" });
                        break;
                    }

                    // Only a 206 appends. A server that ignores Range answers 200 with the full
                    // body, and the file is then recreated, with progress counted from 0.
                    bool isResume = response.StatusCode == HttpStatusCode.PartialContent;

                    using var httpStream = await response.Content.ReadAsStreamAsync();
                    await SaveToLocalDiskAsync(httpStream, totalBytes, isResume ? existingLength : 0, fileName, bufferSize, isResume, destination, progress, cancellationToken);
                    break; // Success
                }
                catch (HttpRequestException) when (attempt < _maxRetry - 1)
                {
                    // Attempts are counted from 1, so the first retry reads "Attempt 1/N".
                    progress?.Report(new DownloadProgress { Status = $"Network lag. Retrying in 3s... Attempt {attempt + 1}/{_maxRetry}", IsError = true, TotalBytes = totalBytes, BytesReceived = existingLength });
                    if (File.Exists(destination))
                    {
                        // The next attempt resumes from the bytes already written before the
                        // failure.
                        existingLength = new FileInfo(destination).Length;
                    }
                    await Task.Delay(3000);
                    attempt++;
                }
            }
        }

        /// <summary>
        /// Writes the stream to the destination in chunks; currentLength is the starting offset, so
        /// progress counts toward the whole file size even when resuming.
        /// </summary>
        private async Task SaveToLocalDiskAsync(
            Stream stream,
            long totalLength,
            long currentLength,
            string fileName,
            int bufferSize,
            bool isAppendOrCreate,
            string destination,
            IProgress<DownloadProgress>? progress = null,
            CancellationToken cancellationToken = default)
        {
            // Append to file when resuming, otherwise create a new one
            var fileMode = isAppendOrCreate ? FileMode.Append : FileMode.Create;
            await using var fileStream = new FileStream(destination, fileMode, FileAccess.Write, FileShare.None, bufferSize, FileOptions.SequentialScan | FileOptions.Asynchronous);

            byte[] buffer = new byte[bufferSize];

            int read;
            // ReadAsync returns 0 at end of stream, which ends the loop.
            while ((read = await stream.ReadAsync(buffer, cancellationToken)) > 0)
            {
                await fileStream.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                currentLength += read;
                // Report progress
                progress?.Report(new DownloadProgress
                {
                    FileName = fileName,
                    BytesReceived = currentLength,
                    TotalBytes = totalLength
                });
            }
        }
    }

    /// <summary>
    /// Carries either a chunk update (file name and byte counts) or a status message, with IsError
    /// set for retry notices.
    /// </summary>
    public class DownloadProgress
    {
        public string Status { get; set; } = "";
        public string FileName { get; set; } = "";
        public bool IsError { get; set; } = false;
        public long BytesReceived { get; set; }
        public long TotalBytes { get; set; }
        /// <summary>
        /// A total of 0 means the size is unknown and gives 0 percent; for example 2,621,440 of
        /// 5,242,880 bytes gives 50, and values past the total are capped at 100.
        /// </summary>
        public double Percentage => TotalBytes == 0 ? 0 : Math.Min(100.0, BytesReceived * 100.0 / TotalBytes);
        /// <summary>
        /// 2,621,440 bytes is 2.5 here, using 1024 × 1024 bytes per unit.
        /// </summary>
        public double ReceivedMB => BytesReceived / 1024.0 / 1024.0;
        public double TotalMB => TotalBytes / 1024.0 / 1024.0;
    }
}
