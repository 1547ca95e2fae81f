/*
 * Fills the Performance page and an optional overlay window with live samples, and runs wpr.exe
 * trace commands from the page. A DispatcherQueue timer calls RefreshPerformancePage every two
 * seconds while the page is shown or the overlay is open. UpdatePerformanceLiveSampling re-decides
 * that after every page or overlay change. Each sample is a PerformanceDiagnosticsInfo, and
 * ApplyPerformanceDiagnostics turns it into text, brushes and list rows. The trace buttons follow
 * the recording status read after every wpr command, and they are off while a command or status
 * read runs.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using SystemServices.Performance;
using SystemServices.Power;
using WinRT.Interop;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// These records are list items whose text is already formatted, so the list templates only
    /// bind strings and brushes.
    /// </summary>
    public sealed record PerformanceProcessRow(string Name, string CpuText, string MemoryText, string Detail);
    public sealed record PerformanceDiskRow(string Name, string LatencyText, string ThroughputText, SolidColorBrush SeverityBrush);
    public sealed record PerformanceNetworkRow(string Name, string ThroughputText, string UtilizationText);
    public sealed record PerformanceGpuRow(string Engine, string UtilizationText);
    public sealed record PerformanceFindingRow(string Area, string Severity, string Title, string Detail, SolidColorBrush SeverityBrush);

    /// <summary>
    /// This field is null whenever no overlay is open. The overlay's Closed handler resets it, so
    /// the next open creates a new window.
    /// </summary>
    private PerformanceOverlayWindow? performanceOverlayWindow;
    /// <summary>
    /// A newly opened overlay is filled from this sample at once, so it does not wait for the next
    /// tick.
    /// </summary>
    private PerformanceDiagnosticsInfo? latestPerformanceDiagnostics;
    /// <summary>True while the Performance page is shown or the overlay is open: the timer then samples every two seconds.</summary>
    private bool performanceLiveEnabled;
    private bool hasLoadedPerformance;
    private bool isLoadingPerformance;
    /// <summary>
    /// The timer is created once, on the first call to UpdatePerformanceLiveSampling, and is only
    /// started and stopped after that.
    /// </summary>
    private DispatcherQueueTimer? performanceLiveTimer;

    /// <summary>
    /// When nothing is selected, the first catalogue entry is used, so the catalogue must not be
    /// empty.
    /// </summary>
    private PerformanceTraceProfile SelectedTraceProfile
        => PerformanceTraceProfileComboBox.SelectedItem as PerformanceTraceProfile ?? PerformanceTraceProfile.Catalogue[0];

    /// <summary>
    /// Starts live sampling when the Performance page is shown or the overlay is open, and stops
    /// it otherwise. A tick that comes while a sample is still running is dropped by the page's
    /// loading guard. The first time the page shows, the trace profiles are listed and the trace
    /// status is read.
    /// </summary>
    private void UpdatePerformanceLiveSampling()
    {
        // An unset ItemsSource marks the page's first visit. The trace status read is started
        // without being awaited.
        if (currentPageTag == "Performance" && PerformanceTraceProfileComboBox.ItemsSource is null)
        {
            PerformanceTraceProfileComboBox.ItemsSource = PerformanceTraceProfile.Catalogue;
            PerformanceTraceProfileComboBox.SelectedIndex = 0;
            _ = RefreshPerformanceTraceStatusAsync();
        }

        performanceLiveEnabled = currentPageTag == "Performance" || performanceOverlayWindow is not null;
        if (performanceLiveTimer is null)
        {
            // The tick discards the returned task, so each refresh runs on its own and does not
            // block the timer.
            performanceLiveTimer = DispatcherQueue.CreateTimer();
            performanceLiveTimer.Interval = TimeSpan.FromSeconds(2);
            performanceLiveTimer.Tick += (_, _) => _ = RefreshPerformancePage(false);
        }

        if (performanceLiveEnabled)
        {
            performanceLiveTimer.Start();
        }
        else
        {
            performanceLiveTimer.Stop();
            // "Paused" appears only after data was shown. Before the first sample the label stays
            // empty.
            PerformanceLiveStatusText.Text = hasLoadedPerformance ? "Paused" : "";
        }
    }

    private void OpenPerformanceOverlayButton_Click(object sender, RoutedEventArgs e) => OpenPerformanceOverlay();

    /// <summary>
    /// Opens the overlay window, or brings it to the front, and feeds it the latest sample.
    /// </summary>
    internal void OpenPerformanceOverlay()
    {
        // An overlay that is already open is reused and only activated.
        if (performanceOverlayWindow is null)
        {
            performanceOverlayWindow = new PerformanceOverlayWindow();
            // On close, the overlay stops listening to the main window's Closed event. It also
            // re-runs UpdatePerformanceLiveSampling, which stops the timer if the page is not
            // shown.
            performanceOverlayWindow.Closed += (_, _) =>
            {
                performanceOverlayWindow = null;
                Closed -= CloseOverlayWithMainWindow;
                UpdatePerformanceLiveSampling();
            };
            // Closing the main window also closes the overlay.
            Closed += CloseOverlayWithMainWindow;
            if (latestPerformanceDiagnostics is not null)
            {
                performanceOverlayWindow.ApplyPerformance(latestPerformanceDiagnostics);
            }
            else
            {
                _ = RefreshPerformancePage(false);
            }
        }

        // At this point the overlay field is set, so UpdatePerformanceLiveSampling keeps sampling
        // even when the Performance page is not shown.
        performanceOverlayWindow.Activate();
        UpdatePerformanceLiveSampling();
    }

    private void CloseOverlayWithMainWindow(object sender, WindowEventArgs args) => performanceOverlayWindow?.Close();

    /// <summary>
    /// Fills every element of the Performance page from one sample.
    /// </summary>
    private void ApplyPerformanceDiagnostics(PerformanceDiagnosticsInfo info)
    {
        // The first process and the first GPU engine are labelled busiest, so those lists are read
        // in the order the sample gives them.
        PerformanceProcessSample? topProcess = info.TopProcesses.FirstOrDefault();
        // MaxBy picks the disk with the highest latency, and returns null when there are no disks.
        PerformanceDiskSample? slowestDisk = info.Disks.MaxBy(disk => disk.LatencyMilliseconds);
        PerformanceGpuSample? busiestEngine = info.GpuEngines.FirstOrDefault();

        // The "0" format rounds to whole numbers. For example, 37.6 shows as "38 %".
        PerformanceCpuText.Text = $"{info.CpuPercent:0} %";
        PerformanceCpuMetaText.Text = $"{info.LogicalProcessors} logical processors" + (topProcess is null ? "" : $" · busiest: {topProcess.Name} {topProcess.CpuPercent:0} %");
        PerformanceMemoryText.Text = $"{info.MemoryUsedPercent:0} % in use";
        PerformanceMemoryMetaText.Text = $"{FormatBytes(info.AvailableMemoryBytes)} free of {FormatBytes(info.TotalMemoryBytes)} · commit charge {info.CommittedPercent:0} %";
        PerformanceDiskText.Text = slowestDisk is null ? "No disk counters" : $"{slowestDisk.LatencyMilliseconds:0.0} ms per transfer";
        // The per-disk rates are summed and cast to ulong before FormatBytes, which takes that
        // type.
        PerformanceDiskMetaText.Text = slowestDisk is null ? "" : $"Slowest: {slowestDisk.Name} · {FormatBytes((ulong)info.Disks.Sum(disk => disk.BytesPerSecond))}/s in all";
        PerformanceNetworkText.Text = $"{FormatBytes((ulong)info.Networks.Sum(network => network.BytesPerSecond))}/s";
        PerformanceNetworkMetaText.Text = info.Networks.Count == 0 ? "No network counters" : $"{info.Networks.Count} interface(s) · busiest: {info.Networks[0].Name}";
        PerformanceGpuText.Text = busiestEngine is null ? "No GPU counters" : $"{busiestEngine.UtilizationPercent:0} %";
        PerformanceGpuMetaText.Text = busiestEngine is null ? "" : $"Busiest engine: {busiestEngine.Engine}";
        // A missing ping shows "Not tested", and zero replies name the target without a time.
        // Otherwise the average round trip is shown.
        PerformancePingText.Text = info.Ping switch
        {
            null => "Not tested",
            { Received: 0 } ping => $"No reply from {ping.Target}",
            var ping => $"{ping.AverageMilliseconds} ms to {ping.Target}"
        };
        PerformancePacketLossText.Text = info.Ping?.Status ?? "Not tested";

        int critical = info.Findings.Count(finding => finding.Severity == "Critical");
        int warnings = info.Findings.Count(finding => finding.Severity == "Warning");
        // Any critical finding wins over warnings, and the text and its brush use the same order.
        PerformanceOverallText.Text = critical > 0 ? "Needs attention" : warnings > 0 ? "Check warnings" : "Healthy";
        PerformanceOverallText.Foreground = critical > 0 ? CriticalBrush : warnings > 0 ? WarningBrush : HealthyBrush;
        PerformanceFindingCountText.Text = $"{info.Findings.Count} finding(s): {critical} critical, {warnings} warning(s)";
        PerformanceWarningText.Text = string.Join(Environment.NewLine, info.Warnings);

        PerformanceProcessList.ItemsSource = info.TopProcesses
            .Select(process => new PerformanceProcessRow(process.Name, $"{process.CpuPercent:0.0} % CPU", FormatBytes(process.WorkingSetBytes), $"PID {process.Id}"))
            .ToList();
        PerformanceDiskList.ItemsSource = info.Disks
            .Select(disk => new PerformanceDiskRow(disk.Name, $"{disk.LatencyMilliseconds:0.0} ms", $"{FormatBytes((ulong)disk.BytesPerSecond)}/s",
                ProblemSeverityBrush(disk.LatencyMilliseconds >= 50 ? "Critical" : disk.LatencyMilliseconds >= 20 ? "Warning" : "Healthy")))
            .ToList();
        PerformanceNetworkList.ItemsSource = info.Networks
            .Select(network => new PerformanceNetworkRow(network.Name, $"{FormatBytes((ulong)network.BytesPerSecond)}/s",
                network.BandwidthBitsPerSecond > 0 ? $"{network.UtilizationPercent:0.0} % of {network.BandwidthBitsPerSecond / 1e6:0} Mbit/s" : "Link speed unknown"))
            .ToList();
        PerformanceGpuList.ItemsSource = info.GpuEngines
            .Select(engine => new PerformanceGpuRow(engine.Engine, $"{engine.UtilizationPercent:0} %"))
            .ToList();
        PerformanceFindingList.ItemsSource = info.Findings
            .Select(finding => new PerformanceFindingRow(finding.Area, finding.Severity, finding.Title, finding.Detail, ProblemSeverityBrush(finding.Severity)))
            .ToList();
    }

    /// <summary>
    /// Shows what the selected profile records and the wpr command lines that start and stop it.
    /// </summary>
    private void PerformanceTraceProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        PerformanceTraceProfile profile = SelectedTraceProfile;
        PerformanceTraceDescriptionText.Text = profile.Description;
        // Only the "File" mode is described as writing to disk. Any other mode is described as the
        // in-memory circular buffer.
        PerformanceTraceModeText.Text = "Mode: " + profile.Mode + (profile.Mode == "File" ? " (events are written to disk as they come)" : " (a circular buffer in memory keeps the last minutes)");
        PerformanceTraceRiskText.Text = "Risk: " + profile.Risk;
        PerformanceTraceStartCommandText.Text = "Start: wpr.exe " + profile.StartArguments;
        // The real path is chosen only when stopping, so the preview shows a placeholder file
        // name.
        PerformanceTraceStopCommandText.Text = "Stop: wpr.exe " + PerformanceTraceProfile.StopArguments("<file>.etl");
    }

    private async void StartPerformanceTraceButton_Click(object sender, RoutedEventArgs e)
    {
        PerformanceTraceProfile profile = SelectedTraceProfile;
        if (await ConfirmActionAsync("Start performance trace?", profile, $"Runs wpr.exe {profile.StartArguments}. Administrator rights are needed. Stop the trace to save it, or cancel it to discard it.", "Start"))
        {
            // wpr is given 60000 ms, one minute, to start the trace.
            await RunPerformanceTraceCommandAsync("Start performance trace", profile.StartArguments, 60000, null);
        }
    }

    /// <summary>
    /// Asks where to save the trace, then stops the recording into that .etl file.
    /// </summary>
    private async void StopPerformanceTraceButton_Click(object sender, RoutedEventArgs e)
    {
        // The suggested name carries the current time. A null path means the save dialog was
        // cancelled, and nothing is run.
        string? path = NativeSaveFileDialog.Show(WindowNative.GetWindowHandle(this), "Save performance trace", $"SysDiag-trace-{DateTime.Now:yyyyMMdd-HHmmss}.etl");
        if (path is not null)
        {
            // Stopping writes the .etl file, and the timeout is 600000 ms, ten minutes.
            await RunPerformanceTraceCommandAsync("Stop performance trace", PerformanceTraceProfile.StopArguments(path), 600000, $"The trace is saved to {path}. Open it in Windows Performance Analyzer.");
        }
    }

    private async void CancelPerformanceTraceButton_Click(object sender, RoutedEventArgs e)
    {
        if (await ShowConfirmationAsync("Cancel performance trace?", "The events recorded so far are discarded.", "Discard") == ContentDialogResult.Primary)
        {
            await RunPerformanceTraceCommandAsync("Cancel performance trace", "-cancel", 60000, null);
        }
    }

    private async void RefreshPerformanceTraceStatusButton_Click(object sender, RoutedEventArgs e)
    {
        await RefreshPerformanceTraceStatusAsync();
    }

    /// <summary>
    /// Runs one wpr command off the UI thread with the trace buttons off, shows its output when it
    /// fails (or the success text when given), then reads the status again.
    /// </summary>
    private async Task RunPerformanceTraceCommandAsync(string title, string arguments, int timeoutMilliseconds, string? successMessage)
    {
        // A null recording state is passed here, but with busy set every trace button is off
        // anyway.
        SetPerformanceTraceState(true, null);
        CommandResult result = await Task.Run(() => PerformanceTraceStatus.RunWpr(arguments, timeoutMilliseconds));
        // A non-zero exit shows wpr's output, or the exit code when the output is empty.
        if (result.ExitCode != 0)
        {
            await ShowSimpleDialogAsync(title + " failed", result.Output.Length > 0 ? result.Output : $"wpr exit code {result.ExitCode}.");
        }
        else if (successMessage is not null)
        {
            await ShowSimpleDialogAsync(title, successMessage);
        }

        // The status is read again after success or failure, and that read is what turns the
        // buttons back on.
        await RefreshPerformanceTraceStatusAsync();
    }

    private async Task RefreshPerformanceTraceStatusAsync()
    {
        SetPerformanceTraceState(true, null);
        PerformanceTraceStatus status = await Task.Run(PerformanceTraceStatus.Read);
        PerformanceTraceStatusTitleText.Text = status.Title;
        PerformanceTraceStatusText.Text = status.Detail;
        // The recording flag from the status decides which buttons come back on.
        SetPerformanceTraceState(false, status.IsRecording);
    }

    /// <summary>
    /// Start needs no recording, Stop and Cancel need one; with the status unknown all three stay
    /// usable. The ring turns while a command runs or a trace records.
    /// </summary>
    private void SetPerformanceTraceState(bool busy, bool? recording)
    {
        // For example, busy false and recording true turns Start off and Stop and Cancel on, with
        // the ring on. Recording null turns all three on with the ring off.
        RefreshPerformanceTraceStatusButton.IsEnabled = !busy;
        StartPerformanceTraceButton.IsEnabled = !busy && recording != true;
        StopPerformanceTraceButton.IsEnabled = !busy && recording != false;
        CancelPerformanceTraceButton.IsEnabled = !busy && recording != false;
        PerformanceTraceProgress.IsActive = busy || recording == true;
        PerformanceTraceProgress.Visibility = PerformanceTraceProgress.IsActive ? Visibility.Visible : Visibility.Collapsed;
    }
}
