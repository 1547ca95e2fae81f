using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using SystemServices.Performance;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The always-on-top compact window of live performance, built in code: one text block that each
/// sample of the main window's live sampling rewrites.
/// </summary>
public sealed class PerformanceOverlayWindow : Window
{
    private readonly TextBlock summary = new() { Text = "Sampling...", Margin = new Thickness(12), Foreground = new SolidColorBrush(Colors.White), TextWrapping = TextWrapping.Wrap };

    public PerformanceOverlayWindow()
    {
        Title = "SysDiag performance";
        Content = new Grid { Background = new SolidColorBrush(Colors.Black), Children = { summary } };
        // The presenter is switched before the first Activate, so the window first appears
        // already as a compact overlay.
        AppWindow.SetPresenter(AppWindowPresenterKind.CompactOverlay);
        AppWindow.Resize(new Windows.Graphics.SizeInt32(340, 200));
    }

    public void ApplyPerformance(PerformanceDiagnosticsInfo info)
    {
        double slowestDisk = info.Disks.Select(disk => disk.LatencyMilliseconds).DefaultIfEmpty().Max();
        double gpu = info.GpuEngines.Select(engine => engine.UtilizationPercent).DefaultIfEmpty().Max();
        summary.Text = string.Join(Environment.NewLine,
            $"CPU {info.CpuPercent:0} % · Memory {info.MemoryUsedPercent:0} %",
            $"Disk {slowestDisk:0.0} ms · Network {MainWindow.FormatBytes((ulong)info.Networks.Sum(network => network.BytesPerSecond))}/s",
            $"GPU {gpu:0} % · Ping " + (info.Ping is { Received: > 0 } ping ? $"{ping.AverageMilliseconds} ms, {ping.Status}" : info.Ping?.Status ?? "not tested"),
            $"{info.Findings.Count} finding(s) · {info.CollectedAt:HH:mm:ss}");
    }
}
