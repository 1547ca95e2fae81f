/*
 * Windows Update actions: restart now, reset the current-user policy, refresh selected updates and
 * resume automatic updates. Each action except refresh asks for confirmation with Cancel as the
 * default button. The work runs on a worker thread, and the result is then reported. The affected
 * cards are reloaded after their loaded flags are cleared.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private async void RestartForUpdatesButton_Click(object sender, RoutedEventArgs e)
    {
        ContentDialog confirmDialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Restart this computer now?",
            Content = "Open work will be interrupted. Windows will restart immediately to finish pending updates.",
            PrimaryButtonText = "Restart now",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        ContentDialogResult confirmResult = await confirmDialog.ShowAsync();
        if (confirmResult != ContentDialogResult.Primary)
        {
            return;
        }

        // The restart controller runs on a worker thread, so the UI stays responsive while the
        // restart starts.
        UpdateOperationResult result = await Task.Run(() => new UpdateRestartController().RestartNow());
        // Only a failure is reported; on success nothing more is shown.
        if (!result.Success)
        {
            await ShowUpdateOperationResultAsync("Restart", result);
        }
    }

    private async void ResetUpdateUserPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        ContentDialog confirmDialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset current-user Windows Update policy?",
            Content = "This removes only the current-user Windows Update policy values managed by this card.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        ContentDialogResult confirmResult = await confirmDialog.ShowAsync();
        if (confirmResult != ContentDialogResult.Primary)
        {
            return;
        }

        UpdateOperationResult result = await Task.Run(() => new UpdateUserPolicyConfiguration().Reset());
        // A successful reset shows Success, and a failed one shows Error.
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);

        // Clearing both loaded flags lets the two loads below read the policy and settings again.
        updateUserPolicyLoaded = false;
        updateSettingsLoaded = false;
        await LoadUpdateUserPolicyAsync();
        await LoadAutomaticUpdateSettingsAsync();
    }

    private async Task RefreshSelectedUpdatesAsync()
    {
        // Refresh asks for no confirmation. The busy state is turned off before the result dialog
        // opens.
        SetUpdateOperationBusy(true, "Refreshing selected updates...");
        UpdateOperationResult result = await Task.Run(() => new UpdateService().Update());
        SetUpdateOperationBusy(false);
        await ShowUpdateOperationResultAsync("Update", result);
        // A successful refresh shows Informational rather than Success.
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Informational : InfoBarSeverity.Error);
        await LoadUpdatesAsync();
    }

    private async void ResumeUpdatesButton_Click(object sender, RoutedEventArgs e)
    {
        ContentDialog confirmDialog = new()
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Resume automatic updates?",
            Content = "Windows Update will be allowed to search, download, and install updates again according to the current settings and policy.",
            PrimaryButtonText = "Resume updates",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        ContentDialogResult confirmResult = await confirmDialog.ShowAsync();
        if (confirmResult != ContentDialogResult.Primary)
        {
            return;
        }

        // Same order as refresh: busy state off, then the result dialog, then the status, then the
        // reload of the list and of the automatic-update settings card.
        SetUpdateOperationBusy(true, "Resuming automatic updates...");
        UpdateOperationResult result = await Task.Run(() => new AutomaticUpdateConfiguration().Resume());
        SetUpdateOperationBusy(false);
        await ShowUpdateOperationResultAsync("Resume updates", result);
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        await LoadUpdatesAsync();
        // Only the settings flag is cleared, right before its card reloads; the update list
        // reloads first.
        updateSettingsLoaded = false;
        await LoadAutomaticUpdateSettingsAsync();
    }
}
