namespace PelvoNia.MICSR
{
    /// <summary>
    /// An entry of the registry's uninstall list.
    /// </summary>
    public class InstalledApplication
    {
        public string Name { get; set; }
        public string? Version { get; set; }
        public string? Publisher { get; set; }
        public string? InstallLocation { get; set; }
        public string? InstallDate { get; set; }
        public string? UninstallString { get; set; }
    }
}
