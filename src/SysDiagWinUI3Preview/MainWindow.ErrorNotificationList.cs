/*
 * Builds the error list: filters the displayed notifications by the "show all" check box and the
 * category combo box, and turns each one into a card. A card shows a time range, the provider and
 * event id, the message and, for storage, bugcheck, memory or power stability events, drill-down
 * sections. Each drill-down builder parses event details into groups through a diagnostics class
 * and falls back to simpler groupings when parsing yields none. It passes the groups to
 * BuildLazyErrorDrillDownSections with a loading callback and a tile factory. Combo index 0 means
 * every category, and index 4 matches installation/update and storage together.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private void ApplyErrorNotificationFilter()
    {
        // Returns without change when the list control has not been created yet.
        if (ErrorNotificationsList == null)
        {
            return;
        }

        // Each call builds new cards for every matching notification and replaces the whole
        // ItemsSource.
        ErrorNotificationsList.ItemsSource = displayedErrorNotifications
            .Where(ShouldShowErrorNotification)
            .Select(CreateErrorNotificationListItem)
            .ToList();
    }

    private bool ShouldShowErrorNotification(ErrorNotification notification)
    {
        // A ticked "show all" box overrides the combo box filter.
        if (ShowAllErrorsCheckBox.IsChecked == true)
        {
            return true;
        }

        // Index 0, and -1 when nothing is selected, show every notification.
        if (ErrorNotificationFilterComboBox.SelectedIndex <= 0)
        {
            return true;
        }

        ErrorNotificationCategory category = GetErrorFilterCategory();
        bool matches = notification.Category == category;
        // Index 4 discards the single category computed above and accepts either of two categories
        // instead.
        if (ErrorNotificationFilterComboBox.SelectedIndex == 4)
        {
            matches = notification.Category == ErrorNotificationCategory.InstallationOrUpdate ||
                      notification.Category == ErrorNotificationCategory.StorageOrDrive;
        }

        return matches;
    }

    private UIElement CreateErrorNotificationListItem(ErrorNotification notification)
    {
        StackPanel container = new()
        {
            Spacing = 6
        };

        DateTime? lastSeen = notification.LastSeen ?? notification.Time;
        // When both ends fall on the same formatted date, the end uses FormatEventTime instead of
        // FormatDateTime. With no FirstSeen or end time, a single time is shown.
        string timeRange = notification.FirstSeen.HasValue && lastSeen.HasValue
            ? string.Equals(FormatDate(notification.FirstSeen), FormatDate(lastSeen), StringComparison.Ordinal)
                ? $"{FormatDateTime(notification.FirstSeen)} - {FormatEventTime(lastSeen)}"
                : $"{FormatDateTime(notification.FirstSeen)} - {FormatDateTime(lastSeen)}"
            : FormatDateTime(notification.FirstSeen ?? notification.Time);
        // For example, an EventCount of 3 appends ", seen 3 times"; a count of 1 appends nothing.
        string repeatText = notification.EventCount > 1 ? $", seen {notification.EventCount} times" : string.Empty;

        container.Children.Add(new TextBlock
        {
            Text = $"{timeRange} - {notification.Provider} {notification.EventId}{repeatText}: {FormatErrorNotificationMessage(notification.Message)}",
            TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap
        });

        // Each block tests a different category value, so at most one kind of drill-down is added
        // to a card.
        if (notification.Category == ErrorNotificationCategory.StorageOrDrive)
        {
            List<ExpanderItem> storageDrillDown = CreateStorageDrillDownSections(notification);
            if (storageDrillDown.Count > 0)
            {
                container.Children.Add(CreateDrillDownHost(storageDrillDown));
            }
        }

        if (notification.Category == ErrorNotificationCategory.Bugcheck)
        {
            List<ExpanderItem> bugcheckDrillDown = CreateBugcheckDrillDownSections(notification);
            if (bugcheckDrillDown.Count > 0)
            {
                container.Children.Add(CreateDrillDownHost(bugcheckDrillDown));
            }
        }

        if (notification.Category == ErrorNotificationCategory.Memory)
        {
            List<ExpanderItem> memoryDrillDown = CreateMemoryDrillDownSections(notification);
            if (memoryDrillDown.Count > 0)
            {
                container.Children.Add(CreateDrillDownHost(memoryDrillDown));
            }
        }

        if (notification.Category == ErrorNotificationCategory.PowerStability)
        {
            List<ExpanderItem> powerDrillDown = CreatePowerStabilityDrillDownSections(notification);
            if (powerDrillDown.Count > 0)
            {
                container.Children.Add(CreateDrillDownHost(powerDrillDown));
            }
        }

        return new Border
        {
            Padding = new Thickness(12, 10, 12, 10),
            CornerRadius = new CornerRadius(4),
            BorderThickness = new Thickness(1),
            BorderBrush = (Microsoft.UI.Xaml.Media.Brush)Microsoft.UI.Xaml.Application.Current.Resources["CardStrokeColorDefaultBrush"],
            Background = (Microsoft.UI.Xaml.Media.Brush)Microsoft.UI.Xaml.Application.Current.Resources["CardBackgroundFillColorDefaultBrush"],
            Child = container
        };
    }

    private List<ExpanderItem> CreateStorageDrillDownSections(ErrorNotification notification)
    {
        List<EventDetail> eventDetails = GetErrorDrillDownEventDetails(notification);
        // Each event detail is parsed, and only the results that PreserveBlockStorageKind accepts
        // are kept.
        List<StorageErrorEventDetail> storageDetails = eventDetails
            .Select(StorageErrorDiagnostics.ParseEventDetail)
            .Where(PreserveBlockStorageKind)
            .ToList();
        List<StorageDeviceErrorGroup> groups = StorageErrorDiagnostics.CreateDeviceErrorGroups(storageDetails);
        // When no device groups come out of parsing, the raw event details are grouped instead;
        // when that also yields nothing, the card gets no drill-down.
        if (groups.Count == 0)
        {
            List<StorageDeviceErrorGroup> fallbackGroups = CreateFallbackStorageDeviceErrorGroups(eventDetails);
            if (fallbackGroups.Count == 0)
            {
                return [];
            }

            FillStorageSmartGuidance(fallbackGroups);
            // The fallback passes "None" as the unattributed name, whereas the parsed path uses
            // StorageErrorDiagnostics.UnattributedDeviceName.
            return BuildLazyErrorDrillDownSections(
                fallbackGroups,
                "None",
                "device-specific",
                "Storage",
                CreateStorageDeviceLoadingCallback(),
                CreateFallbackStorageDeviceTiles);
        }

        FillStorageSmartGuidance(groups);

        return BuildLazyErrorDrillDownSections(
            groups,
            StorageErrorDiagnostics.UnattributedDeviceName,
            "platform-reported",
            "Storage",
            CreateStorageDeviceLoadingCallback(),
            CreateStorageDeviceTiles);
    }

    private List<ExpanderItem> CreatePowerStabilityDrillDownSections(ErrorNotification notification)
    {
        // Without cached groups there is nothing to match, so no events are read.
        List<PowerStabilityGroup> groups = GetCachedPowerStabilityGroups();
        if (groups.Count == 0)
        {
            return [];
        }

        List<EventDetail> eventDetails = GetErrorDrillDownEventDetails(notification);
        if (eventDetails.Count == 0)
        {
            // Reads at most min(EventCount, MaxDrillDownEvents) events for this provider and event
            // id. For example, with a maximum above 3, an EventCount of 3 reads 3, and a count of
            // 0 reads nothing.
            int limit = Math.Min(notification.EventCount, ErrorNotificationReader.MaxDrillDownEvents);
            if (limit > 0)
            {
                eventDetails = errorNotificationReader.GetEventDetails(
                    notification.Provider,
                    notification.EventId,
                    limit,
                    ShowAllErrorsCheckBox.IsChecked == true);
            }
        }

        // Only groups that match these events get sections; with no match, no drill-down is added.
        List<PowerStabilityGroup> matchingGroups = PowerStabilityDiagnostics.MatchGroups(eventDetails, groups);
        if (matchingGroups.Count == 0)
        {
            return [];
        }

        return BuildLazyErrorDrillDownSections(
            matchingGroups,
            "None",
            "causal context",
            "Stability",
            CreatePowerStabilityLoadingCallback(),
            CreatePowerStabilityTiles);
    }

    private List<ExpanderItem> CreateBugcheckDrillDownSections(ErrorNotification notification)
    {
        List<EventDetail> eventDetails = GetErrorDrillDownEventDetails(notification);

        // Every event detail is parsed, with no filter, unlike the storage path.
        List<BugcheckErrorEventDetail> bugcheckDetails = eventDetails
            .Select(BugcheckErrorDiagnostics.ParseEventDetail)
            .ToList();
        List<BugcheckErrorGroup> groups = BugcheckErrorDiagnostics.CreateBugcheckErrorGroups(bugcheckDetails);
        if (groups.Count == 0)
        {
            // With no parsed groups, the raw details are grouped; when that also gives nothing,
            // there is no drill-down.
            List<BugcheckErrorGroup> fallbackGroups = CreateFallbackBugcheckErrorGroups(eventDetails);
            if (fallbackGroups.Count == 0)
            {
                return [];
            }

            return BuildLazyErrorDrillDownSections(
                fallbackGroups,
                "None",
                "bugcheck-specific",
                "Crash",
                CreateBugcheckGroupLoadingCallback(),
                CreateFallbackBugcheckTiles);
        }

        return BuildLazyErrorDrillDownSections(
            groups,
            "None",
            "bugcheck-specific",
            "Crash",
            CreateBugcheckGroupLoadingCallback(),
            CreateBugcheckTiles);
    }

    private List<ExpanderItem> CreateMemoryDrillDownSections(ErrorNotification notification)
    {
        List<EventDetail> eventDetails = GetErrorDrillDownEventDetails(notification);
        List<MemoryErrorEventDetail> memoryDetails = eventDetails
            .Select(MemoryErrorDiagnostics.ParseEventDetail)
            .ToList();
        List<MemoryErrorGroup> groups = MemoryErrorDiagnostics.CreateMemoryErrorGroups(memoryDetails);

        // The parsed groups win when there are any; otherwise the fallback groups are built from
        // the same event details.
        if (groups.Count > 0)
        {
            return BuildLazyErrorDrillDownSections(
                groups,
                MemoryErrorDiagnostics.UnknownMemoryDeviceName,
                "platform-reported",
                "Memory",
                CreateMemoryGroupLoadingCallback(),
                CreateMemoryTiles);
        }

        List<MemoryErrorGroup> fallbackGroups = CreateFallbackMemoryErrorGroups(eventDetails);
        if (fallbackGroups.Count == 0)
        {
            return [];
        }

        return BuildLazyErrorDrillDownSections(
            fallbackGroups,
            MemoryErrorDiagnostics.UnknownMemoryDeviceName,
            "platform-reported",
            "Memory",
            CreateMemoryGroupLoadingCallback(),
            CreateFallbackMemoryTiles);
    }

    private Microsoft.UI.Xaml.FrameworkElement CreateDrillDownHost(List<ExpanderItem> sections)
    {
        // The host is capped at 175 high with its scroll bar hidden, so longer drill-downs still
        // scroll without a visible bar.
        ScrollView scrollView = new()
        {
            VerticalScrollBarVisibility = ScrollingScrollBarVisibility.Hidden,
            MaxHeight = 175,
            Margin = new Thickness(0, 4, 0, 0)
        };

        scrollView.Content = CreateDrillDownSectionList(sections);

        return scrollView;
    }

    private static Microsoft.UI.Xaml.FrameworkElement CreateDrillDownSectionList(IEnumerable<ExpanderItem> sections)
    {
        StackPanel sectionContainer = new()
        {
            Spacing = 32
        };

        foreach (ExpanderItem section in sections)
        {
            sectionContainer.Children.Add(section);
        }

        return sectionContainer;
    }

    private async void ShowAllErrorsCheckBox_OnClick(object sender, RoutedEventArgs e)
    {
        // The "show all" box changes the scan scope, so it triggers a full reload from the logs,
        // not just a filter pass.
        await RefreshErrorNotificationsAsync();
    }

    private async void ErrorNotificationFilterComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Column visibility is updated before the list is filtered, then the saved crash dump
        // count is refreshed for the new selection.
        UpdateErrorFilterColumnsVisibility();
        ApplyErrorNotificationFilter();
        await RefreshSavedCrashDumpCountAsync();
    }

    private ErrorNotificationCategory? GetVisibleErrorFilterCategory()
    {
        // Returns null for no filter and for the combined index 4, so callers get a category only
        // when it is a single one.
        if (ErrorNotificationFilterComboBox == null || ErrorNotificationFilterComboBox.SelectedIndex <= 0)
        {
            return null;
        }

        return ErrorNotificationFilterComboBox.SelectedIndex == 4
            ? null
            : GetErrorFilterCategory();
    }

    private ErrorNotificationCategory GetErrorFilterCategory()
    {
        ComboBoxItem? selectedItem = ErrorNotificationFilterComboBox.SelectedItem as ComboBoxItem;
        // The item's Tag is preferred over its Content, and each is used only when it is a string.
        // For example, the Tag "Memory" gives Memory, and any unmatched text gives Other.
        string? selectedText = selectedItem?.Tag as string ?? selectedItem?.Content as string;
        return selectedText switch
        {
            "Storage / drive" => ErrorNotificationCategory.StorageOrDrive,
            "Graphics / display" => ErrorNotificationCategory.GraphicsOrDisplay,
            "Crash / bugcheck" => ErrorNotificationCategory.Bugcheck,
            "Memory" => ErrorNotificationCategory.Memory,
            _ => ErrorNotificationCategory.Other
        };
    }

    private void UpdateErrorFilterColumnsVisibility()
    {
        if (ErrorNotificationFilterComboBox == null)
        {
            return;
        }

        int selectedFilterIndex = ErrorNotificationFilterComboBox.SelectedIndex;
        // The columns show only when ShowStorageImpactColumns is on and the index is 1 or 4, or
        // when the index is 0 and at least one displayed notification is a storage one.
        bool showImpactColumns =
            ShowStorageImpactColumns &&
            (selectedFilterIndex == 1 ||
             selectedFilterIndex == 4 ||
             (selectedFilterIndex == 0 &&
              DisplayedErrorNotifications.Any(notification => notification.Category == ErrorNotificationCategory.StorageOrDrive)));
        Visibility impactVisibility = showImpactColumns
            ? Visibility.Visible
            : Visibility.Collapsed;

        StorageStatusHeader.Visibility = impactVisibility;
        StorageStatusRow.Visibility = impactVisibility;
        StorageAffectedDevicesHeader.Visibility = impactVisibility;
        StorageAffectedDevicesRow.Visibility = impactVisibility;
    }
}
