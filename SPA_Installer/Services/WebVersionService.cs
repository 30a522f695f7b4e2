/*
 * Reads the web version from appsettings.json, returning 0.0.0 when the file is missing or the
 * JSON is null, and compares versions with System.Version.
 */
using System.IO;
using System.Text.Json;
using SPA_Installer.Model;

namespace SPA_Installer.Services
{
    public class WebVersionService
    {
        public string GetVersion(string webFolder)
        {
            var file = Path.Combine(
                webFolder,
                "appsettings.json"
            );

            if (!File.Exists(file)) return "0.0.0";

            var json = File.ReadAllText(file);

            var data = JsonSerializer.Deserialize<WebSettings>(json);

            return data?.Application?.Version ?? "0.0.0";
        }

        public bool NeedUpdate(string currentVersion, string newVersion)
        {
            // Unset parts count as lower, so 1.2.0 is newer than 1.2; non-numeric text throws.
            var current = new Version(currentVersion);
            var next = new Version(newVersion);

            return next > current;
        }
    }
}
