namespace SPA_Installer.Model
{
    /// <summary>
    /// Represent package element in manifest.json file that includes:
    /// Name
    /// Type
    /// Version
    /// Url
    /// Sha256
    /// Destination
    /// </summary>
    public class Package
    {
        public string Name { get; set; } = "";
        public string Type { get; set; } = "";
        public string Version { get; set; } = "";
        public string Url { get; set; } = "";
        /// <summary>
        /// This is compared case-insensitively with the hex SHA-256 of the downloaded file.
        /// </summary>
        public string Sha256 { get; set; } = "";
        public string Destination { get; set; } = "";
    }
}
