/*
 * Shows update progress and closes the installer. After the window loads, handlers are attached to
 * a WorkerEngine built with the manifest URL, and the engine is started. Each UpdateProgress
 * report updates the status label, the bar and the percentage text. Completion ends the app, first
 * launching the installed executable unless an error was reported.
 */
using PelvoNia.MICSR;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SPA_Installer.Model;
using SPA_Installer.Services;
using PelvoNia.Information;

namespace SPA_Installer;

internal delegate void UpdateProgressDelegate(UpdateProgress updateProgress);

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    private event UpdateProgressDelegate _UpdateProgressDelegateEvent;

    private WorkerEngine _workerEngine;

    private string manifestUrl = "https://updates.example/manifest.json";

    public MainWindow()
    {
        RelunchApplication.RunAsAdministrator(new string[6]);
        InitializeComponent();
        _workerEngine = new(this, manifestUrl);
    }

    private void StartUpdate()
    {
        // Handlers are attached before Start so no early report or completion is missed.
        _workerEngine.ProgressChanged += Worker_ProgressChanged;

        _workerEngine.Completed += Worker_CompletedChanged;

        _workerEngine.Start();
    }

    private async void Worker_CompletedChanged(object? sender, RunWorkerCompletedEventArgs e)
    {
        // An UpdateProgress result with IsError keeps the window and its red status up for ten
        // seconds, then exits without launching anything.
        if (e.Result is UpdateProgress p && p.IsError)
        {
            await Task.Delay(TimeSpan.FromSeconds(10));

            Application.Current.Shutdown();

            return;
        }

        await Task.Delay(TimeSpan.FromSeconds(1));

        var exePath = Path.Combine(
            SpaInfo.App,
            "SPA APP.exe"
        );

        // The app runs only if its executable exists in the app folder; the installer shuts down
        // either way.
        if (Path.Exists(exePath))
        {
            Process.Start(exePath);
        }

        Application.Current.Shutdown();
    }

    private void Worker_ProgressChanged(object? sender, ProgressChangedEventArgs e)
    {
        // Each report must carry an UpdateProgress; a null or different UserState makes this
        // handler throw.
        var p = (UpdateProgress)e.UserState!;

        // Reset on every report so an earlier error's red does not linger; the IsError check below
        // paints it red again.
        progressStatus.Foreground = new SolidColorBrush(Colors.Black);

        progressStatus.Content = p.Status;

        progressBar.IsIndeterminate = p.Indeterminate;

        if (!p.Indeterminate)
        {
            // Update UI Elements
            progressBar.Value = p.Percentage;

            if (p.Percentage > 0)
            {
                progressPercentage.Visibility = Visibility.Visible;

                // Text turns white above 49: 49.0 stays black, 49.5 is white; F1 shows 73.46 as
                // 73.5%.
                if (p.Percentage > 49)
                {
                    progressPercentage.Foreground = new SolidColorBrush(Colors.White);
                }
                else
                {
                    progressPercentage.Foreground = new SolidColorBrush(Colors.Black);
                }

                progressPercentage.Text = $"{p.Percentage:F1}% ";
            }
        }
        else
        {
            progressPercentage.Visibility = Visibility.Hidden;
        }


        if (p.IsError)
        {
            progressStatus.Foreground = new SolidColorBrush(Colors.Red);
        }
    }

    private void window_Loaded(object sender, RoutedEventArgs e)
    {
        StartUpdate();
    }
}
