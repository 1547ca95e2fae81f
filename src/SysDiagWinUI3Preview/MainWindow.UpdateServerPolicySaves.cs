/*
 * Confirms, saves and then reloads Windows Update settings (the Microsoft Update source,
 * current-user HKCU policy, and WSUS/source/detection policy), and enables or disables the
 * selected startup entry. Each update save reads the controls into a settings object, asks for
 * confirmation in a ContentDialog that defaults to Cancel, and runs the job through Task.Run so
 * the write stays off the UI thread. It then shows the job's result in the update settings status,
 * clears the matching loaded flag and reloads that section. The startup toggle uses
 * isEditingStartup and disabled buttons to block overlapping actions, and restores them in a
 * finally block.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinUpdates;
using SystemServices.Startup;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    #region Windows Update source, user and server policy
    private async void SaveUpdateSourceButton_Click(object sender, RoutedEventArgs e)
    {
        // The toggle state is captured once, so the dialog text, the busy message and the job all
        // use the same value even if the switch changes while the dialog is open.
        bool enabled = MicrosoftUpdateToggle.IsOn;
        var confirm = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = enabled ? "Enable Microsoft Update?" : "Disable Microsoft Update?",
            Content = enabled
                ? "Windows Update will also search for updates for Office and other supported Microsoft products."
                : "Windows itself will continue receiving updates, but other Microsoft products may no longer be included.",
            PrimaryButtonText = enabled ? "Enable" : "Disable",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirm.ShowAsync() != ContentDialogResult.Primary)
        {
            // The switch may already show the unsaved state, so a cancelled change clears the
            // loaded flag and reloads the update sources instead of simply returning.
            updateSourcesLoaded = false;
            await LoadUpdateSourcesAsync();
            return;
        }

        SetUpdateOperationBusy(true, enabled ? "Enabling Microsoft Update..." : "Disabling Microsoft Update...");
        // The job gets the captured bool rather than reading the toggle from the worker thread,
        // where UI controls are not accessible.
        var result = await Task.Run(() => new MicrosoftUpdateSourceJob { enabled = enabled }.Apply());
        SetUpdateOperationBusy(false, null);
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // As in the cancel path, the flag is cleared before reloading, so the switch ends up
        // showing the source state read back after the change.
        updateSourcesLoaded = false;
        await LoadUpdateSourcesAsync();
    }

    private async void SaveUpdateUserPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        // The settings are read before the dialog opens, so edits made while it is showing are not
        // saved.
        var requested = ReadUpdateUserPolicySettings();

        var confirm = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save current-user Windows Update policy?",
            Content = "This writes HKCU policy values for the signed-in Windows account. These can hide or limit Windows Update features for this user only.",
            PrimaryButtonText = "Save user policy",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirm.ShowAsync() != ContentDialogResult.Primary)
            return;

        var result = await Task.Run(() => new UpdateUserPolicyJob { requested = requested }.Apply());
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // Both flags are cleared and both sections reloaded in this order, so the automatic update
        // settings view is refreshed after the HKCU write as well.
        updateUserPolicyLoaded = false;
        updateSettingsLoaded = false;
        await LoadUpdateUserPolicyAsync();
        await LoadAutomaticUpdateSettingsAsync();
    }

    /// <summary>
    /// The arguments are positional, so their order must match the UpdateUserPolicySettings
    /// constructor. The four policy combos fall back to -1 before ToNullablePolicy, while the
    /// access mode combo falls back to 0 and is passed as a plain int.
    /// </summary>
    private UpdateUserPolicySettings ReadUpdateUserPolicySettings() =>
        new UpdateUserPolicySettings(
            ToNullablePolicy(ReadComboTag(UserRemoveWindowsUpdateFeaturesPolicy, -1)),
            ToNullablePolicy(ReadComboTag(UserDisableWindowsUpdateAccessPolicy, -1)),
            ReadComboTag(UserDisableWindowsUpdateAccessMode, 0),
            ToNullablePolicy(ReadComboTag(UserHideInstallUpdatesAndShutdownPolicy, -1)),
            ToNullablePolicy(ReadComboTag(UserDefaultShutdownUpdateOptionPolicy, -1)));

    private async void SaveUpdateServerPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var requested = ReadUpdateServerPolicySettings();

        var confirm = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save WSUS/source policy?",
            Content = "This writes local computer policy values for WSUS, update source selection and detection frequency. Domain or MDM policy can override them.",
            PrimaryButtonText = "Save",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await confirm.ShowAsync() != ContentDialogResult.Primary)
            return;

        var result = await Task.Run(() => new UpdateServerPolicyJob { requested = requested }.Apply());
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateServerPolicyLoaded = false;
        await LoadUpdateServerPolicyAsync();
    }

    /// <summary>
    /// IsChecked is a nullable bool, so comparing it with true treats an indeterminate box as
    /// unchecked. Text fields are trimmed. For the trusted publisher and internet fallback combos,
    /// a negative tag becomes null: tag 0 passes 0, but the -1 fallback passes null. The source
    /// combos fall back to 1, and the detection frequency falls back to 22 hours.
    /// </summary>
    private UpdateServerPolicySettings ReadUpdateServerPolicySettings() =>
        new UpdateServerPolicySettings(
            ConfigureWsusServerPolicy.IsChecked == true,
            WsusServerTextBox.Text.Trim(),
            WsusStatusServerTextBox.Text.Trim(),
            WsusAlternateServerTextBox.Text.Trim(),
            WsusFillEmptyContentUrls.IsChecked == true,
            WsusDoNotEnforceTlsPinning.IsChecked == true,
            ReadComboTag(WsusProxyBehaviorPolicy, 0),
            ConfigureWsusTargetGroupPolicy.IsChecked == true,
            WsusTargetGroupTextBox.Text.Trim(),
            ReadComboTag(WsusTrustedPublisherPolicy, -1) >= 0 ? ReadComboTag(WsusTrustedPublisherPolicy, -1) : null,
            ReadComboTag(WsusInternetFallbackPolicy, -1) >= 0 ? ReadComboTag(WsusInternetFallbackPolicy, -1) : null,
            ConfigureUpdateClassSourcePolicy.IsChecked == true,
            ReadComboTag(FeatureUpdateSourcePolicy, 1),
            ReadComboTag(QualityUpdateSourcePolicy, 1),
            ReadComboTag(DriverUpdateSourcePolicy, 1),
            ReadComboTag(OtherUpdateSourcePolicy, 1),
            ConfigureDetectionFrequencyPolicy.IsChecked == true,
            ReadNumberBox(DetectionFrequencyHours, 22));
    #endregion

    /// <summary>
    /// Returns silently when nothing toggleable is selected or when a startup load or edit is
    /// already running.
    /// </summary>
    private async Task SetSelectedStartupEntryEnabledAsync(bool enabled)
    {
        if (StartupEntryList.SelectedItem is not StartupEntryRow row || !row.CanToggle || isLoadingStartup || isEditingStartup)
            return;

        // Unlike the update policy saves, this dialog makes the action button the default.
        var confirm = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = enabled ? "Enable startup entry?" : "Disable startup entry?",
            Content = $"{row.Name}\n\n" +
                      $"Source: {row.Source}\n" +
                      $"Location: {row.Location}\n\n" +
                      (enabled
                          ? "This allows the item to start with Windows again."
                          : "This keeps the entry but blocks it from starting with Windows."),
            PrimaryButtonText = enabled ? "Enable" : "Disable",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary
        };

        if (await confirm.ShowAsync() != ContentDialogResult.Primary)
            return;

        // The flag is set before the first await, so a second click during the change returns at
        // the guard.
        isEditingStartup = true;
        RefreshStartupButton.IsEnabled = false;
        EnableStartupEntryButton.IsEnabled = false;
        DisableStartupEntryButton.IsEnabled = false;
        CopyStartupCommandButton.IsEnabled = false;
        OpenStartupFileButton.IsEnabled = false;
        StartupProgress.IsActive = true;
        StartupProgress.Visibility = Visibility.Visible;
        SetPageLoading(StartupPage, "Startup", true,
            enabled ? "Enabling startup entry..." : "Disabling startup entry...",
            "Changing Windows startup approval or scheduled task state, then refreshing the startup inventory.",
            AssistantPosePointing);

        try
        {
            // The entry is captured from the row selected before the dialog opened, so a selection
            // change during the operation does not affect it.
            StartupEntryControlResult result = await Task.Run(() => StartupEntryController.SetEnabled(row.Entry, enabled));
            await ShowDiskManagerResultDialogAsync(result.Success ? result.Operation : "Startup action failed", result.Message);
            // The inventory is reloaded only after a successful change; a failed result leaves the
            // list as it was.
            if (result.Success)
                await LoadStartupAsync();
        }
        catch (Exception ex)
        {
            // Exceptions are logged and shown in the same result dialog, and the finally block
            // still restores the page.
            App.LogException("SetSelectedStartupEntryEnabledAsync", ex);
            await ShowDiskManagerResultDialogAsync("Startup action failed", ex.Message);
        }
        finally
        {
            StartupProgress.IsActive = false;
            StartupProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(StartupPage, "Startup", false, "", "", AssistantPosePointing);
            isEditingStartup = false;
            RefreshStartupButton.IsEnabled = true;
            // Only the refresh button is forced back on; the per-entry buttons are left to
            // UpdateStartupActionButtons.
            UpdateStartupActionButtons();
        }
    }
}
