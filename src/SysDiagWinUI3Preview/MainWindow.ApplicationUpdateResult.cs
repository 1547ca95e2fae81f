/*
 * Shows an update operation result in a dialog titled with the verb plus "completed" or "failed"
 * (for example "Download failed"), with ComponentStatusText.FormatOperationResult as its body.
 */
using Microsoft.UI.Xaml;
using System.Net.Sockets;
using LibreHardwareMonitor.Hardware;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Windows.Graphics;
using Microsoft.UI.Xaml.Media.Imaging;
using NetworkDiagnostics;
using Windows.System;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private async Task ShowApplicationUpdateResultAsync(string title, UpdateOperationResult result)
    {
        await DialogService.ShowSimpleDialogAsync(
            this,
            $"{title} {(result.Success ? "completed" : "failed")}",
            ComponentStatusText.FormatOperationResult(result));
    }
}
