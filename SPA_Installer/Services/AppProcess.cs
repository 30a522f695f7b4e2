/*
 * Updates the desktop application from its manifest package. Download compares the installed
 * version with the package version and fetches the installer into the update folder only when the
 * app is missing or needs an update. Install runs only if that file exists: it checks the SHA-256,
 * stops running instances, backs up the app folder, runs the installer silently and writes
 * state.json. Both steps report to the window through the shared BackgroundWorker as
 * UpdateProgress.
 */
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Windows;
using PelvoNia.MICSR;
using SPA_Installer.Interface;
using SPA_Installer.Model;
using PelvoNia.Information;
using SPALibrary;

namespace SPA_Installer.Services
{
    public class AppProcess : IApplicationProcess
    {
        string _folder;
        private readonly Window _window;
        private readonly BackgroundWorker _worker;

        private readonly DownloadService _downloadService;
        private readonly Manifest _manifest;

        /// <summary>
        /// The installer is saved in the update folder, not the app folder, and Install runs it
        /// from there.
        /// </summary>
        public string AppPath => Path.Combine(_folder, $"SPA APP.exe");
        public string AppFolder => SpaInfo.App;
        /// <summary>
        /// Process name without extension, as GetProcessesByName expects.
        /// </summary>
        public string AppName = "SPA APP";

        private readonly Package _appPackage;

        private readonly BackupService _backupService = new();
        private readonly ProcessService _processService = new();
        private readonly InstallerService _installerService = new();
        private readonly HashService _hashService = new();


        public AppProcess(
            string updateFolder,
            Window window,
            BackgroundWorker worker,
            DownloadService downloadService,
            Manifest manifest
            )
        {
            _folder = updateFolder;
            _window = window;
            _worker = worker;
            _downloadService = downloadService;
            _manifest = manifest;
            // Null when the manifest has no app package, in which case Download does nothing.
            _appPackage = PackageInfo.GetPackage(_manifest, PackageEnum.App);
        }

        public void Download(int bufferSize)
        {
            if (_appPackage != null)
            {
                // No installed version counts as a fresh install, so the package is downloaded
                // without comparing versions.
                var installedApp = AppVersion.GetVersion();
                if (installedApp != null)
                {
                    if (AppVersion.NeedUpdate(installedApp.Version, _appPackage.Version))
                    {
                        DownloadService.DownloadPackage(_worker, _downloadService, bufferSize, _appPackage.Url, AppPath);
                    }
                    else
                    {
                        _worker.ReportProgress(100, new UpdateProgress()
                        {
                            Status = $"SPA APP is up to date. v{installedApp.Version}",
                            Indeterminate = false,
                            Percentage = 100
                        });
                        
                        // Holds the worker 1.5 seconds so the up-to-date message stays visible
                        // before later reports replace it.
                        Thread.Sleep(1500);
                    }
                }
                else
                {
                    DownloadService.DownloadPackage(_worker, _downloadService, bufferSize, _appPackage.Url, AppPath);
                }
            }
        }

        public void Install()
        {
            // Read before installing so the status can show the old and new versions.
            var oldversion = AppVersion.GetVersion();

            if (File.Exists(AppPath))
            {
                // The hash check is skipped when the manifest gives no Sha256. A mismatch reports
                // an error and returns before any process is stopped or any backup is made.
                if (_appPackage != null
                    && !string.IsNullOrEmpty(_appPackage.Sha256)
                    && !_hashService.Verify(AppPath, _appPackage.Sha256))
                {
                    _worker.ReportProgress(0, new UpdateProgress()
                    {
                        Status = "SPA APP package checksum does not match the manifest.",
                        Indeterminate = false,
                        IsError = true
                    });

                    return;
                }

                if (oldversion != null)
                {
                    _worker.ReportProgress(0, new UpdateProgress()
                    {
                        Status = $"Updating SPA APP.exe  v{oldversion.Version} -> v{_appPackage?.Version}",
                        Indeterminate = true
                    });
                }
                else
                {
                    _worker.ReportProgress(0, new UpdateProgress()
                    {
                        Status = "Installing SPA APP.exe",
                        Indeterminate = true
                    });
                }

                // Running instances are closed first so the installer does not run while the app
                // is open.
                if (_processService.IsRunning(AppName))
                {
                    _processService.Stop(AppName);
                }

                // Replaces any earlier Backup folder in the update folder with a copy of the
                // current app folder.
                _backupService.Backup(AppFolder, Path.Combine(_folder, "Backup"));
                // Blocks until the elevated installer process exits.
                _installerService.Install(_window, AppPath);

                // state.json is overwritten on each install with the package version and local
                // time.
                var state = new UpdateState
                {
                    Version = _appPackage?.Version,
                    Status = "Success",
                    Date = DateTime.Now
                };

                File.WriteAllText(
                    Path.Combine(_folder, "state.json"),
                    JsonSerializer.Serialize(state)
                );

                _worker.ReportProgress(0, new UpdateProgress()
                {
                    Status = "SPA Installed",
                    Indeterminate = true
                });
            }
        }
    }
}
