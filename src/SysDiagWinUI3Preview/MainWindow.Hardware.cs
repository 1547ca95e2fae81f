/*
 * Fills the Overview and Hardware pages from scans that run on a worker thread, and runs a live
 * CPU and GPU telemetry loop that the Hardware page, the GPU page and the overlay window share.
 * Each load method returns early while its own flag is set, builds its info object inside
 * Task.Run, and then writes it to the controls after the await. A successful hardware load starts
 * the single dispatcher timer. Every two seconds that timer calls RefreshLiveTelemetryAsync, which
 * reads a lazily created TemperatureMonitor off the UI thread and hands the snapshot to
 * ApplyLiveTelemetry. ApplyLiveTelemetry updates the row collections in place, fills the summary
 * texts and forwards the snapshot to the overlay when it is open.
 */
using System.Collections.ObjectModel;
using Hardware;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using SystemServices.Overview;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The Overview and Hardware pages, the live CPU/GPU telemetry shared with the GPU page, and the
/// temperature overlay.
/// </summary>
public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Re-entry guard for LoadOverviewAsync. It is set before the scan starts and cleared in its
    /// finally block, so a second request made during a scan is dropped rather than queued.
    /// </summary>
    private bool isLoadingOverview;
    private bool isLoadingHardware;
    /// <summary>
    /// Set only after an overview was applied without an exception; a failed load leaves it false.
    /// </summary>
    private bool hasLoadedOverview;
    private bool hasLoadedHardware;
    /// <summary>
    /// The timer tick, the overlay button and StartLiveTelemetry all call
    /// RefreshLiveTelemetryAsync; this flag keeps only one sensor read running at a time, and any
    /// call made during a read returns at once.
    /// </summary>
    private bool isReadingLiveTelemetry;
    /// <summary>
    /// Created on the first live read and reused by every later one; the window's Closed handler
    /// disposes it.
    /// </summary>
    private TemperatureMonitor? temperatureMonitor;
    /// <summary>
    /// Null until StartLiveTelemetry first runs; a non-null value is how that method knows the loop
    /// already exists.
    /// </summary>
    private DispatcherQueueTimer? liveTelemetryTimer;
    private TemperatureOverlayWindow? temperatureOverlayWindow;
    /// <summary>
    /// These collections live as long as the window and are only changed in place by
    /// UpdateTelemetryRows, so the lists bound to them keep their items between ticks.
    /// </summary>
    private readonly ObservableCollection<LiveTelemetryRow> liveCpuRows = [];
    private readonly ObservableCollection<LiveTelemetryRow> liveGpuRows = [];

    private async Task LoadOverviewAsync()
    {
        if (isLoadingOverview)
            return;

        isLoadingOverview = true;
        SetPageLoading(OverviewPage, "Overview", true, "Reading the system overview...", "Reading hardware identity, GPU, disks, devices and recent System log events.", AssistantPoseThinking);
        try
        {
            // The OverviewInfo constructor does all the reading, so Task.Run keeps that work off
            // the UI thread; ApplyOverview then runs after the await and sets the controls.
            var info = await Task.Run(() => new OverviewInfo());
            ApplyOverview(info);
            hasLoadedOverview = true;
            LastUpdatedText.Text = $"Overview updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            // On any exception the page keeps its previous values, hasLoadedOverview is left
            // unchanged and the message appears in a dialog.
            await DialogService.ShowSimpleDialogAsync(this, "Overview failed", ex.Message);
        }
        finally
        {
            // Runs on success and on failure alike, so the loading state and the guard flag are
            // always cleared.
            SetPageLoading(OverviewPage, "Overview", false, "", "", AssistantPoseCalm);
            isLoadingOverview = false;
        }
    }

    private void ApplyOverview(OverviewInfo info)
    {
        HardwareInfo hardware = info.Hardware;
        OverviewCpuValue.Text = hardware.Cpu.Name;
        OverviewCpuMeta.Text = $"{hardware.Cpu.Cores}, {hardware.Cpu.Architecture}";
        // Without module data (Ram is null) the memory card falls back to the memory profile's
        // status and evidence text.
        OverviewMemoryValue.Text = hardware.Ram?.Capacity ?? hardware.MemoryProfile.Status;
        OverviewMemoryMeta.Text = hardware.Ram is null ? hardware.MemoryProfile.Evidence : $"{hardware.Ram.RamModules.Count} modules, {hardware.MemoryProfile.Speed}";

        // Only the first adapter is described. Extra adapters are counted, so three adapters give
        // "(+2 more)" after the first one's memory.
        GpuAdapter? gpu = info.Gpus.FirstOrDefault();
        // Tells an empty adapter list with no error ("No display adapter") apart from a failed
        // query ("Unavailable", with the error as the meta text).
        OverviewGpuValue.Text = gpu?.Name ?? (info.GpuError is null ? "No display adapter" : "Unavailable");
        OverviewGpuMeta.Text = gpu is null
            ? info.GpuError ?? ""
            : $"{FormatBytes(gpu.DedicatedVideoMemory)}, {gpu.MemoryClass}" + (info.Gpus.Count > 1 ? $" (+{info.Gpus.Count - 1} more)" : "");

        if (info.Storage is { } storage)
        {
            OverviewDiskValue.Text = $"{StorageInfo.OverallSeverity(storage.Findings)}: {storage.Disks.Count} disks";
            // The meta line shows the title of the first finding whose severity is not "Info".
            // With none, it lists each disk as "name: health".
            OverviewDiskMeta.Text = storage.Findings.FirstOrDefault(finding => finding.Severity != "Info")?.Title
                ?? string.Join(", ", storage.Disks.Select(disk => $"{disk.FriendlyName}: {disk.Health}"));
        }
        else
        {
            OverviewDiskValue.Text = "Unavailable";
            OverviewDiskMeta.Text = info.StorageError;
        }

        IReadOnlyList<PCIe> problems = info.ProblemDevices;
        OverviewPcieValue.Text = info.Devices is null ? "Unavailable"
            : problems.Count == 0 ? "No device problems" : $"{problems.Count} devices with problems";
        // A device error takes precedence. Otherwise, with no problems the total is summed over
        // every device group; with problems, at most three device names are joined.
        OverviewPcieMeta.Text = info.DeviceError ?? (problems.Count == 0
            ? $"{info.Devices!.PcieDevices.Sum(group => group.Value.Count)} devices checked"
            : string.Join(", ", problems.Take(3).Select(device => device.DeviceName)));

        OverviewEventValue.Text = info.EventError is null ? $"{info.ErrorCount} errors, {info.WarningCount} warnings" : "Unavailable";
        // The first entry of RecentEvents is treated as the latest one. An empty list leaves the
        // "; latest" part off.
        OverviewEventMeta.Text = info.EventError ?? $"System and Application logs, last {SystemServices.Events.RecentEventsInfo.LookbackDays} days"
            + (info.RecentEvents.FirstOrDefault() is { } latest ? $"; latest: {latest.Provider} ({latest.Id}) at {latest.When}" : "");
        RecentEventsList.ItemsSource = info.RecentEvents;

        OverviewBoardValue.Text = FormatLabelValue("Board", $"{hardware.Board.Manufacturer} {hardware.Board.Model}");
        OverviewBiosValue.Text = FormatLabelValue("BIOS", $"{hardware.Board.Bios}, {hardware.Board.BiosDate}");
        OverviewTpmValue.Text = FormatLabelValue("TPM", $"{hardware.Tpm.SpecVersion}, ready: {hardware.Tpm.Ready}");
        OverviewSecureBootValue.Text = FormatLabelValue("Secure Boot", hardware.SecureBoot);

        // The update card is rewritten on every overview apply from the Updates page's stored
        // items, not from this scan.
        ApplyOverviewUpdates();
    }

    /// <summary>
    /// The Overview's update card, from the Updates page's last search (a Windows Update search is
    /// too slow for the overview).
    /// </summary>
    private void ApplyOverviewUpdates() =>
        (OverviewUpdateCount.Text, OverviewUpdateState.Text) = WinUpdates.WindowsUpdateInfo.DescribeOverview(updateItems);

    private void OpenUpdatesButton_Click(object sender, RoutedEventArgs e)
    {
        SelectNavigationItem("Updates");
    }

    private async Task LoadHardwareAsync()
    {
        if (isLoadingHardware)
            return;

        isLoadingHardware = true;
        // The overlay button stays disabled during the scan and is re-enabled in finally, even
        // when the scan fails.
        OpenTemperatureOverlayButton.IsEnabled = false;
        SetPageLoading(HardwarePage, "Hardware", true, "Reading hardware...", "Reading CPU, board, BIOS, TPM, Secure Boot and memory modules.", AssistantPoseThinking);
        try
        {
            var info = await Task.Run(() => new HardwareInfo());
            ApplyHardware(info);
            hasLoadedHardware = true;
            LastUpdatedText.Text = $"Hardware updated {DateTime.Now:HH:mm:ss}";
            // Only a successful scan starts the live loop. StartLiveTelemetry returns at once when
            // the timer already exists, so reloading the page adds no second timer.
            StartLiveTelemetry();
        }
        catch (Exception ex)
        {
            await DialogService.ShowSimpleDialogAsync(this, "Hardware scan failed", ex.Message);
        }
        finally
        {
            SetPageLoading(HardwarePage, "Hardware", false, "", "", AssistantPoseCalm);
            OpenTemperatureOverlayButton.IsEnabled = true;
            isLoadingHardware = false;
        }
    }

    private void ApplyHardware(HardwareInfo info)
    {
        CpuNameText.Text = FormatLabelValue("Processor", info.Cpu.Name);
        CpuManufacturerText.Text = FormatLabelValue("Manufacturer", info.Cpu.Manufacturer);
        CpuCoreText.Text = FormatLabelValue("Cores", info.Cpu.Cores);
        CpuArchitectureText.Text = FormatLabelValue("Architecture", info.Cpu.Architecture);
        CpuFeatureText.Text = FormatLabelValue("Instruction sets", info.Cpu.Features);

        BoardModelText.Text = FormatLabelValue("Board", info.Board.Model);
        BoardManufacturerText.Text = FormatLabelValue("Manufacturer", info.Board.Manufacturer);
        BoardVersionText.Text = FormatLabelValue("Version", info.Board.Version);
        BoardSerialText.Text = FormatLabelValue("Serial", info.Board.Serial);
        BoardBiosText.Text = FormatLabelValue("BIOS", info.Board.Bios);
        BoardBiosDateText.Text = FormatLabelValue("BIOS date", info.Board.BiosDate);

        TpmManufacturerVersionText.Text = FormatLabelValue("TPM manufacturer", info.Tpm.ManufacturerVersion);
        TpmPhysicalPresenceText.Text = FormatLabelValue("Physical presence", info.Tpm.PhysicalPresence);
        TpmSpecVersionText.Text = FormatLabelValue("TPM version", info.Tpm.SpecVersion);
        TpmSpecDetailsText.Text = FormatLabelValue("Specification", info.Tpm.SpecDetails);
        TpmReadyText.Text = FormatLabelValue("Ready", info.Tpm.Ready);
        TpmEnabledText.Text = FormatLabelValue("Enabled", info.Tpm.Enabled);
        TpmActivatedText.Text = FormatLabelValue("Activated", info.Tpm.Activated);
        TpmOwnedText.Text = FormatLabelValue("Owned", info.Tpm.Owned);
        // The readiness detail is shown as it is, without a label, as is the memory profile
        // evidence below.
        TpmReadinessDetailText.Text = info.Tpm.ReadinessDetail;
        SecureBootText.Text = FormatLabelValue("Secure Boot", info.SecureBoot);

        // The module values carry their own labels ("Speed: ..."), which the list shows as they are.
        RamList.ItemsSource = info.Ram?.RamModules
            .Select(module => new RamRow(module.Module, module.Slot, module.Manufacturer, module.Type, module.Capacity, module.Speed, module.PartNumber, module.serialnumber))
            .ToList();
        // Uses the same fallback as the overview card: the profile status when no module data was
        // read.
        RamTotalText.Text = info.Ram?.Capacity ?? info.MemoryProfile.Status;
        MemoryProfileStatusText.Text = FormatLabelValue("Memory profile", info.MemoryProfile.Status);
        MemoryProfileConfidenceText.Text = FormatLabelValue("Confidence", info.MemoryProfile.Confidence);
        MemoryProfileSpeedText.Text = FormatLabelValue("Speed", info.MemoryProfile.Speed);
        MemoryProfileEvidenceText.Text = info.MemoryProfile.Evidence;
    }

    /// <summary>
    /// Opens the temperature overlay, or brings it to the front, and starts the live readings.
    /// </summary>
    private void OpenTemperatureOverlayButton_Click(object sender, RoutedEventArgs e)
    {
        if (temperatureOverlayWindow is null)
        {
            temperatureOverlayWindow = new TemperatureOverlayWindow();
            // Clearing the field when the overlay closes makes the next click create a new window
            // instead of activating a closed one.
            temperatureOverlayWindow.Closed += (_, _) => temperatureOverlayWindow = null;
        }

        temperatureOverlayWindow.Activate();
        // StartLiveTelemetry does nothing once the timer exists, so the explicit refresh that
        // follows gives the overlay a reading right away instead of after the next tick. If a read
        // is already running, that refresh returns without reading.
        StartLiveTelemetry();
        _ = RefreshLiveTelemetryAsync();
    }

    /// <summary>
    /// Starts the two-second live timer once; it reads while the Hardware or GPU page is shown or
    /// the overlay is open. Closing the window stops it, closes the overlay and disposes the
    /// sensor monitor.
    /// </summary>
    private void StartLiveTelemetry()
    {
        if (liveTelemetryTimer is not null)
            return;

        // Both GPU lists get the same collection, so the Hardware and GPU pages show identical
        // rows from a single update.
        LiveCpuTelemetryList.ItemsSource = liveCpuRows;
        LiveGpuTelemetryList.ItemsSource = liveGpuRows;
        GpuLiveTelemetryList.ItemsSource = liveGpuRows;
        liveTelemetryTimer = DispatcherQueue.CreateTimer();
        liveTelemetryTimer.Interval = TimeSpan.FromSeconds(2);
        // The tick handler awaits the refresh. Ticks are skipped by the guards in
        // RefreshLiveTelemetryAsync, but the timer itself keeps running.
        liveTelemetryTimer.Tick += async (_, _) => await RefreshLiveTelemetryAsync();
        liveTelemetryTimer.Start();
        // This Closed handler is registered only once, because every later call returns at the
        // timer check above.
        Closed += (_, _) =>
        {
            liveTelemetryTimer.Stop();
            temperatureOverlayWindow?.Close();
            temperatureMonitor?.Dispose();
        };
        // Takes the first reading now instead of waiting two seconds for the first tick.
        _ = RefreshLiveTelemetryAsync();
    }

    private async Task RefreshLiveTelemetryAsync()
    {
        // Skips the read while one is running, or when neither the Hardware nor the GPU page is
        // shown and no overlay is open. The timer keeps ticking, so readings resume when one of
        // those becomes true.
        if (isReadingLiveTelemetry || (currentPageTag is not ("Hardware" or "Gpu") && temperatureOverlayWindow is null))
            return;

        isReadingLiveTelemetry = true;
        try
        {
            // The monitor is created on the worker thread during the first read. The reading flag
            // keeps two reads from creating or using it at the same time.
            var snapshot = await Task.Run(() => (temperatureMonitor ??= new TemperatureMonitor()).Read());
            ApplyLiveTelemetry(snapshot);
        }
        catch (Exception ex)
        {
            // The failure text replaces both headers and is sent to the overlay. The next tick
            // tries again with the same monitor.
            LiveTemperatureUpdatedText.Text = $"Live sensors unavailable: {ex.Message}";
            GpuLiveTelemetryHeader.Text = LiveTemperatureUpdatedText.Text;
            temperatureOverlayWindow?.ShowError(ex.Message);
        }
        finally
        {
            isReadingLiveTelemetry = false;
        }
    }

    private void ApplyLiveTelemetry(TemperatureSnapshot snapshot)
    {
        UpdateTelemetryRows(liveCpuRows, snapshot.CpuReadings.Select(LiveTelemetryText.ForCpu), "CPU", "No CPU clock, load or temperature source");
        UpdateTelemetryRows(liveGpuRows, snapshot.GpuReadings.Select(LiveTelemetryText.ForGpu), "GPU", "No GPU sensor or Windows GPU counter source");

        // Prefers the first CPU reading that has a temperature and otherwise takes the first
        // reading at all. With no readings, cpu is null and the texts show the missing-sensor
        // wording.
        CpuTelemetryReading? cpu = snapshot.CpuReadings.FirstOrDefault(reading => reading.Celsius is not null) ?? snapshot.CpuReadings.FirstOrDefault();
        LiveCpuTemperatureText.Text = FormatLabelValue("CPU temperature", LiveTelemetryText.Temperature(cpu?.Celsius));
        LiveCpuSensorText.Text = cpu?.TemperatureSensor is { } sensor
            ? FormatLabelValue("Sensor", sensor)
            : "Windows reports no CPU temperature without a hardware sensor driver.";
        // Only the first GPU feeds the summary texts; every GPU still gets its own row above.
        GpuTemperatureReading? gpu = snapshot.GpuReadings.FirstOrDefault();
        LiveGpuNameText.Text = FormatLabelValue("GPU", gpu?.Name ?? "None reported");
        LiveGpuTemperatureText.Text = FormatLabelValue("GPU temperature", LiveTelemetryText.Temperature(gpu?.CoreCelsius));
        LiveGpuHotSpotText.Text = FormatLabelValue("Hot spot", LiveTelemetryText.Temperature(gpu?.HotSpotCelsius));
        LiveTemperatureUpdatedText.Text = $"Live readings updated {snapshot.SampleTime:HH:mm:ss}";
        GpuLiveTelemetryHeader.Text = $"Live telemetry of {snapshot.GpuReadings.Count} GPUs, updated {snapshot.SampleTime:HH:mm:ss}";
        temperatureOverlayWindow?.ApplySnapshot(snapshot);
    }

    /// <summary>
    /// Updates the rows in place (so the lists keep their items), adds or removes rows to match,
    /// and shows one placeholder row when there is no reading.
    /// </summary>
    private void UpdateTelemetryRows(ObservableCollection<LiveTelemetryRow> rows, IEnumerable<TelemetryLine> lines, string name, string emptyDetail)
    {
        // DefaultIfEmpty turns an empty reading list into a single placeholder row, so the list
        // never appears blank.
        List<LiveTelemetryRow> fresh = lines
            .Select(line => new LiveTelemetryRow(line.Name, line.Temperature, line.Frequency, line.Detail, line.SensorLine, TemperatureBrush(line.Celsius)))
            .DefaultIfEmpty(LiveTelemetryRow.Placeholder(name, emptyDetail))
            .ToList();
        // Example: with three existing rows and two fresh ones, rows 0 and 1 are updated in place
        // and the loop below removes row 2. With no readings, the first row becomes the
        // placeholder.
        for (int index = 0; index < fresh.Count; index++)
        {
            if (index < rows.Count)
                rows[index].UpdateFrom(fresh[index]);
            else
                rows.Add(fresh[index]);
        }

        // Removing from the end trims any rows left from a sample that had more readings.
        while (rows.Count > fresh.Count)
            rows.RemoveAt(rows.Count - 1);
    }

    /// <summary>
    /// A missing temperature gets the muted brush. Level 2 maps to critical and 1 to warning; any
    /// other level counts as healthy.
    /// </summary>
    private SolidColorBrush TemperatureBrush(float? celsius) => celsius is null ? MutedBrush : LiveTelemetryText.Level(celsius) switch
    {
        2 => CriticalBrush,
        1 => WarningBrush,
        _ => HealthyBrush
    };
}
