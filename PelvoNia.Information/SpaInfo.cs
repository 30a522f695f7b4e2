using System;
using System.IO;

namespace PelvoNia.Information
{
    /// <summary>
    /// Each path is rebuilt from the SystemDrive variable on every read, so nothing is cached.
    /// </summary>
    public class SpaInfo
    {
        /// <summary>
        /// The path of the web server
        /// </summary>
        public static string Web
        {
            get
            {
                // The separator is appended because SystemDrive holds "C:", and combining "C:"
                // with "inetpub" gives the drive-relative "C:inetpub" instead of
                // "C:\inetpub\wwwroot\SPA".
                return Path.Combine(Environment.GetEnvironmentVariable("SystemDrive") + Path.DirectorySeparatorChar, "inetpub", "wwwroot", "SPA");
            }
        }
        /// <summary>
        /// The path of the app
        /// </summary>
        public static string App
        {
            get
            {
                return Path.Combine(Environment.GetEnvironmentVariable("SystemDrive") + Path.DirectorySeparatorChar, "Program Files", "SPA APP");
            }
        }
        /// <summary>
        /// The path of the installer
        /// </summary>
        public static string Installer
        {
            get
            {
                return Path.Combine(Environment.GetEnvironmentVariable("SystemDrive") + Path.DirectorySeparatorChar, "Program Files", "SPA Installer");
            }
        }
    }
}
