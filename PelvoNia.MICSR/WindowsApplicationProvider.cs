/*
 * Lists installed programs by reading the uninstall entries under HKEY_LOCAL_MACHINE, in both the
 * native and the WOW6432Node views. Each entry with a non-blank DisplayName becomes an
 * InstalledApplication, with its other values copied as raw strings. The two lookups rebuild the
 * whole list on every call and return the first name that matches.
 */
using Microsoft.Win32;

namespace PelvoNia.MICSR
{
    public class WindowsApplicationProvider
    {
        /// <summary>
        /// Order matters: entries from the native key come first, so lookups prefer them when a
        /// program appears in both keys.
        /// </summary>
        private static readonly string[] RegistryKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        public static IEnumerable<InstalledApplication> GetInstalledApplications()
        {
            var applications = new List<InstalledApplication>();

            foreach (var keyPath in RegistryKeys)
            {
                using var key = Registry.LocalMachine.OpenSubKey(keyPath);
                // A missing key, such as WOW6432Node on 32-bit Windows, is skipped.
                if (key == null)
                    continue;

                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    using var subKey = key.OpenSubKey(subKeyName);
                    // A subkey that can't be opened gives a null name and is skipped, so subKey is
                    // non-null below.
                    var name = subKey?.GetValue("DisplayName")?.ToString();
                    if (string.IsNullOrWhiteSpace(name))
                        continue;

                    applications.Add(new InstalledApplication
                    {
                        Name = name,
                        Version = subKey.GetValue("DisplayVersion")?.ToString(),
                        Publisher = subKey.GetValue("Publisher")?.ToString(),
                        InstallLocation = subKey.GetValue("InstallLocation")?.ToString(),
                        InstallDate = subKey.GetValue("InstallDate")?.ToString(),
                        UninstallString = subKey.GetValue("UninstallString")?.ToString()
                    });
                }
            }
            return applications;
        }
        
        public static InstalledApplication? GetInstalledApplication(string name)
        {
            return GetInstalledApplications().FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
        public static InstalledApplication? GetInstalledApplicationByContain(string name)
        {
            // An empty name matches every entry, so the first listed application is returned.
            return GetInstalledApplications().FirstOrDefault(x => x.Name.Contains(name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
