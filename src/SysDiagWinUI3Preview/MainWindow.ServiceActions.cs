/*
 * Runs three user-started actions on the main window: a service operation against the current
 * service target, setting a partition's volume label, and exporting the listed services to CSV.
 * The two change actions ask for confirmation first, run the blocking work through Task.Run, and
 * then reload the affected list so the view shows the new state. Service actions share the
 * isEditingService flag with the rest of the window, and both service paths read serviceTarget.
 */
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Win32;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Windowing;
using System.Management;
using System.Net.Http;
using WinRT.Interop;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Windows.Graphics;
using Windows.System;
using Windows.UI;
using Hardware;
using Services;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private async Task ServiceActionAsync(string operation, ServiceRow service, string? startMode = null)
    {
        // A request that arrives while another service job is running returns silently, before any
        // dialog is shown.
        if (isEditingService)
        {
            return;
        }
        // The target is copied into a local so the job uses the target that was selected when the
        // action was confirmed, even if the field changes during the awaits below.
        var target = serviceTarget;
        // For example, "Stop" becomes "stop" and the title becomes "Stop service?".
        // "ChangeStartMode" with "Manual" gives the title "Set startup type to Manual service?".
        var actionText = operation == "ChangeStartMode"
            ? $"set startup type to {startMode}"
            : operation.ToLowerInvariant();
        // Setting the default button to Close means pressing Enter cancels, so the change only
        // runs after an explicit Continue.
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = $"{char.ToUpperInvariant(actionText[0])}{actionText[1..]} service?",
            Content = $"{service.DisplayName} ({service.Name})\n\n" +
                (operation == "ChangeStartMode"
                    ? "This changes how Windows starts the service. It does not stop a service that is already running."
                    : "Windows may reject the action when another service depends on this one."),
            PrimaryButtonText = "Continue",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }
        // The flag and the disabled controls block a refresh or a second action while the job
        // runs. The finally block restores them so a failing job cannot leave the list locked.
        isEditingService = true;
        ServiceList.IsEnabled = false;
        RefreshServicesButton.IsEnabled = false;
        ServiceScanProgress.IsActive = true;
        ServiceScanProgress.Visibility = Visibility.Visible;
        ServiceOperationResult? result = null;
        Exception? error = null;
        try
        {
            // Operations other than ChangeStartMode pass an empty start mode instead of null.
            result = await Task.Run(() => new ServiceOperationJob
            {
                target = target,
                operation = operation,
                service = service,
                startMode = startMode ?? string.Empty
            }.Run());
        }
        catch (Exception ex)
        {
            // The exception is kept rather than rethrown so the list still reloads and its message
            // appears in the result dialog.
            error = ex;
        }
        finally
        {
            ServiceScanProgress.IsActive = false;
            ServiceScanProgress.Visibility = Visibility.Collapsed;
            ServiceList.IsEnabled = true;
            RefreshServicesButton.IsEnabled = true;
            isEditingService = false;
        }
        // The reload finishes before the result dialog opens, so the refreshed list is already
        // visible behind it.
        await LoadServicesAsync();
        await new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = result?.Success == true
                ? "Service updated"
                : "Service action failed",
            Content = error?.Message
                ?? $"{result!.Message} (return code {result.ReturnCode})\n" +
                   $"State: {result.State} | Startup type: {FormatServiceStartMode(result.StartMode, false, false)}",
            CloseButtonText = "Close"
        }.ShowAsync();
    }

    private async Task PromptAndSetVolumeLabelAsync(PartitionRow partition)
    {
        var newLabel = await CollectLabelAsync(partition);
        // Null means the label prompt was cancelled. An empty string is still a label to set and
        // is shown through FormatEmptyLabel.
        if (newLabel is null)
        {
            return;
        }
        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Set volume label?",
            Content = $"Disk {partition.DiskNumber}, Partition {partition.PartitionNumber}\n" +
                $"Current label: {FormatEmptyLabel(partition.VolumeLabel)}\n" +
                $"New label: {FormatEmptyLabel(newLabel)}",
            PrimaryButtonText = "Set label",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }
        // The busy state covers only the off-thread label change. The storage reload runs after
        // the result dialog is closed.
        SetDiskBusy(true, "Setting volume label...");
        var result = await Task.Run(() => SetVolumeLabel(partition, newLabel));
        SetDiskBusy(false, "");
        await ShowDiskManagerResultDialogAsync(
            result.Success ? "Volume action complete" : "Volume action failed",
            FormatVolumeManagerActionResult(result));
        await LoadStorageAsync();
    }

    private async void ExportServicesButton_Click(object sender, RoutedEventArgs e)
    {
        // A null ItemsSource, or one that is not a sequence of ServiceRow, counts as empty, and an
        // empty list returns without opening a save dialog.
        var services = (ServiceList.ItemsSource as IEnumerable<ServiceRow>
                ?? Enumerable.Empty<ServiceRow>())
            .ToList();
        if (services.Count == 0)
        {
            return;
        }
        try
        {
            // A remote target whose display name is "SRV01" suggests the file name
            // "services-SRV01.csv".
            var prefix = serviceTarget.IsLocal
                ? "services"
                : "services-" + serviceTarget.DisplayName;
            var path = NativeSaveFileDialog.Show(WindowNative.GetWindowHandle(this),
                "Export service list", prefix + ".csv");
            if (path is null)
            {
                return;
            }
            var csv = ServiceListCsvExporter.Build(services
                .Select(service => new ServiceExportItem(
                    service.DisplayName, service.Name, service.Description,
                    service.State, service.StartMode, service.StartName,
                    service.ProcessId, service.DependencyText, service.PathName)));
            await File.WriteAllTextAsync(path, csv,
                new UTF8Encoding(true));
            await new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Service list exported",
                Content = $"{services.Count} services were written to {path}",
                CloseButtonText = "Close"
            }.ShowAsync();
        }
        catch (Exception ex)
        {
            // Errors from the save dialog, the CSV build or the file write all end here, which
            // stops them escaping this async void handler.
            await new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Unable to export service list",
                Content = ex.Message,
                CloseButtonText = "Close"
            }.ShowAsync();
        }
    }
}
