/*
 * Drives the Updates page: it searches Windows Update, fills the available, optional, hidden and
 * installed lists, the history and the service health, and acts on the selected rows.
 * LoadUpdatesAsync builds a WindowsUpdateInfo on a pool thread, and ApplyWindowsUpdateInfo stores
 * its COM update map, items, state and errors in fields and builds one UpdateRow per item.
 * Selection lives on the rows, and each selection change refreshes the summary and
 * UpdateUpdatesActionButtons. That method enables actions only while no search or operation runs.
 * Each action shows the busy overlay, runs a controller on a pool thread and shows its result, and
 * unhide and uninstall then search again.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    // The last search: its COM updates by identity, its agent session and state, and its errors.
    // Download, install, hide and uninstall act on these, so they always match the rows shown.
    private Dictionary<string, object>? pendingUpdates;
    private List<UpdateItem>? updateItems;
    private UpdateAgentState? updateState;
    private List<string>? updateErrors;
    /// <summary>
    /// Parallel to the last search's items: the row at each index was built from the item at that
    /// index.
    /// </summary>
    private List<UpdateRow> updateRows = [];
    private bool hasLoadedUpdates;
    private bool isLoadingUpdates;
    /// <summary>
    /// Set and cleared only through SetUpdateOperationBusy.
    /// </summary>
    private bool isRunningUpdateOperation;
    private bool updateSourcesLoaded;

    /// <summary>
    /// Searches Windows Update and fills the Updates page. The flag, the buttons, the spinners and
    /// the loading overlay are restored in the finally block, whether the search succeeds or fails.
    /// </summary>
    private async Task LoadUpdatesAsync()
    {
        // A click during a running search returns at once instead of starting a second search.
        if (isLoadingUpdates)
            return;

        isLoadingUpdates = true;
        ScanUpdatesButton.IsEnabled = false;
        // Called after the flag is set, so every action button turns off for the duration of the
        // search.
        UpdateUpdatesActionButtons();
        UpdateScanProgress.IsActive = true;
        UpdateScanProgress.Visibility = Visibility.Visible;
        UpdateHistoryProgress.IsActive = true;
        UpdateHistoryProgress.Visibility = Visibility.Visible;
        UpdateStateText.Text = "Searching Windows Update...";
        SetPageLoading(UpdatesPage, "Updates", true, "Searching for Windows updates...", "Asking the Windows Update Agent for available, optional, hidden and installed updates, and reading the update history, services and restart state.", AssistantPoseThinking);

        try
        {
            // The constructor runs the agent search, which can take minutes, on a pool thread.
            var info = await Task.Run(() => new WindowsUpdateInfo());
            ApplyWindowsUpdateInfo(info);
            hasLoadedUpdates = true;
            LastUpdatedText.Text = $"Updates updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            UpdateStateText.Text = $"Windows Update search failed: {ex.Message}";
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Windows Update search failed",
                Content = ex.Message,
                CloseButtonText = "Close"
            };
            // The dialog is awaited inside catch, so the spinners and overlay stay until the user
            // closes it and the finally block runs.
            await dialog.ShowAsync();
        }
        finally
        {
            UpdateScanProgress.IsActive = false;
            UpdateScanProgress.Visibility = Visibility.Collapsed;
            UpdateHistoryProgress.IsActive = false;
            UpdateHistoryProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(UpdatesPage, "Updates", false, "", "", AssistantPoseThinking);
            ScanUpdatesButton.IsEnabled = true;
            // The flag is cleared before recomputing the buttons; otherwise they would be computed
            // as still loading and stay disabled.
            isLoadingUpdates = false;
            UpdateUpdatesActionButtons();
        }
    }

    private void ApplyWindowsUpdateInfo(WindowsUpdateInfo info)
    {
        pendingUpdates = info.Updates;
        updateItems = info.Items;
        updateState = info.State;
        updateErrors = info.Errors;
        // Hidden is tested first, so a hidden update that is downloaded is still muted. Otherwise
        // installed or downloaded rows are healthy and the rest are warnings.
        updateRows = info.Items.Select(item => new UpdateRow(
            item.Identity, item.Title, item.Description, item.Summary, item.UpdateType, item.MaximumDownloadSize,
            item.IsDownloaded, item.IsOptional, item.IsHidden, item.IsInstalled, item.IsUninstallable,
            item.RebootBehavior, item.SupportUrl,
            item.List == UpdateListKind.Hidden ? MutedBrush
            : item.IsInstalled || item.IsDownloaded ? HealthyBrush
            : WarningBrush)).ToList();

        // Must run after updateRows is rebuilt from this same info, since RowsOf pairs rows and
        // items by index.
        List<UpdateRow> available = RowsOf(info, UpdateListKind.Available);
        List<UpdateRow> optional = RowsOf(info, UpdateListKind.Optional);
        List<UpdateRow> hidden = RowsOf(info, UpdateListKind.Hidden);
        List<UpdateRow> installed = RowsOf(info, UpdateListKind.Installed);
        UpdateList.ItemsSource = available;
        OptionalUpdateList.ItemsSource = optional;
        HiddenUpdateList.ItemsSource = hidden;
        InstalledUpdateList.ItemsSource = installed;
        NoUpdatesPanel.Visibility = available.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        NoOptionalUpdatesText.Visibility = optional.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        NoHiddenUpdatesText.Visibility = hidden.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        NoInstalledUpdatesText.Visibility = installed.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        OptionalUpdateCountText.Text = $"{optional.Count} optional";
        RefreshUpdateSelectionSummary();

        UpdateStateText.Text = WindowsUpdateInfo.DescribeState(info.Items);
        UpdateRestartText.Text = info.State.RebootRequired
            ? "A restart is required to finish installing updates."
            : "No restart pending.";
        UpdateErrorText.Text = string.Join(Environment.NewLine, info.Errors);
        UpdateErrorPanel.Visibility = info.Errors.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        LastUpdateSearchText.Text = FormatLabelValue("Last successful search", FormatDateTime(info.State.LastSearchSuccessDate));
        LastUpdateInstallText.Text = FormatLabelValue("Last successful installation", FormatDateTime(info.State.LastInstallationSuccessDate));
        // Anything the history reader does not rate as Critical or Warning is shown healthy.
        UpdateHistoryList.ItemsSource = info.History.Select(entry => new UpdateHistoryRow(
            entry.Date, entry.Title, entry.Operation, entry.Result, entry.HResult, entry.ClientApplicationId,
            UpdateHistoryReader.ResultSeverity(entry.Result) switch
            {
                "Critical" => CriticalBrush,
                "Warning" => WarningBrush,
                _ => HealthyBrush
            })).ToList();
        ApplyUpdateServiceHealth(info.Services);
        ApplyOverviewUpdates();
    }

    /// <summary>
    /// The index-aware Where keeps a row when the item at the same index is in the requested list.
    /// The rows returned are the same instances as in updateRows, so selecting them in a list also
    /// selects them there.
    /// </summary>
    private List<UpdateRow> RowsOf(WindowsUpdateInfo info, UpdateListKind kind) =>
        updateRows.Where((row, index) => info.Items[index].List == kind).ToList();

    private void ApplyUpdateServiceHealth(IReadOnlyList<UpdateServiceStatus> services)
    {
        // A health value other than the three named ones gets the muted brush.
        UpdateServiceHealthList.ItemsSource = services.Select(service => new UpdateServiceHealthRow(
            service.DisplayName, service.Importance, service.Detail, service.StartMode, service.State,
            UpdateServices.Health(service) switch
            {
                "Healthy" => HealthyBrush,
                "Critical" => CriticalBrush,
                "Warning" => WarningBrush,
                _ => MutedBrush
            })).ToList();
    }

    /// <summary>
    /// While busy every update action is off and the page shows the message over a progress ring.
    /// </summary>
    private void SetUpdateOperationBusy(bool busy, string? message = null)
    {
        isRunningUpdateOperation = busy;
        UpdateScanProgress.IsActive = busy;
        UpdateScanProgress.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
        // The detail line is shown only while busy; clearing passes empty texts.
        SetPageLoading(UpdatesPage, "Updates", busy, message ?? "", busy ? "Windows Update can take several minutes for this." : "", AssistantPoseThinking);
        UpdateUpdatesActionButtons();
    }

    private Task ShowUpdateOperationResultAsync(string title, UpdateOperationResult result) =>
        ShowApplicationUpdateResultAsync(title, result);

    private void ShowUpdateSettingsStatus(string message, InfoBarSeverity severity)
    {
        UpdateSettingsStatus.Message = message;
        UpdateSettingsStatus.Severity = severity;
        // Reopens the bar on every call, even if the user closed the previous message.
        UpdateSettingsStatus.IsOpen = true;
    }

    /// <summary>Selected rows that are neither hidden nor installed (the available and optional lists).</summary>
    private List<UpdateRow> GetSelectedVisibleUpdates() =>
        updateRows.Where(update => update.IsSelected && !update.IsHidden && !update.IsInstalled).ToList();

    private void UpdateUpdatesActionButtons()
    {
        bool ready = !isLoadingUpdates && !isRunningUpdateOperation;
        // The three fields stay null until a search has succeeded, so before then only the buttons
        // that need no search are enabled.
        bool searched = ready && pendingUpdates != null && updateState != null && updateErrors != null;
        List<UpdateRow> visible = GetSelectedVisibleUpdates();
        ScanUpdatesButton.IsEnabled = ready;
        // For example, with two selected rows of which one is downloaded, Download is enabled and
        // Install is not, because Install needs every selected row downloaded.
        DownloadUpdatesButton.IsEnabled = searched && visible.Any(update => !update.IsDownloaded);
        InstallUpdatesButton.IsEnabled = searched && visible.Count > 0 && visible.All(update => update.IsDownloaded);
        HideUpdatesButton.IsEnabled = searched && visible.Count > 0;
        HideOptionalUpdatesButton.IsEnabled = searched && visible.Count > 0;
        // Unhide looks only at selected hidden rows that are not installed, the same filter its
        // click handler uses.
        UnhideUpdatesButton.IsEnabled = searched && updateRows.Any(update => update.IsSelected && update.IsHidden && !update.IsInstalled);
        UninstallUpdatesButton.IsEnabled = searched && updateRows.Any(update => update.IsSelected && update.IsInstalled && update.IsUninstallable);
        // These actions do not depend on a search result, only on nothing else running.
        RestartForUpdatesButton.IsEnabled = ready;
        PauseUpdatesToolbarButton.IsEnabled = ready;
        ResumeUpdatesToolbarButton.IsEnabled = ready;
        ResetUpdateComponentsButton.IsEnabled = ready;
        RecheckUpdateServicesButton.IsEnabled = ready;
        RepairUpdateServicesButton.IsEnabled = ready;
        SaveUpdateSourceButton.IsEnabled = ready;
    }

    /// <summary>"2 available" or "2 available, 1 selected (50 MB to download)".</summary>
    private void RefreshUpdateSelectionSummary()
    {
        // Optional rows are excluded, so the count covers rows that are neither hidden, installed
        // nor optional.
        int available = updateRows.Count(update => !update.IsHidden && !update.IsInstalled && !update.IsOptional);
        List<UpdateRow> selected = SelectedUpdates(updateRows).ToList();
        UpdateCountText.Text = selected.Count == 0
            ? $"{available} available"
            : $"{available} available, {selected.Count} selected ({FormatBytes(PendingDownloadBytes(selected))} to download)";
    }

    private async void ScanUpdatesButton_Click(object sender, RoutedEventArgs e)
    {
        await LoadUpdatesAsync();
    }

    private void UpdateSelection_Changed(object sender, RoutedEventArgs e)
    {
        // Only a checkbox bound to an UpdateRow changes a row; any other sender just refreshes the
        // summary and buttons.
        if (sender is CheckBox { DataContext: UpdateRow update } checkBox)
        {
            // An indeterminate checkbox counts as not selected.
            update.IsSelected = checkBox.IsChecked == true;
        }

        RefreshUpdateSelectionSummary();
        UpdateUpdatesActionButtons();
    }

    private void SelectAllUpdatesButton_Click(object sender, RoutedEventArgs e) => SetUpdateListSelection(sender, true);

    private void ClearUpdateSelectionButton_Click(object sender, RoutedEventArgs e) => SetUpdateListSelection(sender, false);

    /// <summary>
    /// Each of the four lists has its own select-all and clear buttons, wired to the same handlers;
    /// the list is the one nearest to the button in the visual tree (all four if none is found).
    /// </summary>
    private void SetUpdateListSelection(object sender, bool selected)
    {
        ListView[] lists = [UpdateList, OptionalUpdateList, HiddenUpdateList, InstalledUpdateList];
        ListView? nearest = null;
        // Walks up from the button. The first ancestor that contains one of the lists ends the
        // walk, so a button in the optional section's panel reaches that panel and selects only
        // OptionalUpdateList.
        for (DependencyObject? ancestor = sender as DependencyObject; ancestor != null && nearest == null; ancestor = VisualTreeHelper.GetParent(ancestor))
        {
            nearest = lists.FirstOrDefault(list => IsInside(list, ancestor));
        }

        // If no ancestor contains a list, the selection applies to all four lists.
        foreach (ListView list in nearest == null ? lists : [nearest])
        {
            // Before the first search a list has no ItemsSource, so the loop sees an empty
            // sequence.
            foreach (UpdateRow update in list.ItemsSource as IEnumerable<UpdateRow> ?? [])
            {
                update.IsSelected = selected;
            }
        }

        RefreshUpdateSelectionSummary();
        UpdateUpdatesActionButtons();
    }

    private static bool IsInside(DependencyObject element, DependencyObject ancestor)
    {
        // Climbs from the element to the root, comparing each parent with the candidate ancestor;
        // the element itself counts as inside.
        for (DependencyObject? current = element; current != null; current = VisualTreeHelper.GetParent(current))
        {
            if (current == ancestor)
                return true;
        }

        return false;
    }

    private async void UpdateDetailsButton_Click(object sender, RoutedEventArgs e)
    {
        // Any sender not bound to an UpdateRow is ignored.
        if ((sender as FrameworkElement)?.DataContext is not UpdateRow update)
            return;

        string details = string.Join(Environment.NewLine, new[]
        {
            update.Description,
            "",
            FormatLabelValue("Summary", update.Summary),
            FormatLabelValue("Type", update.UpdateType),
            FormatLabelValue("Status", update.DownloadStatus),
            FormatLabelValue("Maximum download size", update.SizeText),
            FormatLabelValue("Restart", update.RebootBehavior),
            FormatLabelValue("Support", update.SupportUrl)
        });
        await DialogService.ShowSimpleDialogAsync(this, update.Title, details);
    }

    private async void UnhideUpdatesButton_Click(object sender, RoutedEventArgs e)
    {
        if (pendingUpdates == null)
            return;
        // Uses the same filter as the Unhide button, so the action matches what enabled it.
        List<UpdateRow> selected = updateRows.Where(update => update.IsSelected && update.IsHidden && !update.IsInstalled).ToList();
        if (selected.Count == 0)
            return;

        // Unhiding only offers the updates again, so it needs no confirmation.
        SetUpdateOperationBusy(true, "Unhiding selected updates...");
        // The identities are looked up in the COM update map from the last search; false asks for
        // them to be unhidden.
        var result = await Task.Run(() => new UpdateVisibilityController().SetHidden(pendingUpdates, selected.Select(update => update.Identity), false));
        // Busy is cleared before the result dialog, and the search afterwards refreshes every
        // list's hidden state.
        SetUpdateOperationBusy(false);
        await ShowUpdateOperationResultAsync("Update visibility", result);
        await LoadUpdatesAsync();
    }

    private async void UninstallUpdatesButton_Click(object sender, RoutedEventArgs e)
    {
        if (pendingUpdates == null || updateState == null || updateErrors == null)
            return;
        // Only installed rows that the agent marks uninstallable are sent.
        List<UpdateRow> selected = updateRows.Where(update => update.IsSelected && update.IsInstalled && update.IsUninstallable).ToList();
        if (selected.Count == 0)
            return;

        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = $"Uninstall {selected.Count} {(selected.Count == 1 ? "update" : "updates")}?",
            Content = "Windows Update will remove the selected updates. A restart may be required, and Windows may offer them again.",
            PrimaryButtonText = "Uninstall",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        // Cancel is the default button, so only an explicit Uninstall proceeds.
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
            return;

        SetUpdateOperationBusy(true, "Uninstalling selected updates...");
        var result = await Task.Run(() => new UpdateUninstallJob { owner = this, selected = selected }.Run());
        SetUpdateOperationBusy(false);
        await ShowUpdateOperationResultAsync("Update uninstall", result);
        await LoadUpdatesAsync();
    }

    /// <summary>Schedules the restart at the date and time of the two pickers.</summary>
    private async void ScheduleUpdateRestartButton_Click(object sender, RoutedEventArgs e)
    {
        // The date part of the date picker at midnight plus the time picker's time of day; a time
        // of 22:30 gives that day at 22:30.
        DateTime when = UpdateRestartDate.Date.Date + UpdateRestartTime.Time;
        SetUpdateOperationBusy(true, "Scheduling the restart...");
        var result = await Task.Run(() => new UpdateRestartController().ScheduleRestart(when));
        SetUpdateOperationBusy(false);
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
    }

    private async void CancelUpdateRestartButton_Click(object sender, RoutedEventArgs e)
    {
        SetUpdateOperationBusy(true, "Cancelling the scheduled restart...");
        var result = await Task.Run(() => new UpdateRestartController().CancelRestart());
        SetUpdateOperationBusy(false);
        // A failed cancel is shown as a warning, while a failed schedule above is shown as an
        // error.
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Warning);
    }

    private async void RecheckUpdateServicesButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Busy is set inside try, so the finally block always clears it, even when the check
            // throws.
            SetUpdateOperationBusy(true, "Checking Windows Update services...");
            var services = await Task.Run(CheckUpdateServices);
            ApplyUpdateServiceHealth(services.Services);
            ShowUpdateSettingsStatus("Windows Update services checked.", InfoBarSeverity.Informational);
        }
        catch (Exception ex)
        {
            ShowUpdateSettingsStatus($"Windows Update services: {ex.Message}", InfoBarSeverity.Error);
        }
        finally
        {
            SetUpdateOperationBusy(false);
        }
    }

    /// <summary>The settings tab reads the update sources and the settings cards the first time it is shown.</summary>
    private async void UpdateTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Selecting any other tab does nothing.
        if (UpdateTabs.SelectedItem != UpdateSettingsTab)
            return;
        // The flag is set only after a successful read, so a failure is retried on the next visit
        // to the tab.
        if (!updateSourcesLoaded)
        {
            await LoadUpdateSourcesAsync();
        }

        // Runs on every visit, but each card skips itself once loaded.
        await LoadUpdateSettingsCardsAsync();
    }

    private async Task LoadUpdateSourcesAsync()
    {
        try
        {
            var sources = await Task.Run(() => new UpdateSourceManager().ReadSources());
            UpdateSourceList.ItemsSource = sources.Select(source => new UpdateSourceRow(
                source.Name, source.RegistrationText,
                source.IsDefaultAutomaticUpdatesService ? HealthyBrush : MutedBrush)).ToList();
            // The toggle is on when any registered source is Microsoft Update.
            MicrosoftUpdateToggle.IsOn = sources.Any(source => source.IsMicrosoftUpdate);
            UpdateSourceSummaryText.Text = UpdateSourceManager.Summarize(sources);
            updateSourcesLoaded = true;
        }
        catch (Exception ex)
        {
            UpdateSourceSummaryText.Text = $"Update sources could not be read: {ex.Message}";
        }
    }
}
