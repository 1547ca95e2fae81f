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
    private UpdateMaintenanceWindowPolicySettings? updateMaintenanceWindowPolicySettings;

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
                SelectComboTag(AutomaticUpdateLevel, settings.NotificationLevel);
                IncludeRecommendedUpdates.IsChecked = settings.IncludeRecommendedUpdates;
                FeaturedUpdatesEnabled.IsChecked = settings.FeaturedUpdatesEnabled;
                NonAdministratorsElevated.IsChecked = settings.NonAdministratorsElevated;
                SaveUpdateSettingsButton.IsEnabled = !settings.ReadOnly;
                UpdatePolicyStateText.Text = settings.StateText;
            }, UpdatePolicyStateText, "Automatic update settings");
    }

    private async void SaveUpdateSettingsButton_Click(object sender, RoutedEventArgs e)
    {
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
        if (await confirm.ShowAsync() != ContentDialogResult.Primary)
            return;

        var result = await Task.Run(() => new AutomaticUpdateConfiguration().ApplySettings(requested));
        ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
        updateSettingsLoaded = false;
        await LoadAutomaticUpdateSettingsAsync();
    }

    private async Task LoadUpdatePolicyAsync()
    {
        if (updatePolicyLoaded)
            return;
        updatePolicyLoaded = await LoadPolicyCardAsync(new UpdatePolicyConfiguration().Load, s =>
        {
            ConfigureUpdateActiveHours.IsChecked = s.ConfigureActiveHours;
            UpdateActiveHoursStart.Value = s.ActiveHoursStart;
            UpdateActiveHoursEnd.Value = s.ActiveHoursEnd;
            SelectComboTag(DriverUpdatePolicy, s.DriverUpdatePolicy);
            SelectComboTag(SignedInRestartPolicy, s.SignedInRestartPolicy);
            SelectComboTag(OptionalContentPolicy, s.OptionalContentPolicy);
            SelectComboTag(MeteredDownloadPolicy, s.MeteredDownloadPolicy);
            SelectComboTag(PauseUpdatesAccessPolicy, s.PauseUpdatesAccessPolicy);
            SelectComboTag(WindowsUpdateUxAccessPolicy, s.WindowsUpdateUxAccessPolicy);
            SelectComboTag(UpdateNotificationLevelPolicy, s.UpdateNotificationLevelPolicy);
            ConfigureActiveHoursMaxRange.IsChecked = s.ActiveHoursMaxRange != null;
            ActiveHoursMaxRangePolicy.Value = s.ActiveHoursMaxRange ?? 18;
            SelectComboTag(NotificationActiveHoursOnlyPolicy, s.NotificationActiveHoursOnlyPolicy);
            SelectComboTag(EduRestartPolicy, s.EduRestartPolicy);
            SelectComboTag(TemporaryEnterpriseFeatureControlPolicy, s.TemporaryEnterpriseFeatureControlPolicy);
            SelectComboTag(AutomaticUpdatePolicy, s.AutomaticUpdatePolicy);
            SelectComboTag(MicrosoftUpdateServicePolicy, s.MicrosoftUpdateServicePolicy);
            SelectComboTag(ScheduledInstallDayPolicy, s.ScheduledInstallDay);
            ScheduledInstallTimePolicy.Value = s.ScheduledInstallTime;
            ScheduledInstallEveryWeekPolicy.IsChecked = s.ScheduledInstallEveryWeek;
            ScheduledInstallFirstWeekPolicy.IsChecked = s.ScheduledInstallFirstWeek;
            ScheduledInstallSecondWeekPolicy.IsChecked = s.ScheduledInstallSecondWeek;
            ScheduledInstallThirdWeekPolicy.IsChecked = s.ScheduledInstallThirdWeek;
            ScheduledInstallFourthWeekPolicy.IsChecked = s.ScheduledInstallFourthWeek;
            ConfigureTargetRelease.IsChecked = s.ConfigureTargetRelease;
            TargetUpdateProductVersion.Text = s.TargetProductVersion;
            TargetUpdateReleaseVersion.Text = s.TargetReleaseVersion;
            SelectComboTag(DisableSafeguardsPolicy, s.DisableSafeguardsPolicy);
            SelectComboTag(PreviewBuildsPolicy, s.PreviewBuildsPolicy);
            SelectComboTag(BranchReadinessLevelPolicy, s.BranchReadinessLevel ?? 8);
            ConfigureQualityDeadline.IsChecked = s.ConfigureQualityDeadline;
            QualityDeadlineDays.Value = s.QualityDeadlineDays;
            QualityDeadlineGraceDays.Value = s.QualityDeadlineGraceDays;
            QualityDeadlineNoAutoReboot.IsChecked = s.QualityDeadlineNoAutoReboot;
            ConfigureFeatureDeadline.IsChecked = s.ConfigureFeatureDeadline;
            FeatureDeadlineDays.Value = s.FeatureDeadlineDays;
            FeatureDeadlineGraceDays.Value = s.FeatureDeadlineGraceDays;
            FeatureDeadlineNoAutoReboot.IsChecked = s.FeatureDeadlineNoAutoReboot;
            ConfigureQualityPauseStart.IsChecked = SetDate(QualityPauseStartDate, s.QualityPauseStartDate);
            ConfigureFeaturePauseStart.IsChecked = SetDate(FeaturePauseStartDate, s.FeaturePauseStartDate);
            ConfigureQualityDeferral.IsChecked = s.QualityDeferralDays != null;
            QualityDeferralDays.Value = s.QualityDeferralDays ?? 0;
            ConfigureFeatureDeferral.IsChecked = s.FeatureDeferralDays != null;
            FeatureDeferralDays.Value = s.FeatureDeferralDays ?? 0;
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
        Enable(schedule && ScheduledInstallEveryWeekPolicy.IsChecked != true, ScheduledInstallFirstWeekPolicy,
            ScheduledInstallSecondWeekPolicy, ScheduledInstallThirdWeekPolicy, ScheduledInstallFourthWeekPolicy);
    }

    private async Task LoadUpdateRestartNotificationPolicyAsync()
    {
        if (updateRestartNotificationPolicyLoaded)
            return;
        updateRestartNotificationPolicyLoaded = await LoadPolicyCardAsync(new UpdateRestartNotificationPolicyConfiguration().Load, s =>
        {
            SelectComboTag(AlwaysAutoRebootPolicy, s.AlwaysAutoRebootPolicy);
            AlwaysAutoRebootMinutes.Value = s.AlwaysAutoRebootMinutes;
            SelectComboTag(RebootRelaunchPolicy, s.RebootRelaunchPolicy);
            RebootRelaunchMinutes.Value = s.RebootRelaunchMinutes;
            SelectComboTag(RebootWarningPolicy, s.RebootWarningPolicy);
            RebootWarningMinutes.Value = s.RebootWarningMinutes;
            SelectComboTag(RescheduleWaitPolicy, s.RescheduleWaitPolicy);
            RescheduleWaitMinutes.Value = s.RescheduleWaitMinutes;
            SelectComboTag(RequiredRestartDismissalPolicy, s.RequiredRestartDismissalPolicy);
            SelectComboTag(AutoRestartNotificationSchedulePolicy, s.AutoRestartNotificationSchedulePolicy);
            SelectComboTag(DisableAutoRestartNotificationsPolicy, s.DisableAutoRestartNotificationsPolicy);
            ConfigureRestartWarningSchedule.IsChecked = s.ConfigureRestartWarningSchedule;
            SelectComboTag(ScheduleRestartWarningHours, s.ScheduleRestartWarningHours);
            SelectComboTag(ScheduleImminentRestartWarningMinutes, s.ScheduleImminentRestartWarningMinutes);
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
            SelectComboTag(AutoRestartDeadlinePolicy, s.AutoRestartDeadlinePolicy);
            AutoRestartQualityDeadlineDays.Value = s.QualityDeadlineDays;
            AutoRestartFeatureDeadlineDays.Value = s.FeatureDeadlineDays;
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
            updateMaintenanceWindowPolicySettings = s;
            MaintenanceWindowSupportText.Text = s.SupportText;
            ConfigureMaintenanceWindowPolicy.IsChecked = s.ConfigurePolicy;
            MaintenanceWindowEnabledSwitch.IsOn = s.Enabled;
            SelectComboTag(MaintenanceWindowUpdateActions, s.UpdateActions);
            SetDate(MaintenanceWindowStartDate, s.StartDate);
            MaintenanceWindowStartTime.Time = TimeSpan.TryParse(s.StartTime, CultureInfo.InvariantCulture, out TimeSpan time) ? time : TimeSpan.FromHours(3);
            MaintenanceWindowDurationHours.Value = s.DurationHours;
            SelectComboTag(MaintenanceWindowRepeatSchedule, s.RepeatSchedule);
            MaintenanceWindowWeeklySunday.IsChecked = s.WeeklySunday;
            MaintenanceWindowWeeklyMonday.IsChecked = s.WeeklyMonday;
            MaintenanceWindowWeeklyTuesday.IsChecked = s.WeeklyTuesday;
            MaintenanceWindowWeeklyWednesday.IsChecked = s.WeeklyWednesday;
            MaintenanceWindowWeeklyThursday.IsChecked = s.WeeklyThursday;
            MaintenanceWindowWeeklyFriday.IsChecked = s.WeeklyFriday;
            MaintenanceWindowWeeklySaturday.IsChecked = s.WeeklySaturday;
            SelectComboTag(MaintenanceWindowMonthlySchedule, s.MonthlySchedule);
            MaintenanceWindowMonthlyDay.Value = s.MonthlyDay;
            SelectComboTag(MaintenanceWindowMonthlyOccurrence, s.MonthlyOccurrence);
            SelectComboTag(MaintenanceWindowMonthlyDayOfWeek, s.MonthlyDayOfWeek);
            UpdateMaintenanceWindowPolicyControl_Changed(this, null!);
        }, MaintenanceWindowSummaryText, "Maintenance window policy");
    }

    private void UpdateMaintenanceWindowPolicySelection_Changed(object sender, SelectionChangedEventArgs e) => UpdateMaintenanceWindowPolicyControl_Changed(sender, e);

    /// <summary>Weekly days with repeat 2, the monthly choices with repeat 3, by day (1) or by weekday (2).</summary>
    private void UpdateMaintenanceWindowPolicyControl_Changed(object sender, RoutedEventArgs e)
    {
        bool on = ConfigureMaintenanceWindowPolicy.IsChecked == true;
        int repeat = ReadComboTag(MaintenanceWindowRepeatSchedule, 1), monthly = ReadComboTag(MaintenanceWindowMonthlySchedule, 1);
        Enable(on, MaintenanceWindowEnabledSwitch, MaintenanceWindowUpdateActions, MaintenanceWindowStartDate, MaintenanceWindowStartTime,
            MaintenanceWindowDurationHours, MaintenanceWindowRepeatSchedule);
        Enable(on && repeat == 2, MaintenanceWindowWeeklySunday, MaintenanceWindowWeeklyMonday, MaintenanceWindowWeeklyTuesday,
            MaintenanceWindowWeeklyWednesday, MaintenanceWindowWeeklyThursday, MaintenanceWindowWeeklyFriday, MaintenanceWindowWeeklySaturday);
        Enable(on && repeat == 3, MaintenanceWindowMonthlySchedule);
        Enable(on && repeat == 3 && monthly == 1, MaintenanceWindowMonthlyDay);
        Enable(on && repeat == 3 && monthly == 2, MaintenanceWindowMonthlyOccurrence, MaintenanceWindowMonthlyDayOfWeek);
        MaintenanceWindowSummaryText.Text = new UpdateMaintenanceWindowPolicyConfiguration().Summarize(ReadMaintenanceWindowPolicySettings());
    }

    private async Task LoadUpdateMaintenanceSchedulerPolicyAsync()
    {
        if (!updateMaintenanceSchedulerPolicyLoaded)
            updateMaintenanceSchedulerPolicyLoaded = await LoadPolicyCardAsync(new UpdateMaintenanceSchedulerPolicyConfiguration().Load, s =>
            {
                SelectComboTag(MaintenanceWakePolicy, s.WakeUp);
                MaintenanceWakePolicySummaryText.Text = new UpdateMaintenanceSchedulerPolicyConfiguration().Summarize(s);
            }, MaintenanceWakePolicySummaryText, "Maintenance wake policy");
    }

    private async Task LoadDeliveryOptimizationAsync()
    {
        if (!deliveryOptimizationLoaded)
            deliveryOptimizationLoaded = await LoadPolicyCardAsync(new DeliveryOptimizationConfiguration().Load, s =>
            {
                SelectComboTag(DeliveryOptimizationMode, s.DownloadMode);
                DeliveryOptimizationSummaryText.Text = new DeliveryOptimizationConfiguration().Summarize(s);
            }, DeliveryOptimizationSummaryText, "Delivery Optimization policy");
    }

    private async Task LoadUpdateServerPolicyAsync()
    {
        if (updateServerPolicyLoaded)
            return;
        updateServerPolicyLoaded = await LoadPolicyCardAsync(new UpdateServerPolicyConfiguration().Load, s =>
        {
            ConfigureWsusServerPolicy.IsChecked = s.ConfigureWsusServer;
            WsusServerTextBox.Text = s.WsusServer;
            WsusStatusServerTextBox.Text = s.WsusStatusServer;
            WsusAlternateServerTextBox.Text = s.WsusAlternateServer;
            WsusFillEmptyContentUrls.IsChecked = s.WsusFillEmptyContentUrls;
            WsusDoNotEnforceTlsPinning.IsChecked = s.WsusDoNotEnforceTlsPinning;
            SelectComboTag(WsusProxyBehaviorPolicy, s.WsusProxyBehavior);
            ConfigureWsusTargetGroupPolicy.IsChecked = s.ConfigureWsusTargetGroup;
            WsusTargetGroupTextBox.Text = s.WsusTargetGroup;
            SelectComboTag(WsusTrustedPublisherPolicy, s.WsusTrustedPublisherPolicy);
            SelectComboTag(WsusInternetFallbackPolicy, s.WsusInternetFallbackPolicy);
            ConfigureUpdateClassSourcePolicy.IsChecked = s.ConfigureUpdateClassSource;
            SelectComboTag(FeatureUpdateSourcePolicy, s.FeatureUpdateSource);
            SelectComboTag(QualityUpdateSourcePolicy, s.QualityUpdateSource);
            SelectComboTag(DriverUpdateSourcePolicy, s.DriverUpdateSource);
            SelectComboTag(OtherUpdateSourcePolicy, s.OtherUpdateSource);
            ConfigureDetectionFrequencyPolicy.IsChecked = s.ConfigureDetectionFrequency;
            DetectionFrequencyHours.Value = s.DetectionFrequencyHours;
            UpdateServerPolicyControl_Changed(this, null!);
        }, UpdateServerPolicySummaryText, "WSUS/source policy");
    }

    private void UpdateServerPolicyControl_Changed(object sender, RoutedEventArgs e)
    {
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
                SelectComboTag(UserRemoveWindowsUpdateFeaturesPolicy, s.RemoveWindowsUpdateFeaturesPolicy);
                SelectComboTag(UserDisableWindowsUpdateAccessPolicy, s.DisableWindowsUpdateAccessPolicy);
                SelectComboTag(UserDisableWindowsUpdateAccessMode, s.DisableWindowsUpdateAccessMode);
                SelectComboTag(UserHideInstallUpdatesAndShutdownPolicy, s.HideInstallUpdatesAndShutdownPolicy);
                SelectComboTag(UserDefaultShutdownUpdateOptionPolicy, s.DefaultShutdownUpdateOptionPolicy);
                UpdateUserPolicyControl_Changed(this, null!);
            }, UpdateUserPolicySummaryText, "Current-user policy");
    }

    private void UpdateUserPolicyControl_Changed(object sender, SelectionChangedEventArgs e)
    {
        Enable(ReadComboTag(UserDisableWindowsUpdateAccessPolicy, -1) == 1, UserDisableWindowsUpdateAccessMode);
        UpdateUserPolicySummaryText.Text = new UpdateUserPolicyConfiguration().Summarize(ReadUpdateUserPolicySettings());
    }

    private async Task LoadUpdateExperiencePolicyAsync()
    {
        if (!updateExperiencePolicyLoaded)
            updateExperiencePolicyLoaded = await LoadPolicyCardAsync(new UpdateExperiencePolicyConfiguration().Load, s =>
            {
                SelectComboTag(HideInstallUpdatesAndShutdownPolicy, s.HideInstallUpdatesAndShutdownPolicy);
                SelectComboTag(DefaultShutdownUpdateOptionPolicy, s.DefaultShutdownUpdateOptionPolicy);
                SelectComboTag(ElevateNonAdminsPolicy, s.ElevateNonAdminsPolicy);
                SelectComboTag(AutoInstallMinorUpdatesPolicy, s.AutoInstallMinorUpdatesPolicy);
                SelectComboTag(RecommendedUpdatesPolicy, s.RecommendedUpdatesPolicy);
                SelectComboTag(FeaturedSoftwarePolicy, s.FeaturedSoftwarePolicy);
                SelectComboTag(UpdatePowerManagementPolicy, s.UpdatePowerManagementPolicy);
                SelectComboTag(DisableDualScanPolicy, s.DisableDualScanPolicy);
                UpdateExperiencePolicySummaryText.Text = new UpdateExperiencePolicyConfiguration().Summarize(s);
            }, UpdateExperiencePolicySummaryText, "Classic update experience policy");
    }

    /// <summary>The Tag of the selected item as a number; the fallback with no selection or no numeric tag.</summary>
    private static int ReadComboTag(ComboBox comboBox, int fallback) =>
        comboBox.SelectedItem is ComboBoxItem { Tag: var tag } && int.TryParse(tag?.ToString(), out int value) ? value : fallback;

    /// <summary>Selects the item tagged with the value ("-1" for null); none when no item has it.</summary>
    private static void SelectComboTag(ComboBox comboBox, int? value) =>
        comboBox.SelectedItem = comboBox.Items.OfType<ComboBoxItem>().FirstOrDefault(item => item.Tag?.ToString() == (value ?? -1).ToString(CultureInfo.InvariantCulture));

    private static int ReadNumberBox(NumberBox numberBox, int fallback) => double.IsNaN(numberBox.Value) ? fallback : (int)Math.Round(numberBox.Value);

    /// <summary>The "not configured" tag (below zero) becomes null.</summary>
    private static int? ToNullablePolicy(int value) => value < 0 ? null : value;

    /// <summary>yyyy-MM-dd, the form of the pause start and maintenance window policy dates.</summary>
    private static string FormatDatePickerValue(DatePicker picker) => picker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    private static string FormatTimePickerValue(TimePicker picker) => picker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);

    /// <summary>Shows a yyyy-MM-dd date; false (and the picker unchanged) when there is none.</summary>
    private static bool SetDate(DatePicker picker, string? date)
    {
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
