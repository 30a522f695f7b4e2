/*
 * Copies folders for rollback and restores settings. Backup deletes the backup folder first, then
 * copies the source into it recursively when the source exists, so old and new backups never mix.
 * RestoreAppSetting copies appsettings.json back over the destination's copy when the backup has
 * one.
 */
using System.IO;

namespace SPA_Installer.Services
{
    public class BackupService
    {
        public void Backup(string source, string backup)
        {
            if (Directory.Exists(backup))
            {
                Directory.Delete(backup, true);
            }

            if (Directory.Exists(source))
            {
                CopyDirectory(source, backup);
            }
        }

        public void RestoreAppSetting(string backup, string destination)
        {
            string appsettings = Path.Combine(backup, "appsettings.json");
            string appsettingsDist = Path.Combine(destination, "appsettings.json");

            if (File.Exists(appsettings))
            {
                File.Copy(appsettings, appsettingsDist, true);
            }
        }

        public void CopyDirectory(string source, string target)
        {
            // Creating an existing folder does nothing, so copying into a filled target merges and
            // overwrites same-named files; ZipService relies on this.
            Directory.CreateDirectory(target);

            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(
                    file,
                    Path.Combine(target, Path.GetFileName(file))!,
                    true
                );
            }

            foreach (var dir in Directory.GetDirectories(source))
            {
                CopyDirectory(
                    dir,
                    Path.Combine(target, Path.GetFileName(dir))!
                );
            }
        }
    }
}
