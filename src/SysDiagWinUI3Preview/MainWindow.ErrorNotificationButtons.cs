/*
 * Keeps the error notification buttons in step with the load flag and list count, and builds the
 * text copied to the clipboard. The copy starts with the four status texts, then adds a block for
 * each notification with its time range, category, provider and event id, message, repeat count,
 * channel and storage details.
 */
using Microsoft.UI.Xaml;
using System.Text;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private void UpdateErrorNotificationsActionButtons()
    {
        // Refresh only needs no load to be running; clear and copy also need at least one
        // displayed notification.
        bool hasErrorWindow = DisplayedErrorNotifications.Count > 0;
        RefreshErrorNotificationsButton.IsEnabled = !isLoadingErrorNotifications;
        ClearErrorNotificationsButton.IsEnabled = !isLoadingErrorNotifications && hasErrorWindow;
        CopyErrorNotificationsButton.IsEnabled = !isLoadingErrorNotifications && hasErrorWindow;
    }

    private async void RefreshErrorNotificationsButton_OnClick(object sender, RoutedEventArgs e)
    {
        await RefreshErrorNotificationsAsync();
    }

    private async void ClearErrorNotificationsButton_OnClick(object sender, RoutedEventArgs e)
    {
        await ClearErrorNotificationsAsync();
    }

    private void CopyErrorNotificationsButton_OnClick(object sender, RoutedEventArgs e)
    {
        CopyTextToClipboard(BuildErrorNotificationsCopyText());
        ErrorNotificationsWarningText.Text = "Copied current error window and event text to the clipboard.";
        UpdateErrorNotificationsActionButtons();
    }

    private string BuildErrorNotificationsCopyText()
    {
        StringBuilder text = new();
        text.AppendLine("Errors");
        text.AppendLine(ErrorNotificationsWarningText.Text);
        text.AppendLine(ErrorNotificationsStatusText.Text);
        text.AppendLine(ErrorNotificationSummaryText.Text);
        text.AppendLine(ErrorNotificationsResultText.Text);

        foreach (ErrorNotification notification in DisplayedErrorNotifications)
        {
            text.AppendLine();
            // LastSeen falls back to Time, so a notification without LastSeen still gets a range
            // end.
            DateTime? lastSeen = notification.LastSeen ?? notification.Time;
            // A range needs FirstSeen and an end time. For example, with FirstSeen null and Time
            // set, a single time from Time is shown.
            string timeLine = notification.FirstSeen.HasValue && lastSeen.HasValue
                ? $"{FormatDateTime(notification.FirstSeen)} - {FormatDateTime(lastSeen)}"
                : FormatDateTime(notification.FirstSeen ?? notification.Time);
            text.AppendLine($"{timeLine} · {notification.Category} · {notification.Provider} {notification.EventId}");
            text.AppendLine(notification.Message);

            // A count of 1 or less adds no "Repeated" line.
            if (notification.EventCount > 1)
            {
                text.AppendLine($"Repeated: {notification.EventCount} times");
            }

            text.AppendLine($"Channel: {notification.LogName}");
            if (!string.IsNullOrWhiteSpace(notification.RelatedStorageDeviceName))
            {
                text.AppendLine($"Affected device: {notification.RelatedStorageDeviceName}");
            }

            // The disk status line follows the same rule as the storage impact column in the list.
            if (ShouldShowStorageImpactColumn(notification))
            {
                text.AppendLine($"Disk device status: {notification.RelatedStorageStatus}");
            }
        }

        return text.ToString();
    }
}
