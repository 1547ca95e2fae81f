using Microsoft.UI.Xaml;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The GPU page: adapters and memory from DXGI, drivers from WMI, and the live telemetry list
/// that the Hardware page's timer keeps current.
/// </summary>
public sealed partial class MainWindow : Window
{
    private bool isLoadingGpu;
    private bool hasLoadedGpu;

    private async Task LoadGpuAsync()
    {
        if (isLoadingGpu)
            return;

        isLoadingGpu = true;
        SetPageLoading(GpuPage, "Gpu", true, "Reading display adapters...", "Enumerating DXGI adapters, their memory budgets and drivers.", AssistantPoseThinking);
        try
        {
            var snapshot = await Task.Run(() => new Hardware.GpuSnapshot());
            ApplyGpu(snapshot);
            hasLoadedGpu = true;
            LastUpdatedText.Text = $"GPU updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            GpuAdapterIdentityHeader.Text = $"Display adapters could not be read: {ex.Message}";
            await DialogService.ShowSimpleDialogAsync(this, "GPU scan failed", ex.Message);
        }
        finally
        {
            SetPageLoading(GpuPage, "Gpu", false, "", "", AssistantPoseCalm);
            isLoadingGpu = false;
            // This is in finally, so the live telemetry starts even when the scan failed;
            // StartLiveTelemetry creates its timer only once.
            StartLiveTelemetry();
        }
    }

    private void ApplyGpu(Hardware.GpuSnapshot snapshot)
    {
        // A driver error does not hide the adapters; they are listed and the error goes into the
        // header.
        GpuAdapterIdentityHeader.Text = $"{snapshot.Adapters.Count} display adapters" + (snapshot.DriverError is null ? "" : $" (drivers unavailable: {snapshot.DriverError})");
        GpuGrid.ItemsSource = snapshot.Adapters.Select(adapter =>
        {
            // Each adapter is matched to its own driver; with no match, the version shows
            // "Unknown".
            Hardware.GpuDriver? driver = Hardware.GpuSnapshot.FindDriver(snapshot.Drivers, adapter);
            return new GpuRow(
                adapter.Name,
                FormatLabelValue("VRAM", FormatBytes(adapter.DedicatedVideoMemory)),
                FormatLabelValue("Driver", driver?.Version ?? "Unknown"),
                FormatLabelValue("Driver date", FormatDate(driver?.Date)),
                adapter.MemoryClass);
        }).ToList();

        GpuMemoryHeader.Text = "Memory as Windows reports it (DXGI)";
        GpuMemoryList.ItemsSource = snapshot.Adapters.Select(adapter => new GpuMemoryRow(
            adapter.Name,
            FormatLabelValue("Dedicated video memory", FormatBytes(adapter.DedicatedVideoMemory)),
            FormatLabelValue("Shared system memory", FormatBytes(adapter.SharedSystemMemory)),
            FormatLabelValue("Dedicated system memory", FormatBytes(adapter.DedicatedSystemMemory)),
            FormatLabelValue("Local budget", FormatBudget(adapter.LocalUsage, adapter.LocalBudget)),
            FormatLabelValue("Non-local budget", FormatBudget(adapter.NonLocalUsage, adapter.NonLocalBudget)),
            FormatLabelValue("Windows memory class", adapter.MemoryClass),
            FormatLabelValue("VRAM technology", "Not exposed by Windows (GDDR/HBM type)"),
            $"{adapter.Vendor}, LUID {adapter.Luid}, from DXGI" + (adapter.LocalBudget is null ? "" : " and IDXGIAdapter3"),
            adapter.MemoryExplanation)).ToList();
    }

    /// <summary>
    /// Both values must be present; if either is null, the line shows "Not reported".
    /// </summary>
    private static string FormatBudget(ulong? usage, ulong? budget) =>
        usage is ulong used && budget is ulong total ? $"{FormatBytes(used)} used of {FormatBytes(total)}" : "Not reported";
}
