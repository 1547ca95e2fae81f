/*
 * Five button handlers save Windows Update, Delivery Optimization and Automatic Maintenance
 * policies, and they all follow the same sequence. Each one reads the requested settings from the
 * page controls, then asks for confirmation in a ContentDialog that returns without writing unless
 * the primary button is chosen. On confirmation it runs the matching configuration class's Apply
 * on a thread-pool thread and passes the returned Result text to ShowUpdateSettingsStatus, with
 * Success or Error severity. Finally it clears that section's loaded flag and awaits the section's
 * load method. The Read helpers build the settings records, with a fallback value passed alongside
 * each control.
 */
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Input;
using Windows.System;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// The request is read from the controls before the dialog opens.
    /// </summary>
    private async void SaveAutoRestartDeadlinePolicyButton_Click(object sender, RoutedEventArgs e)
    {
        // Captured before the await, so the values saved are those shown when the button was
        // clicked, even if the controls change while the dialog is open.
        var requested = ReadAutoRestartDeadlinePolicySettings();
        // DefaultButton is Close, so pressing Enter picks Cancel rather than writing the policy.
        ContentDialog dialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save auto-restart deadline policy?",
            Content = "This writes the legacy Windows Update policy that sets the deadline before Windows automatically restarts outside active hours.",
            PrimaryButtonText = "Save policy",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        // Cancel, Escape or any result other than Primary leaves the policy untouched and skips
        // the status update and reload.
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }
        // Apply runs on the thread pool so the write does not block the UI thread; the awaited
        // continuation returns to the UI context, which the control updates below rely on.
        var result = await Task.Run(() => new WinUpdates.UpdateAutoRestartDeadlinePolicyConfiguration().Apply(requested));
        // Success chooses the InfoBar severity, while the message text comes from the
        // configuration's own Result string.
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // The flag is cleared before the reload is awaited, in that order, in every handler here.
        updateAutoRestartDeadlinePolicyLoaded = false;
        await LoadUpdateAutoRestartDeadlinePolicyAsync();
    }

    /// <summary>
    /// The combo tag, read with -1 as its fallback, goes through ToNullablePolicy; both deadline
    /// boxes fall back to 7.
    /// </summary>
    private WinUpdates.UpdateAutoRestartDeadlinePolicySettings ReadAutoRestartDeadlinePolicySettings() =>
        new WinUpdates.UpdateAutoRestartDeadlinePolicySettings(ToNullablePolicy(ReadComboTag(AutoRestartDeadlinePolicy, -1)), ReadNumberBox(AutoRestartQualityDeadlineDays, 7), ReadNumberBox(AutoRestartFeatureDeadlineDays, 7));

    private async void SaveDeliveryOptimizationButton_Click(object sender, RoutedEventArgs e)
    {
        // -1 is passed as the combo's fallback tag.
        int mode = ReadComboTag(DeliveryOptimizationMode, -1);
        // Any negative tag, such as the -1 fallback, is sent as null instead of a mode number; tag
        // 0 and above pass through unchanged.
        var requested = new WinUpdates.DeliveryOptimizationSettings(mode >= 0 ? mode : null);
        ContentDialog dialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save Delivery Optimization policy?",
            Content = "This writes the local computer policy value DODownloadMode. Domain or MDM policy can override it.",
            PrimaryButtonText = "Save",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }
        // Same shape as the other handlers, but with the Delivery Optimization configuration and
        // its settings record.
        var result = await Task.Run(() => new WinUpdates.DeliveryOptimizationConfiguration().Apply(requested));
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // Only the Delivery Optimization flag is reset; the other sections keep their loaded
        // state.
        deliveryOptimizationLoaded = false;
        await LoadDeliveryOptimizationAsync();
    }

    private async void SaveEngagedRestartPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var requested = ReadEngagedRestartPolicySettings();
        ContentDialog dialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save engaged restart policy?",
            Content = "This writes the local Windows Update engaged restart schedule policy. It affects update restart prompts, snooze timing, and deadlines.",
            PrimaryButtonText = "Save policy",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }
        var result = await Task.Run(() => new WinUpdates.UpdateEngagedRestartPolicyConfiguration().Apply(requested));
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateEngagedRestartPolicyLoaded = false;
        await LoadUpdateEngagedRestartPolicyAsync();
    }

    /// <summary>
    /// The fallbacks come in quality then feature order: transition 7, snooze 2, deadline 0 for
    /// each group.
    /// </summary>
    private WinUpdates.UpdateEngagedRestartPolicySettings ReadEngagedRestartPolicySettings() =>
        new WinUpdates.UpdateEngagedRestartPolicySettings(ToNullablePolicy(ReadComboTag(EngagedRestartPolicy, -1)), ReadNumberBox(QualityEngagedTransitionDays, 7), ReadNumberBox(QualityEngagedSnoozeDays, 2), ReadNumberBox(QualityEngagedDeadlineDays, 0), ReadNumberBox(FeatureEngagedTransitionDays, 7), ReadNumberBox(FeatureEngagedSnoozeDays, 2), ReadNumberBox(FeatureEngagedDeadlineDays, 0));

    private async void SaveMaintenanceWakePolicyButton_Click(object sender, RoutedEventArgs e)
    {
        int wake = ReadComboTag(MaintenanceWakePolicy, -1);
        // As with Delivery Optimization, a negative wake tag, such as the -1 fallback, becomes
        // null rather than a number.
        var requested = new WinUpdates.UpdateMaintenanceSchedulerPolicySettings(wake >= 0 ? wake : null);
        ContentDialog dialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save maintenance wake policy?",
            Content = "This writes the local Automatic Maintenance wake policy under Task Scheduler maintenance. OS power wake settings can still prevent wake timers.",
            PrimaryButtonText = "Save",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }
        // The maintenance scheduler configuration receives the nullable wake value built above.
        var result = await Task.Run(() => new WinUpdates.UpdateMaintenanceSchedulerPolicyConfiguration().Apply(requested));
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateMaintenanceSchedulerPolicyLoaded = false;
        await LoadUpdateMaintenanceSchedulerPolicyAsync();
    }

    private async void SaveMaintenanceWindowPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var requested = ReadMaintenanceWindowPolicySettings();
        ContentDialog dialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save maintenance-window policy?",
            Content = "This writes the documented local computer policy values for the Windows Update maintenance window. Unsupported Windows builds can ignore this policy.",
            PrimaryButtonText = "Save",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }
        // The settings record built before the dialog opened is passed unchanged to Apply.
        var result = await Task.Run(() => new WinUpdates.UpdateMaintenanceWindowPolicyConfiguration().Apply(requested));
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateMaintenanceWindowPolicyLoaded = false;
        await LoadUpdateMaintenanceWindowPolicyAsync();
    }

    /// <summary>
    /// Most arguments come from the controls, and the combo and number fallbacks are mostly 1, with
    /// 2 hours for duration. The final two arguments are not read from controls: they carry
    /// SupportedOnCurrentOs and SupportText over from the last loaded
    /// updateMaintenanceWindowPolicySettings. If nothing has been loaded yet, they fall back to
    /// false and an empty string.
    /// </summary>
    private WinUpdates.UpdateMaintenanceWindowPolicySettings ReadMaintenanceWindowPolicySettings() =>
        new WinUpdates.UpdateMaintenanceWindowPolicySettings(ConfigureMaintenanceWindowPolicy.IsChecked == true, MaintenanceWindowEnabledSwitch.IsOn, ReadComboTag(MaintenanceWindowUpdateActions, 1), FormatDatePickerValue(MaintenanceWindowStartDate), FormatTimePickerValue(MaintenanceWindowStartTime), ReadNumberBox(MaintenanceWindowDurationHours, 2), ReadComboTag(MaintenanceWindowRepeatSchedule, 1), MaintenanceWindowWeeklySunday.IsChecked == true, MaintenanceWindowWeeklyMonday.IsChecked == true, MaintenanceWindowWeeklyTuesday.IsChecked == true, MaintenanceWindowWeeklyWednesday.IsChecked == true, MaintenanceWindowWeeklyThursday.IsChecked == true, MaintenanceWindowWeeklyFriday.IsChecked == true, MaintenanceWindowWeeklySaturday.IsChecked == true, ReadComboTag(MaintenanceWindowMonthlySchedule, 1), ReadNumberBox(MaintenanceWindowMonthlyDay, 1), ReadComboTag(MaintenanceWindowMonthlyOccurrence, 1), ReadComboTag(MaintenanceWindowMonthlyDayOfWeek, 1), updateMaintenanceWindowPolicySettings?.SupportedOnCurrentOs ?? false, updateMaintenanceWindowPolicySettings?.SupportText ?? string.Empty);
}
