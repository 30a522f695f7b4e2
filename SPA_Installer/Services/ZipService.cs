/*
 * Replaces a folder with a zip's contents. If the archive holds a top-level Web folder, its
 * contents are lifted into the destination and Web is removed, so Web/index.html ends up as
 * index.html.
 */
using System.IO;
using System.IO.Compression;

namespace SPA_Installer.Services
{
    /// <summary>
    /// ZIP package extracter that:
    /// Extract package
    /// Copy package files
    /// </summary>
    public class ZipService
    {
        public void Extract(string zip, string destination)
        {
            // Deleting first drops files the new package no longer has.
            if (Directory.Exists(destination))
            {
                Directory.Delete(destination, true);
            }

            Directory.CreateDirectory(destination);

            ZipFile.ExtractToDirectory(zip, destination);

            var inner = Path.Combine(destination, "Web");

            if (Directory.Exists(inner))
            {
                var backup = new BackupService();
                backup.CopyDirectory(inner, destination);
                Directory.Delete(inner, true);
            }
        }
    }
}
