using System.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SystemServices.Events;
using WinRT.Interop;
using WinUpdates;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The Events page: recent critical, error and warning events of the System and Application logs,
/// their filters, details, copy and export; the error notifications below them load with it.
/// </summary>
public sealed partial class MainWindow : Window
{
    /// <summary>
    /// One event of the Events list (the Overview's recent events can show the same rows).
    /// </summary>
    public sealed record EventRow(EventDetail Event)
    {
        public string Level => Event.Level;

        public string Provider => Event.Provider;

        public int Id => Event.EventId;

        public string Message => Event.Message;

        public string Header => $"{Level} · {Provider} · Event {Id} · {FormatDateTime(Event.Time)}";
    }

    private List<EventRow> eventRows = [];
    private bool hasLoadedEvents;
    private bool isLoadingEvents;

    /// <summary>
    /// Reads the events on a worker thread and applies them, then scans for error notifications.
    /// </summary>
    private async Task LoadEventsAsync()
    {
        // Load calls only run and resume on the UI thread, so this flag is enough to drop a second
        // click or call while a read is still running.
        if (isLoadingEvents)
            return;

        isLoadingEvents = true;
        RefreshEventsButton.IsEnabled = false;
        ExportEventsButton.IsEnabled = false;
        CopyEventButton.IsEnabled = false;
        EventProgress.IsActive = true;
        EventProgress.Visibility = Visibility.Visible;
        SetPageLoading(EventsPage, "Events", true, "Reading event logs...", "Reading the critical, error and warning events of the System and Application logs.", AssistantPoseThinking);

        try
        {
            // The constructor does the log reading, so it runs on a worker thread to keep the
            // window responsive.
            RecentEventsInfo info = await Task.Run(() => new RecentEventsInfo());
            ApplyRecentEvents(info);
            hasLoadedEvents = true;
            LastUpdatedText.Text = $"Events updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            EventDetailTitle.Text = "Event logs could not be read";
            EventDetailMessage.Text = ex.Message;
            await ShowSimpleDialogAsync("Event log read failed", ex.Message);
        }
        finally
        {
            EventProgress.IsActive = false;
            EventProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(EventsPage, "Events", false, "", "", AssistantPoseThinking);
            RefreshEventsButton.IsEnabled = true;
            // Export follows the filtered list, not the loaded total, and Copy stays enabled only
            // if a row is still selected.
            ExportEventsButton.IsEnabled = EventList.Items.Count > 0;
            CopyEventButton.IsEnabled = EventList.SelectedItem is EventRow;
            isLoadingEvents = false;
        }

        // This runs after the finally block, so notifications are scanned even when the read
        // failed, and only after any failure dialog has closed.
        await RefreshErrorNotificationsAsync();
    }

    private void ApplyRecentEvents(RecentEventsInfo info)
    {
        eventRows = info.Events.Select(e => new EventRow(e)).ToList();
        EventCriticalBadge.Text = $"{info.CriticalCount} critical · {info.ErrorCount} errors";
        EventCriticalBadge.Foreground = info.CriticalCount + info.ErrorCount > 0 ? CriticalBrush : HealthyBrush;
        EventWarningBadge.Text = $"{info.WarningCount} warnings";
        EventWarningBadge.Foreground = info.WarningCount > 0 ? WarningBrush : HealthyBrush;
        // Filtering falls back to "All severities" when nothing is selected, so selecting the
        // first entry keeps the combo box in step with that.
        if (EventSeverityFilter.SelectedIndex < 0)
            EventSeverityFilter.SelectedIndex = 0;
        ApplyEventFilter();
        // The title counts every loaded row, not just the ones the current filter shows.
        EventDetailTitle.Text = eventRows.Count == 0 ? $"No critical, error or warning events in the last {RecentEventsInfo.LookbackDays} days" : "No event selected";
        EventDetailMeta.Text = info.Warnings.Count > 0
            ? string.Join(" ", info.Warnings)
            : $"{eventRows.Count} events of the System and Application logs, last {RecentEventsInfo.LookbackDays} days.";
        EventDetailMessage.Text = "Select an event to see its details.";
    }

    private void ApplyEventFilter()
    {
        EventFilter filter = new()
        {
            severity = (EventSeverityFilter.SelectedItem as ComboBoxItem)?.Content as string ?? "All severities",
            search = EventSearchBox.Text.Trim()
        };
        // The list gets a new List<EventRow> each time, and the export reads that list back as its
        // source.
        List<EventRow> visible = eventRows.Where(filter.Matches).ToList();
        EventList.ItemsSource = visible;
        ExportEventsButton.IsEnabled = visible.Count > 0;
    }

    private async void RefreshEventsButton_Click(object sender, RoutedEventArgs e)
    {
        await LoadEventsAsync();
    }

    /// <summary>
    /// Severity and search apply to the loaded rows; before the first load there is nothing to
    /// filter.
    /// </summary>
    private void EventFilter_Changed(object sender, object e)
    {
        if (hasLoadedEvents)
            ApplyEventFilter();
    }

    private void EventList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        EventRow? row = EventList.SelectedItem as EventRow;
        CopyEventButton.IsEnabled = row is not null;
        if (row is null)
            return;

        EventDetailTitle.Text = $"{row.Provider} · Event {row.Id}";
        EventDetailMeta.Text = $"{row.Level} · {row.Event.LogName} log · {FormatDateTime(row.Event.Time)}";
        EventDetailMessage.Text = row.Message.Length > 0 ? row.Message : "No description available.";
    }

    private void CopyEventButton_Click(object sender, RoutedEventArgs e)
    {
        if (EventList.SelectedItem is EventRow row)
            CopyTextToClipboard(RecentEventsInfo.BuildText(row.Event));
    }

    /// <summary>
    /// Writes the rows the list shows (after the filters) as CSV.
    /// </summary>
    private async void ExportEventsButton_Click(object sender, RoutedEventArgs e)
    {
        // Any ItemsSource other than the List<EventRow> set by ApplyEventFilter counts as empty,
        // and the export then does nothing.
        List<EventRow> rows = EventList.ItemsSource as List<EventRow> ?? [];
        if (rows.Count == 0)
            return;

        try
        {
            string? path = NativeSaveFileDialog.Show(WindowNative.GetWindowHandle(this), "Export events", "events.csv");
            // A null path ends the export without a message.
            if (path is null)
                return;

            // The encoding writes a UTF-8 byte order mark, so spreadsheet programs opening the CSV
            // read non-ASCII messages as UTF-8.
            await File.WriteAllTextAsync(path, RecentEventsInfo.BuildCsv(rows.Select(row => row.Event)), new UTF8Encoding(true));
            await ShowSimpleDialogAsync("Events exported", $"{rows.Count} events were written to {path}");
        }
        catch (Exception ex)
        {
            await ShowSimpleDialogAsync("Unable to export events", ex.Message);
        }
    }
}
