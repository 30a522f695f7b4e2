/*
 * Holds the status and install time kept in installation.guide.
 */
namespace SPA_Installer.Model
{
    public class InstallationGuide
    {
        public string? Status { get; set; }
        public DateTime InstalledAt { get; set; }
    }
}
