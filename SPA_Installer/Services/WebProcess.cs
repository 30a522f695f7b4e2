/*
 * Updates the web package. Download fetches Web.zip into the update folder only when the site is
 * missing or needs an update. Install runs only if that zip exists and its SHA-256 matches when
 * one is given. With an existing web folder it stops the application pool, backs up the folder,
 * extracts the zip over it, restores appsettings.json, records the version and restarts the pool;
 * without one it moves the zip into the app folder. Both paths end by writing webstate.json.
 */
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using PelvoNia.MICSR;
using SPA_Installer.Interface;
using SPA_Installer.Model;
using PelvoNia.Information;
using SPALibrary;

namespace SPA_Installer.Services
{
    public class WebProcess : IApplicationProcess
    {
        string _folder;

        private readonly BackgroundWorker _worker;

        private readonly DownloadService _downloadService;
        private readonly Manifest _manifest;

        public string WebPath => Path.Combine(_folder, $"Web.zip");
        public string WebFolder => SpaInfo.Web;
        private readonly Package _webPackage;


        private readonly ZipService _zipService = new();
        private readonly BackupService _backupService = new();
        private readonly HashService _hashService = new();

        public WebProcess(
            string updateFolder,
            BackgroundWorker worker,
            DownloadService downloadService,
            Manifest manifest
            )
        {
            _folder = updateFolder;

            _worker = worker;
            _downloadService = downloadService;
            _manifest = manifest;
            // Null when the manifest has no web package; Download then does nothing.
            _webPackage = PackageInfo.GetPackage(_manifest, PackageEnum.Web);
        }

        public void Download(int bufferSize)
        {
            if (_webPackage != null)
            {
                var installedWeb = WebVersion.GetVersion();
                // No installed version counts as a fresh install and downloads without a version
                // check.
                if (installedWeb != null)
                {
                    if (WebVersion.NeedUpdate(installedWeb.Version, _webPackage.Version))
                    {
                        DownloadService.DownloadPackage(_worker, _downloadService, bufferSize, _webPackage.Url, WebPath);
                    }
                    else
                    {
                        _worker.ReportProgress(100, new UpdateProgress()
                        {
                            Status = $"SPA Web is up to date. v{installedWeb.Version}",
                            Indeterminate = false,
                            Percentage = 100
                        });

                        // Holds the worker so the up-to-date message stays visible before later
                        // reports.
                        Thread.Sleep(1500);
                    }
                }
                else
                {
                    DownloadService.DownloadPackage(_worker, _downloadService, bufferSize, _webPackage.Url, WebPath);
                }
            }
        }

        public void Install()
        {
            var oldversion = WebVersion.GetVersion();

            if (File.Exists(WebPath))
            {
                // Skipped when no Sha256 is given; a mismatch reports an error before the pool is
                // stopped or any file is touched.
                if (_webPackage != null
                    && !string.IsNullOrEmpty(_webPackage.Sha256)
                    && !_hashService.Verify(WebPath, _webPackage.Sha256))
                {
                    _worker.ReportProgress(0, new UpdateProgress()
                    {
                        Status = "SPA Web package checksum does not match the manifest.",
                        Indeterminate = false,
                        IsError = true,
                        Percentage = 0
                    });

                    return;
                }

                if (Directory.Exists(WebFolder))
                {
                    // The pool is stopped before its files are replaced and restarted only after
                    // the new version is recorded.
                    ApplicationPoolManager.Stop("SasPool");

                    _worker.ReportProgress(0, new UpdateProgress()
                    {
                        Status = $"Updating SPA Web v{oldversion?.Version ?? "1.0.0"} -> v{_webPackage?.Version}",
                        Indeterminate = true,
                        Percentage = 0
                    });

                    // Must precede Extract, which deletes the web folder; the backup is also where
                    // RestoreAppSetting finds the old appsettings.json.
                    _backupService.Backup(WebFolder, Path.Combine(_folder, "BackupWeb"));

                    _zipService.Extract(WebPath, WebFolder);

                    Thread.Sleep(1000);

                    // The previous appsettings.json overwrites the packaged one, keeping site
                    // settings; with no backup copy the packaged file stays.
                    _backupService.RestoreAppSetting(Path.Combine(_folder, "BackupWeb"), WebFolder);

                    // Throwing here skips the version update and pool restart below.
                    if (!Directory.Exists(WebFolder))
                    {
                        throw new Exception("Web deployment failed");
                    }


                    WebVersion.UpdateVersion(_webPackage?.Version ?? "1.0.0");
                    ApplicationPoolManager.Restart("SasPool");
                }
                else
                {
                    _worker.ReportProgress(0, new UpdateProgress()
                    {
                        Status = $"Extracting SPA Web {_webPackage?.Version}",
                        Indeterminate = true,
                        Percentage = 0
                    });

                    // With no web folder, the zip is handed over as Web.zip in the app folder,
                    // created if needed, replacing any earlier copy.
                    if (!Directory.Exists(SpaInfo.App))
                    {
                        Directory.CreateDirectory(SpaInfo.App);
                    }

                    var appZip = Path.Combine(SpaInfo.App, "Web.zip");

                    if (File.Exists(appZip))
                    {
                        File.Delete(appZip);
                    }

                    Thread.Sleep(1000);

                    // Moving removes Web.zip from the update folder, so a later Install finds no
                    // file there.
                    File.Move(WebPath, appZip, true);

                    if (!File.Exists(appZip))
                    {
                        throw new Exception("SPA Web can not extracted.");
                    }
                }
                // webstate.json is overwritten with the package version and local time.
                var state = new UpdateState
                {
                    Version = _webPackage?.Version,
                    Status = "Success",
                    Date = DateTime.Now
                };

                File.WriteAllText(
                    Path.Combine(_folder, "webstate.json"),
                    JsonSerializer.Serialize(state)
                );

            }
        }

    }
}
