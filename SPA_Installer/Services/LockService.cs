using System.Threading;

namespace SPA_Installer.Services
{
    /// <summary>
    /// Prevent upgrade process run a second time.
    /// </summary>
    public class LockService
    {
        Mutex? mutex;

        public bool Acquire()
        {
            mutex = new Mutex(
                true,
                "SPA_UPDATER_LOCK",
                out bool createdNew
            );

            return createdNew;
        }

        public void Release()
        {
            mutex?.ReleaseMutex();
            // The handle is closed, so a later run in this process can create the lock again.
            mutex?.Dispose();
        }
    }
}
