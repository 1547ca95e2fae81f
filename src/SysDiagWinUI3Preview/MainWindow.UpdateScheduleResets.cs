/*
 * Runs the confirmed repair and reset actions on the Windows Update settings page. Each handler
 * first shows a dialog whose default button is Cancel. The blocking work then runs in Task.Run,
 * and control returns to the UI thread to report the outcome through ShowUpdateSettingsStatus.
 * Service repair brackets its work with SetUpdateOperationBusy and catches exceptions. Each policy
 * reset instead reads the Success flag from the object Reset returns, clears that card's loaded
 * flag and reloads the card.
 */
using LibreHardwareMonitor.Hardware;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Graphics;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Asks for confirmation, then starts stopped services and restores disabled startup modes off
    /// the UI thread before showing the resulting service health.
    /// </summary>
    private async void RepairUpdateServicesButton_Click(object sender, RoutedEventArgs e)
    {
        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Repair Windows Update services?",
            Content = "SysDiag will check the required Windows Update services, start stopped services, and change disabled required services back to their needed startup mode.",
            PrimaryButtonText = "Repair services",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        // Any outcome other than the primary button, including closing the dialog, leaves the
        // handler before anything changes.
        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
            return;

        try
        {
            // The busy state is set inside the try so that the finally block clears it even when
            // setting the status or the repair itself fails.
            SetUpdateOperationBusy(true, "Repairing Windows Update services...");

            // The manager object is returned from the task rather than discarded, so its Services
            // collection can be read afterwards on the UI thread.
            var services = await Task.Run(() =>
            {
                var manager = new WinUpdates.UpdateServices();
                manager.EnsureRunning();
                return manager;
            });

            // This runs after the await, back on the UI thread, which is why the health controls
            // are updated here and not inside the task.
            ApplyUpdateServiceHealth(services.Services);
            ShowUpdateSettingsStatus("Windows Update services checked and repaired.", InfoBarSeverity.Success);
        }
        catch (Exception ex)
        {
            // An exception from EnsureRunning or the manager's constructor surfaces at the awaited
            // task and is shown here as an error.
            ShowUpdateSettingsStatus($"Windows Update services: {ex.Message}", InfoBarSeverity.Error);
        }
        finally
        {
            // Runs on success, error and early failure alike, so the page never stays marked busy.
            SetUpdateOperationBusy(false);
        }
    }

    private async void ResetDeliveryOptimizationButton_Click(object sender, RoutedEventArgs e)
    {
        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset Delivery Optimization policy?",
            Content = "This removes only the DODownloadMode value managed by this page.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
            return;

        // No exception handling surrounds this call; success or failure is taken from the returned
        // Success flag, and Result holds the message shown.
        var result = await Task.Run(() => new WinUpdates.DeliveryOptimizationConfiguration().Reset());
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // The loaded flag is cleared before the reload, so the card is read again after the reset
        // rather than keeping its earlier values.
        deliveryOptimizationLoaded = false;
        await LoadDeliveryOptimizationAsync();
    }

    private async void ResetEngagedRestartPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset engaged restart policy?",
            Content = "This removes only the engaged restart policy values managed by this card.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
            return;

        // Same confirm, reset, report and reload sequence, here applied to the engaged restart
        // policy card and its own loaded flag.
        var result = await Task.Run(() => new WinUpdates.UpdateEngagedRestartPolicyConfiguration().Reset());
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateEngagedRestartPolicyLoaded = false;
        await LoadUpdateEngagedRestartPolicyAsync();
    }

    private async void ResetAutoRestartDeadlinePolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset auto-restart deadline policy?",
            Content = "This removes only the legacy auto-restart deadline policy values managed by this card.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
            return;

        // Resets only the auto-restart deadline card's values; the shown message reflects the
        // Success flag of the returned result.
        var result = await Task.Run(() => new WinUpdates.UpdateAutoRestartDeadlinePolicyConfiguration().Reset());
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateAutoRestartDeadlinePolicyLoaded = false;
        await LoadUpdateAutoRestartDeadlinePolicyAsync();
    }

    private async void ResetMaintenanceWindowPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset maintenance-window policy?",
            Content = "This removes only the maintenance-window policy values managed by this card.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
            return;

        // Maintenance-window values are reset, then that card's flag is cleared and the card is
        // reloaded.
        var result = await Task.Run(() => new WinUpdates.UpdateMaintenanceWindowPolicyConfiguration().Reset());
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateMaintenanceWindowPolicyLoaded = false;
        await LoadUpdateMaintenanceWindowPolicyAsync();
    }

    private async void ResetMaintenanceWakePolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var confirmation = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset maintenance wake policy?",
            Content = "This removes only the Automatic Maintenance WakeUp policy value managed by this card.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirmation.ShowAsync() != ContentDialogResult.Primary)
            return;

        // The wake policy card uses the maintenance scheduler configuration, its loaded flag and
        // its load method.
        var result = await Task.Run(() => new WinUpdates.UpdateMaintenanceSchedulerPolicyConfiguration().Reset());
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateMaintenanceSchedulerPolicyLoaded = false;
        await LoadUpdateMaintenanceSchedulerPolicyAsync();
    }
}
