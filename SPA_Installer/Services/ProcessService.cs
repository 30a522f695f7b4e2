/*
 * Finds processes by name without extension and stops them: each is asked to close its main
 * window, given five seconds, then killed with its child processes.
 */
using System.Diagnostics;
using System.Linq;

namespace SPA_Installer.Services
{
    /// <summary>
    /// Process executer that:
    /// Check, running or no
    /// Close running processes
    /// </summary>
    public class ProcessService
    {
        public bool IsRunning(string name)
        {
            return Process.GetProcessesByName(name).Any();
        }
        public void Stop(string name)
        {
            foreach (var p in Process.GetProcessesByName(name))
            {
                // Errors for one process, such as one that has already exited, are swallowed so
                // the rest are still stopped.
                try
                {
                    p.CloseMainWindow();

                    if (!p.WaitForExit(5000))
                    {
                        p.Kill(true);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
