/*
 * Runs an installer elevated with silent, no-restart switches, waits for it to exit, and shows an
 * error box when the exit code is not zero.
 */
using System.Diagnostics;
using System.Windows;

namespace SPA_Installer.Services
{
    /// <summary>
    /// Silent installer expectution implementation.
    /// </summary>
    public class InstallerService
    {
        public void Install(Window window, string installer)
        {
            var psi = new ProcessStartInfo
            {
                FileName = installer,
                Arguments = "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART",
                UseShellExecute = true,
                Verb = "runas",
                WindowStyle = ProcessWindowStyle.Hidden
            };

            using var process = Process.Start(psi);
            process?.WaitForExit();

            if (process != null && process.ExitCode != 0)
            {
                MessageBox.Show("Installation failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
