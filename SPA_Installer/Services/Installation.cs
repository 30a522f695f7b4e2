/*
 * Chooses the manifest source. When an executable, Web.zip and manifest.json all sit in the
 * installer's base folder, the local manifest.json path is returned unless installation.guide has
 * status RequireUpdate; otherwise the given URL is returned. updateInstallationGuide writes that
 * RequireUpdate marker, so the next run uses the remote URL instead.
 */
using System.IO;
using System.Text.Json;
using SPA_Installer.Model;

namespace SPA_Installer.Services
{
    class Installation
    {
        public static string CurrentFolder => AppDomain.CurrentDomain.BaseDirectory;
        public static string GetManifestUrl(string url)
        {
            string spaPath = "spa.exe";
            string webPath = "Web.zip";
            string manifestPath = "manifest.json";
            string manifestFullPath = Path.Combine(CurrentFolder, manifestPath);

            // If any of the three files is missing, the given URL is used.
            bool isInstalled = verifyPath(spaPath) && verifyPath(webPath) && verifyPath(manifestPath);

            if (isInstalled)
            {
                InstallationGuide? installationGuide = getFromInstallationGuide();
                
                if (installationGuide != null)
                {
                    // Compared ignoring case; any other status keeps the local manifest.
                    if (installationGuide.Status.Equals("RequireUpdate", StringComparison.OrdinalIgnoreCase))
                    {
                        return url;
                    }
                }

                return manifestFullPath;
            }
            else
            {
                return url;
            }
        }

        private static InstallationGuide? getFromInstallationGuide()
        {
            string guidePath = Path.Combine(CurrentFolder, "installation.guide");

            if (File.Exists(guidePath))
            {
                string guide = File.ReadAllText(guidePath);
                // Malformed JSON throws a JsonException out of GetManifestUrl; a file holding null
                // yields no guide.
                return JsonSerializer.Deserialize<InstallationGuide>(guide);
            }

            return null;
        }

        public static void updateInstallationGuide()
        {
            var state = new InstallationGuide
            {
                Status = "RequireUpdate",
                InstalledAt = DateTime.Now
            };

            // Overwrites the file with status RequireUpdate and the current local time.
            File.WriteAllText(
                Path.Combine(CurrentFolder, "installation.guide"),
                JsonSerializer.Serialize(state)
            );
        }

        private static bool verifyPath(string fileName)
        {
            string path = Path.Combine(CurrentFolder, fileName);

            return File.Exists(path);
        }
    }
}
