/*
 * Reloads and clears the error notification list. Both use isLoadingErrorNotifications as a
 * re-entry guard, so a second call made while one is running returns at once. A reload scans the
 * event logs on a worker thread through errorNotificationReader and fills the four status texts. A
 * clear empties the list and stores the current UTC time under ErrorNotificationDatabaseCutoffKey.
 * The finally blocks reset the flag and recompute the button states.
 */
using Microsoft.UI.Xaml;
using System.Globalization;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private async Task RefreshErrorNotificationsAsync()
    {
        if (isLoadingErrorNotifications)
        {
            return;
        }

        isLoadingErrorNotifications = true;
        RefreshErrorNotificationsButton.IsEnabled = false;
        ErrorNotificationsProgress.IsActive = true;
        ErrorNotificationsProgress.Visibility = Visibility.Visible;
        ErrorNotificationsWarningText.Text = "SysDiag is reloading event logs.";

        try
        {
            // The scope is read once at the start; ticking the box during the scan does not affect
            // this run.
            bool scanAll = ShowAllErrorsCheckBox.IsChecked == true;
            ErrorNotificationScanResult result = await Task.Run(
                () => errorNotificationReader.FindErrorsSinceCutoff(scanAll));
            DisplayedErrorNotifications = result.Notifications;

            string scanLabel = scanAll
                ? "Reloaded: all errors from the last 30 days"
                : "Reloaded: new errors since the last SysDiag scan";
            ErrorNotificationsStatusText.Text = FormatLabelValue(
                scanLabel,
                FormatDateTime(result.ScanUntil));
            ErrorNotificationSummaryText.Text = scanAll
                ? $"Showing all {DisplayedErrorNotifications.Count} error(s) from the last 30 days."
                : DisplayedErrorNotifications.Count == 0
                    ? "No new errors since the last SysDiag scan."
                    : $"Showing {DisplayedErrorNotifications.Count} new error(s) since the last SysDiag scan.";
            // Worked case: a FileErrorCount of 2 reports that two files could not be read, and the
            // results from the other files are still shown.
            ErrorNotificationsWarningText.Text = result.FileErrorCount == 0
                ? "No selected event log support files failed to load."
                : $"{result.FileErrorCount} event log file(s) could not be read. Results from the remaining files are shown.";
            ErrorNotificationsResultText.Text = FormatErrorNotificationLoadResult(result);
        }
        catch (Exception exception)
        {
            // A failed reload shows an empty list rather than keeping the previous results.
            DisplayedErrorNotifications = [];
            ErrorNotificationsStatusText.Text = "Reload failed";
            ErrorNotificationSummaryText.Text = "SysDiag could not reload event logs.";
            ErrorNotificationsWarningText.Text = "Event log reload failed.";
            ErrorNotificationsResultText.Text = $"Event log reload failed: {exception.Message}";
        }
        finally
        {
            isLoadingErrorNotifications = false;
            ErrorNotificationsProgress.IsActive = false;
            ErrorNotificationsProgress.Visibility = Visibility.Collapsed;
            UpdateErrorNotificationsActionButtons();
        }
    }

    private async Task ClearErrorNotificationsAsync()
    {
        if (isLoadingErrorNotifications)
        {
            return;
        }

        isLoadingErrorNotifications = true;
        RefreshErrorNotificationsButton.IsEnabled = false;
        ClearErrorNotificationsButton.IsEnabled = false;
        ErrorNotificationsProgress.IsActive = true;
        ErrorNotificationsProgress.Visibility = Visibility.Visible;
        ErrorNotificationsWarningText.Text = "SysDiag is clearing the visible window.";

        try
        {
            // Local time is used for display, while the stored cutoff is UTC in round-trip "O"
            // format; the two clocks are read separately.
            DateTime clearUntil = DateTime.Now;
            // The list is emptied before the cutoff is saved. When saving throws, the list stays
            // empty and only the warning and result texts change.
            DisplayedErrorNotifications = [];
            await settingsStore.SetAsync(ErrorNotificationDatabaseCutoffKey, DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture));
            ErrorNotificationsStatusText.Text = FormatLabelValue("Last cleared", FormatDateTime(clearUntil));
            ErrorNotificationSummaryText.Text = "No new errors since the last clear.";
            ErrorNotificationsWarningText.Text = "No errors found from the last clear onward.";
            ErrorNotificationsResultText.Text = $"Cleared the current window at {FormatDateTime(clearUntil)}. Only newer errors will appear next time.";
        }
        catch (Exception exception)
        {
            ErrorNotificationsWarningText.Text = "Could not clear the error window.";
            ErrorNotificationsResultText.Text = $"Could not clear the error window: {exception.Message}";
        }
        finally
        {
            isLoadingErrorNotifications = false;
            ErrorNotificationsProgress.IsActive = false;
            ErrorNotificationsProgress.Visibility = Visibility.Collapsed;
            UpdateErrorNotificationsActionButtons();
        }
    }

    private static string FormatErrorNotificationLoadResult(ErrorNotificationScanResult result)
    {
        // The order of checks matters: a full scan wins, then a scan that used a committed cutoff
        // or adjacent days reports its window, and the remaining case is described as a new
        // install.
        string scope = result.ScanAll
            ? $"Reloaded all errors from the last {ErrorNotificationReader.HistoryDays} days."
            : result.UsedCommittedCutoff || result.ScannedAdjacentDays
                ? $"Rechecked recent windows with the current log state. Scanned {FormatErrorWindow(result.ScanFrom, result.ScanUntil)}."
                : "New SysDiag install found. Scanned the last retained 30-day best-effort window because no earlier SysDiag scan was kept.";

        // The suffix starts with a space so that it joins the sentence it is appended to.
        string errors = result.FileErrorCount == 0
            ? string.Empty
            : $" {result.FileErrorCount} event log file(s) could not be read.";

        return $"{scope} Checked {result.EventsChecked} driver/Kernel-Power event(s), found {result.Notifications.Count} error alert(s).{errors}";
    }

    private static string FormatErrorWindow(DateTime from, DateTime to)
    {
        return $"{FormatDateTime(from)} to {FormatDateTime(to)}";
    }

    private static string FormatErrorScanAnchorStatus(
        DateTime scanUntil,
        bool usedCommittedCutoff,
        bool scannedAdjacentDays)
    {
        // Uses the same condition as the load result text to decide between a recheck time and the
        // first-install wording.
        if (usedCommittedCutoff || scannedAdjacentDays)
        {
            return FormatLabelValue("Scan", $"rechecked now at {FormatDateTime(scanUntil)}");
        }

        return FormatLabelValue("Last clear", "first install / no clear yet");
    }
}
