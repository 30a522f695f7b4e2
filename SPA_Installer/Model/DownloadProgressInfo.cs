/*
 * Download progress with derived percentage and megabyte values.
 */
namespace SPA_Installer.Model
{
    /// <summary>
    /// Represent package donloading progress
    /// </summary>
    public class DownloadProgressInfo
    {
        public bool IsError { get; set; }
        public long BytesReceived { get; set; }
        public long TotalBytes { get; set; }
        /// <summary>
        /// An unknown size (TotalBytes 0) gives 0, which avoids dividing by zero, and the result is
        /// capped at 100. For example, 5,242,880 of 10,485,760 bytes gives 50 percent and 5.0 MB.
        /// </summary>
        public double Percentage
                    => TotalBytes == 0
                    ? 0
                    : Math.Min(100, BytesReceived * 100.0 / TotalBytes);

        public double ReceivedMB => BytesReceived / 1024.0 / 1024.0;
        public double TotalMB => TotalBytes / 1024.0 / 1024.0;

        public string Status { get; set; } = "";
        public string FileName { get; set; } = "";
    }
}
