/*
 * Opens a URL in a browser and reports each step through ProcessHandler.Process. On Windows it
 * looks up the Edge executable path in the registry, first the per-user App Paths entry and then
 * the machine-wide one. It starts Edge with the URL as its argument. If no path is found or the
 * file is missing, it starts iexplore.exe instead. On other platforms the URL goes straight to the
 * shell's default handler.
 */
namespace PelvoNia.MICSR;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

public class BrowserLuncher
{
    public static void Lunch(string url)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            string edgePath = GetEdgePath();

            // The File.Exists check keeps a registry entry that points at a missing executable
            // from being launched; such a path falls through to Internet Explorer.
            if (!string.IsNullOrEmpty(edgePath) && File.Exists(edgePath))
            {
                ProcessHandler.Process("Launching Microsoft Edge...");

                var startInfo = new ProcessStartInfo
                {
                    FileName = edgePath,
                    Arguments = url,
                    UseShellExecute = true
                };

                Process.Start(startInfo);
            }
            else
            {
                ProcessHandler.Process("Microsoft Edge not found, falling back to Internet Explorer...");

                // IE fallback
                Process.Start(new ProcessStartInfo
                {
                    FileName = "iexplore.exe", // IE executable
                    Arguments = url,
                    UseShellExecute = true
                });
            }
        }
        else
        {
            LunchDefault(url);
        }
    }

    /// <summary>
    /// Finds Edge installation path from registry
    /// </summary>
    private static string GetEdgePath()
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\msedge.exe"))
        {
            if (key != null)
            {
                // GetValue("") reads the key's default value, which holds the executable path; "as
                // string" turns a non-string value into null, which the next check rejects.
                var path = key.GetValue("") as string;
                if (!string.IsNullOrEmpty(path))
                    return path;
            }
        }

        // Sometimes Edge is registered in HKLM
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\msedge.exe"))
        {
            if (key != null)
            {
                var path = key.GetValue("") as string;
                if (!string.IsNullOrEmpty(path))
                    return path;
            }
        }

        // A null result makes Lunch take the Internet Explorer fallback.
        return null;
    }



    /// <summary>
    /// Open the url in the system's default browser
    /// </summary>
    /// <param name="url">url to launch</param>
    private static void LunchDefault(string url)
    {
        // With UseShellExecute set and the URL as FileName, the shell opens the URL with the
        // handler registered for its scheme, rather than treating it as a program file.
        ProcessStartInfo ps = new ProcessStartInfo()
        {
            FileName = url,
            UseShellExecute = true,
        };
        Process.Start(ps);
    }
}
