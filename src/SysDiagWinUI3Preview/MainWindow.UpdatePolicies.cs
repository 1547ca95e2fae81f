/*
 * Loads and edits the Windows Update policy cards on the Updates settings tab.
 * LoadUpdateSettingsCardsAsync reads each card in turn through LoadPolicyCardAsync, which runs a
 * configuration reader on a pool thread and hands its record to a fill callback. A card's loaded
 * flag is set only on success, so a card is read once until its flag is reset. Fill callbacks push
 * record properties into controls, mostly by name through ShowSettings, and then call the card's
 * change handler. That handler enables the dependent controls and rebuilds the summary, and small
 * helpers at the end convert combo tags, numbers, dates and times.
 */
using System.Globalization;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    // Each settings card reads its policy once, when the settings tab is first shown; a save or
    // reset clears its flag and loads it again.
    private bool updateSettingsLoaded;
    private bool updatePolicyLoaded;
    private bool updateUserPolicyLoaded;
    private bool updateServerPolicyLoaded;
    private bool updateExperiencePolicyLoaded;
    private bool updateRestartNotificationPolicyLoaded;
    private bool updateEngagedRestartPolicyLoaded;
    private bool updateAutoRestartDeadlinePolicyLoaded;
    private bool updateMaintenanceSchedulerPolicyLoaded;
    private bool updateMaintenanceWindowPolicyLoaded;
    private bool deliveryOptimizationLoaded;
    /// <summary>
    /// Set by the maintenance window card's fill callback to the record last read.
    /// </summary>
    private UpdateMaintenanceWindowPolicySettings? updateMaintenanceWindowPolicySettings;

    /// <summary>
    /// The cards are awaited one after another, so a slow read delays the rest. Each loader returns
    /// at once when its flag is set, so calling this on every visit to the tab reads only cards
    /// that are not yet loaded or that failed.
    /// </summary>
    private async Task LoadUpdateSettingsCardsAsync()
    {
        await LoadAutomaticUpdateSettingsAsync();
        await LoadUpdatePolicyAsync();
        await LoadUpdateRestartNotificationPolicyAsync();
        await LoadUpdateEngagedRestartPolicyAsync();
        await LoadUpdateAutoRestartDeadlinePolicyAsync();
        await LoadUpdateMaintenanceWindowPolicyAsync();
        await LoadUpdateMaintenanceSchedulerPolicyAsync();
        await LoadDeliveryOptimizationAsync();
        await LoadUpdateServerPolicyAsync();
        await LoadUpdateUserPolicyAsync();
        await LoadUpdateExperiencePolicyAsync();
    }

    /// <summary>
    /// Reads a card off the UI thread and fills it; a failure is shown in the card's summary (or
    /// the status bar) and leaves the card unloaded, so the next visit tries again.
    /// </summary>
    private async Task<bool> LoadPolicyCardAsync<T>(Func<T> read, Action<T> fill, TextBlock? summary, string card)
    {
        try
        {
            // The read runs on a pool thread. After the await, fill runs back on the UI thread,
            // where controls may be touched. An exception thrown by fill is caught as well and
            // also leaves the card unloaded.
            fill(await Task.Run(read));
            return true;
        }
        catch (Exception ex)
        {
            string text = $"{card} could not be read: {ex.Message}";
            if (summary != null)
                summary.Text = text;
            else
                ShowUpdateSettingsStatus(text, InfoBarSeverity.Error);
            return false;
        }
    }

    private async Task LoadAutomaticUpdateSettingsAsync()
    {
        if (!updateSettingsLoaded)
            updateSettingsLoaded = await LoadPolicyCardAsync(new AutomaticUpdateConfiguration().ReadSettings, settings =>
            {
                // A null level selects the item tagged -1. When no item has the tag, the combo box
                // is left with no selection.
                SelectComboTag(AutomaticUpdateLevel, settings.NotificationLevel);
                IncludeRecommendedUpdates.IsChecked = settings.IncludeRecommendedUpdates;
                FeaturedUpdatesEnabled.IsChecked = settings.FeaturedUpdatesEnabled;
                NonAdministratorsElevated.IsChecked = settings.NonAdministratorsElevated;
                // A read-only configuration disables Save; the controls still show the values.
                SaveUpdateSettingsButton.IsEnabled = !settings.ReadOnly;
                UpdatePolicyStateText.Text = settings.StateText;
            }, UpdatePolicyStateText, "Automatic update settings");
    }

    private async void SaveUpdateSettingsButton_Click(object sender, RoutedEventArgs e)
    {
        // With no tagged item selected, the level falls back to 3. An unchecked or indeterminate
        // box counts as false.
        var requested = new AutomaticUpdateSettings(ReadComboTag(AutomaticUpdateLevel, 3), IncludeRecommendedUpdates.IsChecked == true,
            FeaturedUpdatesEnabled.IsChecked == true, NonAdministratorsElevated.IsChecked == true, false);
        var confirm = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Save automatic update settings?",
            Content = "This changes the Windows Update Agent's automatic update settings for every user of this PC.",
            PrimaryButtonText = "Save",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };
        // Any outcome other than the Save button, such as Cancel or Escape, returns before
        // anything is written.
        if (await confirm.ShowAsync() != ContentDialogResult.Primary)
            return;

        var result = await Task.Run(() => new AutomaticUpdateConfiguration().ApplySettings(requested));
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        // The flag is cleared whether or not the save succeeded, so the reload shows what the
        // agent actually holds.
        updateSettingsLoaded = false;
        await LoadAutomaticUpdateSettingsAsync();
    }

    private async Task LoadUpdatePolicyAsync()
    {
        if (updatePolicyLoaded)
            return;
        // A null summary means a read failure goes to the settings status bar rather than into the
        // card.
        updatePolicyLoaded = await LoadPolicyCardAsync(new UpdatePolicyConfiguration().Load, s =>
        {
            ShowSettings(s);
            ConfigureUpdateActiveHours.IsChecked = s.ConfigureActiveHours;
            UpdateActiveHoursStart.Value = s.ActiveHoursStart;
            UpdateActiveHoursEnd.Value = s.ActiveHoursEnd;
            // The switch is on exactly when the record has a maximum range; the deferral switches
            // below follow the same rule.
            ConfigureActiveHoursMaxRange.IsChecked = s.ActiveHoursMaxRange != null;
            TargetUpdateProductVersion.Text = s.TargetProductVersion;
            TargetUpdateReleaseVersion.Text = s.TargetReleaseVersion;
            // SetDate returns false for a missing or malformed date, so the switch stays off and
            // the picker keeps its old date.
            ConfigureQualityPauseStart.IsChecked = SetDate(QualityPauseStartDate, s.QualityPauseStartDate);
            ConfigureFeaturePauseStart.IsChecked = SetDate(FeaturePauseStartDate, s.FeaturePauseStartDate);
            ConfigureQualityDeferral.IsChecked = s.QualityDeferralDays != null;
            ConfigureFeatureDeferral.IsChecked = s.FeatureDeferralDays != null;
            // Runs after every control is filled, so the enabled states match the loaded values
            // rather than whatever the controls held before.
            RefreshUpdatePolicyCard();
        }, null, "Windows Update policy");
    }

    private void UpdatePolicyControl_Changed(object sender, RoutedEventArgs e) => RefreshUpdatePolicyCard();

    private void UpdatePolicySelection_Changed(object sender, SelectionChangedEventArgs e) => RefreshUpdatePolicyCard();

    /// <summary>
    /// Each value is editable only while its switch is on: the branch readiness level with preview
    /// builds enabled (2), the install schedule with automatic update option 4, and the single
    /// weeks only without "every week".
    /// </summary>
    private void RefreshUpdatePolicyCard()
    {
        // The fallback of -1 means that with no selection neither the schedule nor the branch
        // readiness condition can match.
        bool schedule = ReadComboTag(AutomaticUpdatePolicy, -1) == 4;
        Enable(ConfigureUpdateActiveHours.IsChecked == true, UpdateActiveHoursStart, UpdateActiveHoursEnd);
        Enable(ConfigureActiveHoursMaxRange.IsChecked == true, ActiveHoursMaxRangePolicy);
        Enable(ConfigureQualityPauseStart.IsChecked == true, QualityPauseStartDate);
        Enable(ConfigureFeaturePauseStart.IsChecked == true, FeaturePauseStartDate);
        Enable(ConfigureQualityDeferral.IsChecked == true, QualityDeferralDays);
        Enable(ConfigureFeatureDeferral.IsChecked == true, FeatureDeferralDays);
        Enable(ConfigureQualityDeadline.IsChecked == true, QualityDeadlineDays, QualityDeadlineGraceDays, QualityDeadlineNoAutoReboot);
        Enable(ConfigureFeatureDeadline.IsChecked == true, FeatureDeadlineDays, FeatureDeadlineGraceDays, FeatureDeadlineNoAutoReboot);
        Enable(ConfigureTargetRelease.IsChecked == true, TargetUpdateProductVersion, TargetUpdateReleaseVersion);
        Enable(ReadComboTag(PreviewBuildsPolicy, -1) == 2, BranchReadinessLevelPolicy);
        Enable(schedule, ScheduledInstallDayPolicy, ScheduledInstallTimePolicy, ScheduledInstallEveryWeekPolicy);
        // For example, with option 4 selected and every week unchecked, the four single-week boxes
        // are enabled; checking every week disables them again.
        Enable(schedule && ScheduledInstallEveryWeekPolicy.IsChecked != true, ScheduledInstallFirstWeekPolicy,
            ScheduledInstallSecondWeekPolicy, ScheduledInstallThirdWeekPolicy, ScheduledInstallFourthWeekPolicy);
    }

    private async Task LoadUpdateRestartNotificationPolicyAsync()
    {
        if (updateRestartNotificationPolicyLoaded)
            return;
        updateRestartNotificationPolicyLoaded = await LoadPolicyCardAsync(new UpdateRestartNotificationPolicyConfiguration().Load, s =>
        {
            ShowSettings(s);
            // The handler is called directly with a null argument; it reads only controls, so
            // neither argument is used.
            UpdateRestartNotificationPolicyControl_Changed(this, null!);
        }, RestartNotificationPolicySummaryText, "Restart notification policy");
    }

    private void UpdateRestartNotificationPolicyControl_Changed(object sender, object e)
    {
        Enable(ReadComboTag(AlwaysAutoRebootPolicy, -1) == 1, AlwaysAutoRebootMinutes);
        Enable(ReadComboTag(RebootRelaunchPolicy, -1) == 1, RebootRelaunchMinutes);
        Enable(ReadComboTag(RebootWarningPolicy, -1) == 1, RebootWarningMinutes);
        Enable(ReadComboTag(RescheduleWaitPolicy, -1) == 1, RescheduleWaitMinutes);
        Enable(ConfigureRestartWarningSchedule.IsChecked == true, ScheduleRestartWarningHours, ScheduleImminentRestartWarningMinutes);
        // The summary is built from the current control values, not from the loaded record, so it
        // reflects unsaved edits.
        RestartNotificationPolicySummaryText.Text = new UpdateRestartNotificationPolicyConfiguration().Summarize(ReadRestartNotificationPolicySettings());
    }

    private async Task LoadUpdateEngagedRestartPolicyAsync()
    {
        if (updateEngagedRestartPolicyLoaded)
            return;
        updateEngagedRestartPolicyLoaded = await LoadPolicyCardAsync(new UpdateEngagedRestartPolicyConfiguration().Load, s =>
        {
            SelectComboTag(EngagedRestartPolicy, s.EngagedRestartPolicy);
            QualityEngagedTransitionDays.Value = s.QualityTransitionDays;
            QualityEngagedSnoozeDays.Value = s.QualitySnoozeDays;
            QualityEngagedDeadlineDays.Value = s.QualityDeadlineDays;
            FeatureEngagedTransitionDays.Value = s.FeatureTransitionDays;
            FeatureEngagedSnoozeDays.Value = s.FeatureSnoozeDays;
            FeatureEngagedDeadlineDays.Value = s.FeatureDeadlineDays;
            UpdateEngagedRestartPolicyControl_Changed(this, null!);
        }, EngagedRestartPolicySummaryText, "Engaged restart policy");
    }

    private void UpdateEngagedRestartPolicyControl_Changed(object sender, SelectionChangedEventArgs e)
    {
        // Tag 1 on the engaged restart combo unlocks all six day boxes; any other tag, or no
        // selection, locks them together.
        Enable(ReadComboTag(EngagedRestartPolicy, -1) == 1, QualityEngagedTransitionDays, QualityEngagedSnoozeDays, QualityEngagedDeadlineDays,
            FeatureEngagedTransitionDays, FeatureEngagedSnoozeDays, FeatureEngagedDeadlineDays);
        EngagedRestartPolicySummaryText.Text = new UpdateEngagedRestartPolicyConfiguration().Summarize(ReadEngagedRestartPolicySettings());
    }

    private async Task LoadUpdateAutoRestartDeadlinePolicyAsync()
    {
        if (updateAutoRestartDeadlinePolicyLoaded)
            return;
        updateAutoRestartDeadlinePolicyLoaded = await LoadPolicyCardAsync(new UpdateAutoRestartDeadlinePolicyConfiguration().Load, s =>
        {
            // The prefix makes ShowSettings try AutoRestartQualityDeadlineDays before
            // QualityDeadlineDays, keeping these values out of the update policy card's controls
            // of the same name.
            ShowSettings(s, "AutoRestart");
            UpdateAutoRestartDeadlinePolicyControl_Changed(this, null!);
        }, AutoRestartDeadlinePolicySummaryText, "Auto-restart deadline policy");
    }

    private void UpdateAutoRestartDeadlinePolicyControl_Changed(object sender, SelectionChangedEventArgs e)
    {
        Enable(ReadComboTag(AutoRestartDeadlinePolicy, -1) == 1, AutoRestartQualityDeadlineDays, AutoRestartFeatureDeadlineDays);
        AutoRestartDeadlinePolicySummaryText.Text = new UpdateAutoRestartDeadlinePolicyConfiguration().Summarize(ReadAutoRestartDeadlinePolicySettings());
    }

    private async Task LoadUpdateMaintenanceWindowPolicyAsync()
    {
        if (updateMaintenanceWindowPolicyLoaded)
            return;
        updateMaintenanceWindowPolicyLoaded = await LoadPolicyCardAsync(new UpdateMaintenanceWindowPolicyConfiguration().Load, s =>
        {
            // Kept in a field before the controls are touched.
            updateMaintenanceWindowPolicySettings = s;
            ShowSettings(s, "MaintenanceWindow");
            // The switch and the toggle are set explicitly after ShowSettings, so these two values
            // come from the record's properties.
            ConfigureMaintenanceWindowPolicy.IsChecked = s.ConfigurePolicy;
            MaintenanceWindowEnabledSwitch.IsOn = s.Enabled;
            UpdateMaintenanceWindowPolicyControl_Changed(this, null!);
        }, MaintenanceWindowSummaryText, "Maintenance window policy");
    }

    /// <summary>
    /// Adapts the selection-changed signature so combo boxes share the same handler as the other
    /// controls.
    /// </summary>
    private void UpdateMaintenanceWindowPolicySelection_Changed(object sender, SelectionChangedEventArgs e) => UpdateMaintenanceWindowPolicyControl_Changed(sender, e);

    /// <summary>Weekly days with repeat 2, the monthly choices with repeat 3, by day (1) or by weekday (2).</summary>
    private void UpdateMaintenanceWindowPolicyControl_Changed(object sender, RoutedEventArgs e)
    {
        bool on = ConfigureMaintenanceWindowPolicy.IsChecked == true;
        // Both tags fall back to 1 with no selection, so an unset repeat schedule enables neither
        // the weekly nor the monthly controls.
        int repeat = ReadComboTag(MaintenanceWindowRepeatSchedule, 1), monthly = ReadComboTag(MaintenanceWindowMonthlySchedule, 1);
        Enable(on, MaintenanceWindowEnabledSwitch, MaintenanceWindowUpdateActions, MaintenanceWindowStartDate, MaintenanceWindowStartTime,
            MaintenanceWindowDurationHours, MaintenanceWindowRepeatSchedule);
        Enable(on && repeat == 2, MaintenanceWindowWeeklySunday, MaintenanceWindowWeeklyMonday, MaintenanceWindowWeeklyTuesday,
            MaintenanceWindowWeeklyWednesday, MaintenanceWindowWeeklyThursday, MaintenanceWindowWeeklyFriday, MaintenanceWindowWeeklySaturday);
        Enable(on && repeat == 3, MaintenanceWindowMonthlySchedule);
        Enable(on && repeat == 3 && monthly == 1, MaintenanceWindowMonthlyDay);
        // For example, with the policy on, repeat 3 and monthly 2, the occurrence and weekday
        // controls are enabled and the day-of-month box is disabled.
        Enable(on && repeat == 3 && monthly == 2, MaintenanceWindowMonthlyOccurrence, MaintenanceWindowMonthlyDayOfWeek);
        MaintenanceWindowSummaryText.Text = new UpdateMaintenanceWindowPolicyConfiguration().Summarize(ReadMaintenanceWindowPolicySettings());
    }

    private async Task LoadUpdateMaintenanceSchedulerPolicyAsync()
    {
        if (!updateMaintenanceSchedulerPolicyLoaded)
            updateMaintenanceSchedulerPolicyLoaded = await LoadPolicyCardAsync(new UpdateMaintenanceSchedulerPolicyConfiguration().Load, s =>
            {
                SelectComboTag(MaintenanceWakePolicy, s.WakeUp);
                // Unlike the handler-driven cards, this summary is built from the record as read
                // and is not refreshed on later edits.
                MaintenanceWakePolicySummaryText.Text = new UpdateMaintenanceSchedulerPolicyConfiguration().Summarize(s);
            }, MaintenanceWakePolicySummaryText, "Maintenance wake policy");
    }

    private async Task LoadDeliveryOptimizationAsync()
    {
        if (!deliveryOptimizationLoaded)
            deliveryOptimizationLoaded = await LoadPolicyCardAsync(new DeliveryOptimizationConfiguration().Load, s =>
            {
                SelectComboTag(DeliveryOptimizationMode, s.DownloadMode);
                // As above, the summary reflects the loaded record only.
                DeliveryOptimizationSummaryText.Text = new DeliveryOptimizationConfiguration().Summarize(s);
            }, DeliveryOptimizationSummaryText, "Delivery Optimization policy");
    }

    private async Task LoadUpdateServerPolicyAsync()
    {
        if (updateServerPolicyLoaded)
            return;
        updateServerPolicyLoaded = await LoadPolicyCardAsync(new UpdateServerPolicyConfiguration().Load, s =>
        {
            ShowSettings(s);
            UpdateServerPolicyControl_Changed(this, null!);
        }, UpdateServerPolicySummaryText, "WSUS/source policy");
    }

    private void UpdateServerPolicyControl_Changed(object sender, RoutedEventArgs e)
    {
        // Every server field and the proxy choice follow the single WSUS server switch.
        Enable(ConfigureWsusServerPolicy.IsChecked == true, WsusServerTextBox, WsusStatusServerTextBox, WsusAlternateServerTextBox,
            WsusFillEmptyContentUrls, WsusDoNotEnforceTlsPinning, WsusProxyBehaviorPolicy);
        Enable(ConfigureWsusTargetGroupPolicy.IsChecked == true, WsusTargetGroupTextBox);
        Enable(ConfigureUpdateClassSourcePolicy.IsChecked == true, FeatureUpdateSourcePolicy, QualityUpdateSourcePolicy, DriverUpdateSourcePolicy, OtherUpdateSourcePolicy);
        Enable(ConfigureDetectionFrequencyPolicy.IsChecked == true, DetectionFrequencyHours);
        UpdateServerPolicySummaryText.Text = new UpdateServerPolicyConfiguration().Summarize(ReadUpdateServerPolicySettings());
    }

    private async Task LoadUpdateUserPolicyAsync()
    {
        if (!updateUserPolicyLoaded)
            updateUserPolicyLoaded = await LoadPolicyCardAsync(new UpdateUserPolicyConfiguration().Load, s =>
            {
                // The User prefix is tried first, so current-user values find controls of their
                // own before falling back to the bare names.
                ShowSettings(s, "User");
                UpdateUserPolicyControl_Changed(this, null!);
            }, UpdateUserPolicySummaryText, "Current-user policy");
    }

    private void UpdateUserPolicyControl_Changed(object sender, SelectionChangedEventArgs e)
    {
        // The access mode is editable only while the disable-access policy is tag 1.
        Enable(ReadComboTag(UserDisableWindowsUpdateAccessPolicy, -1) == 1, UserDisableWindowsUpdateAccessMode);
        UpdateUserPolicySummaryText.Text = new UpdateUserPolicyConfiguration().Summarize(ReadUpdateUserPolicySettings());
    }

    private async Task LoadUpdateExperiencePolicyAsync()
    {
        if (!updateExperiencePolicyLoaded)
            updateExperiencePolicyLoaded = await LoadPolicyCardAsync(new UpdateExperiencePolicyConfiguration().Load, s =>
            {
                ShowSettings(s);
                // The summary comes from the record that was read, so it is not rebuilt as
                // controls change.
                UpdateExperiencePolicySummaryText.Text = new UpdateExperiencePolicyConfiguration().Summarize(s);
            }, UpdateExperiencePolicySummaryText, "Classic update experience policy");
    }

    /// <summary>
    /// Shows each property of a settings record in the control named after it: the card's prefix
    /// and the name, the name alone, or the name with Policy, TextBox or Switch after it.
    /// </summary>
    private void ShowSettings(object settings, string prefix = "")
    {
        // Reads every public instance property of the record's runtime type through reflection.
        foreach (var property in settings.GetType().GetProperties())
        {
            string name = property.Name;
            object? value = property.GetValue(settings);
            // The candidates are tried in order and the first element that FindName returns wins.
            // For example, WsusServer with no prefix tries WsusServer twice, then
            // WsusServerPolicy, and then finds WsusServerTextBox. A property with no matching
            // element, or with a control of another type, is skipped.
            switch (new[] { prefix + name, name, name + "Policy", name + "TextBox", name + "Switch" }.Select(RootGrid.FindName).FirstOrDefault(found => found != null))
            {
                // A null value selects the item tagged -1, which is the "not configured" choice.
                case ComboBox box: SelectComboTag(box, (int?)value); break;
                // Only a boxed int is written; any other value leaves the number box as it is.
                case NumberBox box when value is int number: box.Value = number; break;
                // Only a boxed true checks the box; false and null both clear it.
                case CheckBox box: box.IsChecked = value is true; break;
                case ToggleSwitch toggle: toggle.IsOn = value is true; break;
                case TextBox box: box.Text = value as string ?? ""; break;
                case TextBlock text: text.Text = value as string ?? ""; break;
                case DatePicker picker: SetDate(picker, value as string); break;
                // The string must parse as an invariant time such as 07:30; otherwise the picker
                // is left unchanged.
                case TimePicker picker when TimeSpan.TryParse(value as string, CultureInfo.InvariantCulture, out TimeSpan time): picker.Time = time; break;
            }
        }
    }

    /// <summary>The Tag of the selected item as a number; the fallback with no selection or no numeric tag.</summary>
    private static int ReadComboTag(ComboBox comboBox, int fallback) =>
        comboBox.SelectedItem is ComboBoxItem { Tag: var tag } && int.TryParse(tag?.ToString(), out int value) ? value : fallback;

    /// <summary>Selects the item tagged with the value ("-1" for null); none when no item has it.</summary>
    private static void SelectComboTag(ComboBox comboBox, int? value) =>
        comboBox.SelectedItem = comboBox.Items.OfType<ComboBoxItem>().FirstOrDefault(item => item.Tag?.ToString() == (value ?? -1).ToString(CultureInfo.InvariantCulture));

    /// <summary>
    /// An empty NumberBox reports NaN, which gives the fallback. Other values are rounded to even
    /// before the cast, so 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    private static int ReadNumberBox(NumberBox numberBox, int fallback) => double.IsNaN(numberBox.Value) ? fallback : (int)Math.Round(numberBox.Value);

    /// <summary>The "not configured" tag (below zero) becomes null.</summary>
    private static int? ToNullablePolicy(int value) => value < 0 ? null : value;

    /// <summary>yyyy-MM-dd, the form of the pause start and maintenance window policy dates.</summary>
    private static string FormatDatePickerValue(DatePicker picker) => picker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// hh is the TimeSpan hours component, 0 to 23, so 14:05 gives "14:05".
    /// </summary>
    private static string FormatTimePickerValue(TimePicker picker) => picker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);

    /// <summary>Shows a yyyy-MM-dd date; false (and the picker unchanged) when there is none.</summary>
    private static bool SetDate(DatePicker picker, string? date)
    {
        // The parse is exact and treats the date as local time; a null or empty string fails and
        // returns false.
        if (!DateTimeOffset.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTimeOffset value))
            return false;
        picker.Date = value;
        return true;
    }

    private static void Enable(bool enabled, params Control[] controls)
    {
        foreach (Control control in controls)
            control.IsEnabled = enabled;
    }
}
