/*
 * Runs a network IP repair action after the user confirms it. The button click takes the action
 * from the Tag and starts ApplyNetworkIpActionAsync without awaiting it. RunNetworkActionAsync
 * refuses to start while any network load or action flag is set. Otherwise it confirms, marks an
 * action as running, refreshes every network button group, runs the action, restores the UI and
 * then reports the outcome.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using NetworkDiagnostics;
namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private void NetworkIpActionButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: NetworkIpRepairActionCatalog.NetworkIpAction action })
        {
            // The task is discarded, so the handler returns at once while the action goes on.
            _ = ApplyNetworkIpActionAsync(action);
        }
    }

    private async Task ApplyNetworkIpActionAsync(NetworkIpRepairActionCatalog.NetworkIpAction action)
    {
        await RunNetworkActionAsync(
            confirmTitle: $"{action.Label}?",
            confirmMessage: action.Description,
            confirmButtonText: "Apply",
            busyTitle: $"{action.Label} running.",
            busyDetail: action.Label,
            action: () => networkIpRepairActionService.ApplyAsync(action));
    }

    private async Task RunNetworkActionAsync(
        string confirmTitle,
        string confirmMessage,
        string confirmButtonText,
        string busyTitle,
        string busyDetail,
        Func<Task<NetworkAdapterActionResult>> action)
    {
        // Returns silently, with no message, when any other network work is already running.
        if (isLoadingNetwork ||
            isRunningNetworkRepair ||
            isRunningNetworkProxyAction ||
            isRunningNetworkFirewallAction ||
            isRunningNetworkDnsAction ||
            isRunningNetworkIpAction ||
            isRunningNetworkAdapterAction)
        {
            return;
        }

        // Cancel is the default button, so Enter does not start the action.
        ContentDialog confirmDialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = confirmTitle,
            Content = confirmMessage,
            PrimaryButtonText = confirmButtonText,
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirmDialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        // This flag is among those checked above, so later calls return until the finally block
        // clears it.
        isRunningNetworkAdapterAction = true;
        RefreshNetworkButton.IsEnabled = false;
        UpdateNetworkProxyActionButtons();
        UpdateNetworkFirewallActionButtons();
        UpdateNetworkDnsActionButtons();
        UpdateNetworkIpActionButtons();
        UpdateNetworkAdapterActionButtons();
        NetworkProgress.IsActive = true;
        NetworkProgress.Visibility = Visibility.Visible;
        NetworkWarningText.Text = busyTitle;
        NetworkRepairResultText.Text = busyTitle;
        SetPageLoading(NetworkPage, "Network", true, busyTitle, busyDetail);

        NetworkAdapterActionResult? result = null;
        // The exception is kept and handled after the finally block, so the UI is restored before
        // the failure dialog opens.
        Exception? failure = null;
        try
        {
            result = await action();
        }
        catch (Exception exception)
        {
            failure = exception;
        }
        finally
        {
            NetworkProgress.IsActive = false;
            NetworkProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(NetworkPage, "Network", false);
            isRunningNetworkAdapterAction = false;
            RefreshNetworkButton.IsEnabled = true;
            UpdateNetworkProxyActionButtons();
            UpdateNetworkFirewallActionButtons();
            UpdateNetworkDnsActionButtons();
            UpdateNetworkIpActionButtons();
            UpdateNetworkAdapterActionButtons();
        }

        if (failure != null)
        {
            NetworkWarningText.Text = "Adapter action failed.";
            NetworkRepairResultText.Text = $"Adapter action failed: {failure.Message}";
            await ShowSimpleDialogAsync("Adapter action failed", failure.Message);
            return;
        }

        // Here result is set, because no exception was captured.
        NetworkRepairResultText.Text = FormatNetworkAdapterActionResult(result!);
        NetworkWarningText.Text = result!.Success
            ? "Adapter action completed. Refreshing network diagnostics..."
            : "Adapter action finished with errors.";

        // Success uses the operation name and a generic message; a failure uses "<operation>
        // failed" and the result's own message.
        await ShowSimpleDialogAsync(
            result.Success ? result.Operation : $"{result.Operation} failed",
            result.Success ? "Selected adapter action completed." : result.Message);

        // The network page is refreshed after any returned result, including a failed one, but not
        // after an exception.
        await RefreshNetworkPage();
    }
}
