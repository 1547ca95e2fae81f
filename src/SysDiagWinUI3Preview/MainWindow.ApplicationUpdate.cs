/*
 * Checks for, downloads and installs SysDiag updates. A check stores its result in
 * pendingApplicationUpdate together with a timestamp. The download button runs a check when
 * nothing is pending; otherwise it downloads the installer, starts it and exits the app. Both
 * flows disable the update buttons, show ApplicationUpdateProgress, run the service work on
 * Task.Run and restore the buttons in finally. One service instance serves the whole window.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Win32;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private readonly SysDiagCatalogAutoUpdateService catalogAutoUpdateService = new();
    /// <summary>
    /// Non-null only when the last completed check found an update; the download path reads it, and
    /// a check that throws clears it.
    /// </summary>
    private SysDiagCatalogAutoUpdateService.CheckResult? pendingApplicationUpdate;
    /// <summary>
    /// Time of the last check, whether or not it found an update; shown in the check button's
    /// tooltip.
    /// </summary>
    private DateTime? pendingApplicationUpdateCheckTimestamp;

    private async void CheckForUpdatesButton_OnClick(object sender, RoutedEventArgs e)
    {
        // The "button" source marks a manual check, which always opens the result info bar.
        await CheckForApplicationUpdatesAsync("button");
    }

    private async void DownloadApplicationUpdateButton_OnClick(object sender, RoutedEventArgs e)
    {
        await DownloadPendingApplicationUpdateOrCheckAsync();
    }

    private async Task DownloadPendingApplicationUpdateOrCheckAsync()
    {
        // With nothing pending, the download button acts as a check button, so the user sees a
        // check result rather than the "Check first" dialog.
        if (pendingApplicationUpdate == null)
        {
            await CheckForApplicationUpdatesAsync("button");
            return;
        }

        await DownloadAndInstallApplicationUpdateAsync();
    }

    private async Task DownloadAndInstallApplicationUpdateAsync()
    {
        // Reached only by callers that skip the null check in
        // DownloadPendingApplicationUpdateOrCheckAsync.
        if (pendingApplicationUpdate == null)
        {
            await DialogService.ShowSimpleDialogAsync(
                this,
                "Check first",
                "Check for a SysDiag update before trying to download and install it.");
            return;
        }

        // The buttons stay disabled through both the download and the install; the finally block
        // re-enables them.
        DownloadApplicationUpdateButton.IsEnabled = false;
        CheckForUpdatesButton.IsEnabled = false;
        ScanUpdatesButton.IsEnabled = false;
        ApplicationUpdateProgress.IsActive = true;
        ApplicationUpdateProgress.Visibility = Visibility.Visible;
        ApplicationUpdateWarningText.Text = $"Downloading SysDiag {pendingApplicationUpdate.AvailableVersion}...";
        ApplicationUpdateResultText.Text = ApplicationUpdateWarningText.Text;

        try
        {
            SysDiagCatalogAutoUpdateService.DownloadInstallerResult result;
            // Leaving the using block disposes the progress window, which closes it, even when
            // DownloadInstaller throws. Progress was created on the UI thread, so reports sent
            // from the worker thread update the bar there.
            using (DownloadProgressWindow progressWindow = CreateDownloadProgressWindow(
                "Downloading SysDiag update",
                $"Downloading SysDiag {pendingApplicationUpdate.AvailableVersion}..."))
            {
                result = await Task.Run(() => catalogAutoUpdateService.DownloadInstaller(pendingApplicationUpdate, null, progressWindow.Progress));
            }

            if (!result.Success)
            {
                await ShowApplicationUpdateResultAsync("Download", result);
                return;
            }

            // A download that does not need a restart shows its result dialog before the install
            // starts. When RestartRequired is true, the code goes straight to the install with no
            // dialog.
            if (!result.RestartRequired)
            {
                await ShowApplicationUpdateResultAsync("Download", result);
            }

            UpdateOperationResult installResult;
            using (DownloadProgressWindow progressWindow = CreateModifyProgressWindow(
                "Installing SysDiag update",
                $"Installing SysDiag {pendingApplicationUpdate.AvailableVersion}. SysDiag will close automatically when the installer takes over."))
            {
                installResult = await Task.Run(() => SysDiagCatalogAutoUpdateService.StartInstallerAndPrepareApplicationExit(pendingApplicationUpdate, progressWindow.Progress));
            }

            // On success the app exits after the dialog is closed, and the return skips the
            // Install result dialog.
            if (installResult.Success)
            {
                await DialogService.ShowSimpleDialogAsync(
                    this,
                    "Installer running",
                    "SysDiag will close while the installer updates the application.");
                Application.Current.Exit();
                return;
            }

            await ShowApplicationUpdateResultAsync("Install", installResult);
        }
        catch (Exception exception)
        {
            // Any exception from either phase ends up here. pendingApplicationUpdate stays set, so
            // the download button retries the same update.
            ApplicationUpdateWarningText.Text = "SysDiag update failed.";
            ApplicationUpdateResultText.Text = $"SysDiag update failed: {exception.Message}";
            await DialogService.ShowSimpleDialogAsync(this, "SysDiag update failed", exception.Message);
        }
        finally
        {
            ApplicationUpdateProgress.IsActive = false;
            ApplicationUpdateProgress.Visibility = Visibility.Collapsed;
            EnableCommonActionButtons();
            RefreshApplicationUpdateActionButtons();
            UpdateUpdatesActionButtons();
        }
    }

    private async Task CheckForApplicationUpdatesAsync(string source)
    {
        // The comparison ignores case. Any source other than "button" counts as an automatic check
        // and gets the quieter wording and info bar rules.
        bool manual = string.Equals(source, "button", StringComparison.OrdinalIgnoreCase);
        CheckForUpdatesButton.IsEnabled = false;
        DownloadApplicationUpdateButton.IsEnabled = false;
        ApplicationUpdateProgress.IsActive = true;
        ApplicationUpdateProgress.Visibility = Visibility.Visible;
        ApplicationUpdateWarningText.Text = manual
            ? "Checking for SysDiag updates..."
            : "SysDiag checked for startup updates.";

        try
        {
            SysDiagCatalogAutoUpdateService.CheckResult result = await Task.Run(catalogAutoUpdateService.CheckForUpdates);
            CommitApplicationUpdateCheck(result);
            ApplicationUpdateResultText.Text = result.Message;
            // Maps the result to a message. For example, UpdateAvailable gives "Update available:
            // name version" with Warning severity, a Success without an update gives
            // Informational, and anything else gives Error.
            ApplicationUpdateWarningText.Text = result.UpdateAvailable
                ? $"Update available: {result.Manifest!.ApplicationName} {result.Manifest.Version}."
                : result.Success
                    ? "No updates available right now."
                    : "SysDiag could not check SysDiag updates.";
            ApplicationUpdateResultInfoBar.Severity = result.UpdateAvailable
                ? InfoBarSeverity.Warning
                : result.Success ? InfoBarSeverity.Informational : InfoBarSeverity.Error;
            // For automatic checks, the bar opens only when an update was found or the check
            // failed; a quiet success stays hidden.
            ApplicationUpdateResultInfoBar.IsOpen = manual || result.UpdateAvailable || !result.Success;
        }
        catch (Exception exception)
        {
            // Clearing the pending update makes the next download click run a fresh check.
            pendingApplicationUpdate = null;
            pendingApplicationUpdateCheckTimestamp = null;
            ApplicationUpdateWarningText.Text = "SysDiag update check failed.";
            ApplicationUpdateResultText.Text = $"SysDiag update check failed: {exception.Message}";
            ApplicationUpdateResultInfoBar.Severity = InfoBarSeverity.Error;
            // A check that throws opens the error bar only when it was manual; an automatic check
            // records the failure only in the texts.
            ApplicationUpdateResultInfoBar.IsOpen = manual;
        }
        finally
        {
            ApplicationUpdateProgress.IsActive = false;
            ApplicationUpdateProgress.Visibility = Visibility.Collapsed;
            EnableCommonActionButtons();
            RefreshApplicationUpdateActionButtons();
            UpdateUpdatesActionButtons();
        }
    }

    /// <summary>
    /// Keeps the checked update as pending only when it is newer; the check time is kept either way.
    /// </summary>
    private void CommitApplicationUpdateCheck(SysDiagCatalogAutoUpdateService.CheckResult result)
    {
        pendingApplicationUpdate = result.UpdateAvailable ? result : null;
        pendingApplicationUpdateCheckTimestamp = DateTime.Now;
    }

    /// <summary>
    /// Both buttons are on when no update job runs; the check button tells when the last check ran.
    /// </summary>
    private void RefreshApplicationUpdateActionButtons()
    {
        CheckForUpdatesButton.IsEnabled = true;
        DownloadApplicationUpdateButton.IsEnabled = true;
        // A null tooltip removes it, so no tooltip shows until a check has completed.
        ToolTipService.SetToolTip(CheckForUpdatesButton, pendingApplicationUpdateCheckTimestamp is null ? null : $"Last checked {FormatDateTime(pendingApplicationUpdateCheckTimestamp)}");
    }
}
