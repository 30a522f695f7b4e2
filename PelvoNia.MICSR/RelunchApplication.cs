/*
 * Checks whether the process runs with administrator rights: on Windows through the Administrator
 * role, elsewhere through the user name "root" or an effective user id of 0. If it doesn't, a new
 * copy of the executable is started with elevation and the current process ends. On Windows the
 * copy is started with the shell's "runas" verb, elsewhere through sudo. A failure to start is
 * caught and only its message is passed to ProcessHandler.Process.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace PelvoNia.MICSR
{
    public class RelunchApplication
    {
  
        /// <summary>
        /// Bound to the C library's geteuid, and called only on non-Windows platforms.
        /// </summary>
        [DllImport("libc")]
        public static extern uint geteuid();

        /// <summary>
        /// Returns normally only when already elevated. Otherwise it exits with code 0 even when
        /// the relaunch failed, because the relaunch helpers catch their exceptions.
        /// </summary>
        public static void RunAsAdministrator(string[] args)
        {
            if (!isElevated())
            {
                RelunchAsAdmin(args);
                Environment.Exit(0);
            }
        }
        static bool isElevated() {

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                WindowsPrincipal principal = new(WindowsIdentity.GetCurrent());
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            else
            {
                // The || short-circuits, so geteuid is called only when the user name isn't
                // "root".
                return Environment.UserName == "root" || geteuid() == 0;
            }
        }
        static void RelunchAsAdmin(string[] args)
        {
            if(RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
               RelunchWindows(args);
            }
            else
            {
                RelunchUnix(args);
            }
        }
        static void RelunchWindows(string[] args)
        {
            // The "runas" verb only takes effect with UseShellExecute set to true. Each argument is
            // passed whole, quoted where needed; null or empty ones are left out, as before.
            ProcessStartInfo startInfo = new(Environment.ProcessPath!, args.Where(arg => !string.IsNullOrEmpty(arg)))
            {
                Verb = "runas", 
                UseShellExecute = true
            };
            try
            {
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                // The exception doesn't propagate, so RunAsAdministrator still goes on to exit.
                ProcessHandler.Process(e.Message);
            }
        }
        static void RelunchUnix(string[] args)
        {
            // sudo gets the executable path and each argument as arguments of their own.
            ProcessStartInfo startInfo = new("sudo", [Environment.ProcessPath!, .. args.Where(arg => !string.IsNullOrEmpty(arg))])
            {
                UseShellExecute = false
            };
            try
            {
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                ProcessHandler.Process(e.Message);
            }
        }
    }   

    public delegate void ProcessDelegate(string message);
}
