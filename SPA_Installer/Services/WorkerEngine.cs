/*
 * Runs an install or update on a BackgroundWorker. It takes a lock, fetches a manifest, downloads
 * two process objects and then installs them, and finally removes its scratch folder. Progress
 * from this class and from the process objects travels through the worker's events, which are
 * re-raised as ProgressChanged and Completed. Failures become an error progress report plus an
 * error result instead of being rethrown.
 */
using SPA_Installer.Interface;
using SPA_Installer.Model;
using SPALibrary;
using System.ComponentModel;
using System.IO;
using PelvoNia.Network;
using System.Windows;

namespace SPA_Installer.Services;

internal class WorkerEngine
{
    /// <summary>
    /// Handed to AppProcess and WebProcess, so they can report progress through this same worker.
    /// </summary>
    public readonly BackgroundWorker _worker;
    private readonly ManifestService _manifestService;
    private readonly DownloadService _downloadService;
    private readonly Window _window;
    private string _manifestUrl;

    private readonly LockService lockService = new();
    private readonly ProcessService _processService = new();
    private readonly HashService hashService = new();
    private readonly BackupService backupService = new();
    private readonly InstallerService _installerService = new();
    private readonly ZipService zipService = new();


    public WorkerEngine(Window window, string manifestUrl)
    {
        // One downloader is shared: its HttpClient serves the manifest request, and the downloader
        // itself serves the file downloads.
        IDownloader downloader = new Downloader(5);
        _manifestService = new(downloader.HttpClient);
        _downloadService = new(downloader);
        _window = window;
        _manifestUrl = manifestUrl;
        _worker = new()
        {
            WorkerReportsProgress = true,
            WorkerSupportsCancellation = true
        };
        _worker.DoWork += Worker_DoWork;
        _worker.ProgressChanged += Worker_ProgressChanged;
        _worker.RunWorkerCompleted += Worker_Completed;
    }

    public event ProgressChangedEventHandler? ProgressChanged;
    public event RunWorkerCompletedEventHandler? Completed;

    /// <summary>
    /// Starts the updater worker if not already running.
    /// </summary>
    public void Start()
    {
        // A call made while a run is in progress is ignored, because RunWorkerAsync would throw on
        // a busy worker.
        if (!_worker.IsBusy)
            _worker.RunWorkerAsync();
    }

    /// <summary>
    /// Core logic: manifest → download → install → clean up.
    /// </summary>
    private void Worker_DoWork(object? sender, DoWorkEventArgs e)
    {
        BackgroundWorker bgWorker = (BackgroundWorker)sender!;

        // This check sits outside the try, so the finally block releases the lock only after it
        // was acquired. A failed acquire ends the run silently and leaves Result null.
        if (!lockService.Acquire()) return;

        try
        {
            var workingDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SPAUpdater");
            Directory.CreateDirectory(workingDir);

            var manifestUrl = Installation.GetManifestUrl(_manifestUrl);

            // This blocks the background thread, not the UI thread, until the manifest arrives.
            var manifest = _manifestService.GetManifestAsync(manifestUrl)
                .GetAwaiter()
                .GetResult();

            if (manifest == null)
                throw new Exception("Invalid manifest");

            IApplicationProcess app = new AppProcess(workingDir, _window, _worker, _downloadService, manifest);
            IApplicationProcess webProcess = new WebProcess(workingDir, _worker, _downloadService, manifest);

            // Both downloads finish before either install begins, so any download failure skips
            // both installs.
            app.Download(256 * 1024);
            webProcess.Download(64 * 1024);

            app.Install();
            webProcess.Install();

            bgWorker.ReportProgress(100, new UpdateProgress
            {
                Status = "Completed",
                Indeterminate = false,
                Percentage = 100
            });

            // This is reached only on success, so after an exception the working folder is left in
            // place.
            if (Directory.Exists(workingDir))
            {
                Directory.Delete(workingDir, true);
            }

            Installation.updateInstallationGuide();
        }
        catch (Exception ex)
        {
            // GetBaseException returns the innermost exception, so a socket error wrapped by
            // higher layers still gets the network message.
            if(ex.GetBaseException() is System.Net.Sockets.SocketException)
            {
                bgWorker.ReportProgress(0, new UpdateProgress
                {
                    Status = "Unable to connect to server. Check your network connection",
                    Indeterminate = false,
                    Percentage = 0,
                    IsError = true
                });
            }
            else
            {
                bgWorker.ReportProgress(0, new UpdateProgress
                {
                    Status = ex.Message,
                    Indeterminate = false,
                    Percentage = 0,
                    IsError = true
                });
            }
            

            // This is the only place Result is set. Successful runs leave it null.
            e.Result = new UpdateProgress { IsError = true };
        }
        finally
        {
            lockService.Release();
        }
    }

    /// <summary>
    /// Forwards worker progress events to UI layer.
    /// </summary>
    private void Worker_ProgressChanged(object? sender, ProgressChangedEventArgs e)
    {
        ProgressChanged?.Invoke(sender, e);
    }

    /// <summary>
    /// Forwards completion event to UI layer.
    /// </summary>
    private void Worker_Completed(object? sender, RunWorkerCompletedEventArgs e)
    {
        // This fires after success, after failure, and after a lock that could not be acquired.
        Completed?.Invoke(sender, e);
    }
}
