/*
 * Contract for one package: Download with a buffer size, then Install.
 */
#nullable disable

namespace SPA_Installer.Interface
{
    interface IApplicationProcess
    {
        void Download(int bufferSize);
        void Install();
    }
}
