namespace SPA_Installer.Model
{
    /// <summary>
    /// Represent upgrade progress reported to the window
    /// </summary>
    public class UpdateProgress
    {
        /// <summary>
        /// Set in progress reports, this turns the status red; set on the final result, it skips
        /// launching the app.
        /// </summary>
        public bool IsError { get; set; }
        public double Percentage { get; set; }
        public double DownloadedMB { get; set; }
        public double TotalMB { get; set; }
        public bool Indeterminate { get; set; }
        public string Status { get; set; } = "";
    }
}
