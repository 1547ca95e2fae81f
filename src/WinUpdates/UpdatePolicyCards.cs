/*
 * Turns typed settings records into registry writes and back again, with one configuration class
 * per group of Windows Update and related policies. Each class overrides ToRegistry, which maps a
 * record to (key, value name, value) tuples, and FromRegistry, which rebuilds the record from a
 * dictionary of values found by name alone, without the key path. In ToRegistry a dependent value
 * gets null whenever the switch it belongs to is not on, so the switch's own value carries the
 * choice. FromRegistry fills missing counts and texts with fixed defaults, while the nullable
 * policy fields stay null when their value is absent.
 */
using static WinUpdates.PolicyValue;

namespace WinUpdates;

/// <summary>
/// Restart notification policy. A null policy value means "not configured"; the minute and
/// hour values apply only when their policy is enabled.
/// </summary>
public sealed record UpdateRestartNotificationPolicySettings(
    int? AlwaysAutoRebootPolicy,
    int AlwaysAutoRebootMinutes,
    int? RebootRelaunchPolicy,
    int RebootRelaunchMinutes,
    int? RebootWarningPolicy,
    int RebootWarningMinutes,
    int? RescheduleWaitPolicy,
    int RescheduleWaitMinutes,
    int? RequiredRestartDismissalPolicy,
    int? AutoRestartNotificationSchedulePolicy,
    int? DisableAutoRestartNotificationsPolicy,
    bool ConfigureRestartWarningSchedule,
    int ScheduleRestartWarningHours,
    int ScheduleImminentRestartWarningMinutes);

/// <summary>
/// Restart notification policy: each "…Policy" 1 writes its switch and its minutes, 0 writes the
/// switch off; the dismissal and reminder schedule are choices written with their switch.
/// </summary>
public sealed class UpdateRestartNotificationPolicyConfiguration() : PolicyConfiguration<UpdateRestartNotificationPolicySettings>("Restart notification policy")
{
    /// <summary>
    /// Pairs each enable value with its minutes. The enable value is written as given (null, 0 or
    /// 1), and the minutes only when it equals 1. A null policy compares unequal to 1 under lifted
    /// comparison, so both null and 0 leave the minutes null. Example: RebootWarningPolicy 1 with 5
    /// minutes gives RebootWarningTimeoutEnabled 1 and RebootWarningTimeout 5, while policy 0 gives
    /// 0 and null. The dismissal and schedule choices appear twice: once through Set as their
    /// switch and once as the raw choice.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdateRestartNotificationPolicySettings s) =>
    [
        (AU, "AlwaysAutoRebootAtScheduledTime", s.AlwaysAutoRebootPolicy),
        (AU, "AlwaysAutoRebootAtScheduledTimeMinutes", s.AlwaysAutoRebootPolicy == 1 ? s.AlwaysAutoRebootMinutes : null),
        (AU, "RebootRelaunchTimeoutEnabled", s.RebootRelaunchPolicy),
        (AU, "RebootRelaunchTimeout", s.RebootRelaunchPolicy == 1 ? s.RebootRelaunchMinutes : null),
        (AU, "RebootWarningTimeoutEnabled", s.RebootWarningPolicy),
        (AU, "RebootWarningTimeout", s.RebootWarningPolicy == 1 ? s.RebootWarningMinutes : null),
        (AU, "RescheduleWaitTimeEnabled", s.RescheduleWaitPolicy),
        (AU, "RescheduleWaitTime", s.RescheduleWaitPolicy == 1 ? s.RescheduleWaitMinutes : null),
        (WU, "SetAutoRestartRequiredNotificationDismissal", Set(s.RequiredRestartDismissalPolicy)),
        (WU, "AutoRestartRequiredNotificationDismissal", s.RequiredRestartDismissalPolicy),
        (WU, "SetAutoRestartNotificationConfig", Set(s.AutoRestartNotificationSchedulePolicy)),
        (WU, "AutoRestartNotificationSchedule", s.AutoRestartNotificationSchedulePolicy),
        (WU, "SetAutoRestartNotificationDisable", s.DisableAutoRestartNotificationsPolicy),
        (WU, "SetRestartWarningSchd", On(s.ConfigureRestartWarningSchedule)),
        (WU, "ScheduleRestartWarning", s.ConfigureRestartWarningSchedule ? s.ScheduleRestartWarningHours : null),
        (WU, "ScheduleImminentRestartWarning", s.ConfigureRestartWarningSchedule ? s.ScheduleImminentRestartWarningMinutes : null)
    ];

    /// <summary>
    /// Reads the enable values back as nullable numbers. It substitutes 15, 10, 5 and 10 minutes, 4
    /// hours and 15 minutes when a count is missing, so a disabled policy still shows a usable
    /// count. The dismissal and reminder-schedule fields come from their choice values, not from
    /// the Set… switches. The restart warning schedule flag comes from SetRestartWarningSchd alone.
    /// </summary>
    internal override UpdateRestartNotificationPolicySettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(
        v.Int("AlwaysAutoRebootAtScheduledTime"), v.Int("AlwaysAutoRebootAtScheduledTimeMinutes") ?? 15,
        v.Int("RebootRelaunchTimeoutEnabled"), v.Int("RebootRelaunchTimeout") ?? 10,
        v.Int("RebootWarningTimeoutEnabled"), v.Int("RebootWarningTimeout") ?? 5,
        v.Int("RescheduleWaitTimeEnabled"), v.Int("RescheduleWaitTime") ?? 10,
        v.Int("AutoRestartRequiredNotificationDismissal"), v.Int("AutoRestartNotificationSchedule"), v.Int("SetAutoRestartNotificationDisable"),
        v.On("SetRestartWarningSchd"), v.Int("ScheduleRestartWarning") ?? 4, v.Int("ScheduleImminentRestartWarning") ?? 15);
}

/// <summary>
/// Engaged restart schedule for quality and feature updates. A null policy value means "not
/// configured".
/// </summary>
public sealed record UpdateEngagedRestartPolicySettings(
    int? EngagedRestartPolicy,
    int QualityTransitionDays,
    int QualitySnoozeDays,
    int QualityDeadlineDays,
    int FeatureTransitionDays,
    int FeatureSnoozeDays,
    int FeatureDeadlineDays);

/// <summary>Engaged restart schedule: policy 1 writes the six day counts, 0 turns the schedule off.</summary>
public sealed class UpdateEngagedRestartPolicyConfiguration() : PolicyConfiguration<UpdateEngagedRestartPolicySettings>("Engaged restart policy")
{
    /// <summary>
    /// Writes the engaged restart schedule as one switch plus six day counts, all under the same
    /// key.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdateEngagedRestartPolicySettings s)
    {
        // Only the value 1 enables the counts. Null and 0 both make every day count null, while
        // the switch itself is written as given, so 0 is written as 0 and null stays null.
        bool on = s.EngagedRestartPolicy == 1;
        return
        [
            (WU, "SetEngagedRestartTransitionSchedule", s.EngagedRestartPolicy),
            (WU, "EngagedRestartTransitionSchedule", on ? s.QualityTransitionDays : null),
            (WU, "EngagedRestartSnoozeSchedule", on ? s.QualitySnoozeDays : null),
            (WU, "EngagedRestartDeadline", on ? s.QualityDeadlineDays : null),
            (WU, "EngagedRestartTransitionScheduleForFeatureUpdates", on ? s.FeatureTransitionDays : null),
            (WU, "EngagedRestartSnoozeScheduleForFeatureUpdates", on ? s.FeatureSnoozeDays : null),
            (WU, "EngagedRestartDeadlineForFeatureUpdates", on ? s.FeatureDeadlineDays : null)
        ];
    }

    /// <summary>
    /// Missing day counts default to 7 days of transition, 2 days of snooze and a deadline of 0
    /// days, for both quality and feature updates. The switch stays null when
    /// SetEngagedRestartTransitionSchedule is absent.
    /// </summary>
    internal override UpdateEngagedRestartPolicySettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(
        v.Int("SetEngagedRestartTransitionSchedule"), v.Int("EngagedRestartTransitionSchedule") ?? 7, v.Int("EngagedRestartSnoozeSchedule") ?? 2,
        v.Int("EngagedRestartDeadline") ?? 0, v.Int("EngagedRestartTransitionScheduleForFeatureUpdates") ?? 7,
        v.Int("EngagedRestartSnoozeScheduleForFeatureUpdates") ?? 2, v.Int("EngagedRestartDeadlineForFeatureUpdates") ?? 0);
}

/// <summary>
/// Legacy auto-restart deadline policy. A null policy value means "not configured".
/// </summary>
public sealed record UpdateAutoRestartDeadlinePolicySettings(
    int? AutoRestartDeadlinePolicy,
    int QualityDeadlineDays,
    int FeatureDeadlineDays);

/// <summary>Legacy auto-restart deadline: policy 1 writes both day counts, 0 turns it off.</summary>
public sealed class UpdateAutoRestartDeadlinePolicyConfiguration() : PolicyConfiguration<UpdateAutoRestartDeadlinePolicySettings>("Auto-restart deadline policy")
{
    /// <summary>
    /// Writes the switch as given and both day counts only when it equals 1. For example, policy 1
    /// with 5 and 14 days writes 1, 5 and 14, while policy 0 writes 0 and two nulls.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdateAutoRestartDeadlinePolicySettings s) =>
    [
        (WU, "SetAutoRestartDeadline", s.AutoRestartDeadlinePolicy),
        (WU, "AutoRestartDeadlinePeriodInDays", s.AutoRestartDeadlinePolicy == 1 ? s.QualityDeadlineDays : null),
        (WU, "AutoRestartDeadlinePeriodInDaysForFeatureUpdates", s.AutoRestartDeadlinePolicy == 1 ? s.FeatureDeadlineDays : null)
    ];

    /// <summary>
    /// Both missing day counts read back as 7, and the switch stays null when
    /// SetAutoRestartDeadline is absent.
    /// </summary>
    internal override UpdateAutoRestartDeadlinePolicySettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(
        v.Int("SetAutoRestartDeadline"), v.Int("AutoRestartDeadlinePeriodInDays") ?? 7, v.Int("AutoRestartDeadlinePeriodInDaysForFeatureUpdates") ?? 7);
}

/// <summary>
/// Windows Update maintenance-window policy. SupportedOnCurrentOs and SupportText describe
/// whether this Windows build honours the policy.
/// </summary>
public sealed record UpdateMaintenanceWindowPolicySettings(
    bool ConfigurePolicy,
    bool Enabled,
    int UpdateActions,
    string? StartDate,
    string? StartTime,
    int DurationHours,
    int RepeatSchedule,
    bool WeeklySunday,
    bool WeeklyMonday,
    bool WeeklyTuesday,
    bool WeeklyWednesday,
    bool WeeklyThursday,
    bool WeeklyFriday,
    bool WeeklySaturday,
    int MonthlySchedule,
    int MonthlyDay,
    int MonthlyOccurrence,
    int MonthlyDayOfWeek,
    bool SupportedOnCurrentOs,
    string SupportText);

/// <summary>
/// Maintenance window (Windows 11 24H2, build 26100, and later) under WindowsUpdate: the weekly
/// days are one bit mask (Sunday 1 … Saturday 64); repeat schedule 1 daily, 2 weekly, 3 monthly;
/// monthly schedule 1 by day of month, 2 by weekday occurrence.
/// </summary>
public sealed class UpdateMaintenanceWindowPolicyConfiguration() : PolicyConfiguration<UpdateMaintenanceWindowPolicySettings>("Maintenance window policy")
{
    /// <summary>
    /// First build number that honours the maintenance window. FromRegistry compares the running
    /// build against it, and SupportText quotes it in both messages.
    /// </summary>
    internal const int FirstSupportedBuild = 26100;

    /// <summary>
    /// Every value depends on ConfigurePolicy, so with it off all eleven values are null. With it
    /// on, Enabled is written through Bit, so a configured but disabled window still writes
    /// MaintenanceWindowEnabled.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdateMaintenanceWindowPolicySettings s)
    {
        // Weekly and monthly hold only when the policy is configured and RepeatSchedule is 2 or 3.
        // A daily schedule (1) writes neither the weekly mask nor any monthly value. Within
        // monthly, MonthlySchedule 1 writes only the day of month, and 2 writes only the
        // occurrence and weekday pair.
        bool on = s.ConfigurePolicy, weekly = on && s.RepeatSchedule == 2, monthly = on && s.RepeatSchedule == 3;
        // Order matters here, because index i becomes bit 1 << i, so Sunday must stay first and
        // Saturday last. Example: Monday and Wednesday sit at indexes 1 and 3, which gives 2 + 8 =
        // 10 as the mask.
        bool[] days = [s.WeeklySunday, s.WeeklyMonday, s.WeeklyTuesday, s.WeeklyWednesday, s.WeeklyThursday, s.WeeklyFriday, s.WeeklySaturday];
        return
        [
            (WU, "MaintenanceWindowEnabled", on ? Bit(s.Enabled) : null),
            (WU, "MaintenanceWindowUpdateActions", on ? s.UpdateActions : null),
            (WU, "MaintenanceWindowStartDate", on ? s.StartDate : null),
            (WU, "MaintenanceWindowStartTime", on ? s.StartTime : null),
            (WU, "MaintenanceWindowDurationHours", on ? s.DurationHours : null),
            (WU, "MaintenanceWindowRepeatSchedule", on ? s.RepeatSchedule : null),
            (WU, "MaintenanceWindowWeeklyDays", weekly ? days.Select((day, index) => day ? 1 << index : 0).Sum() : null),
            (WU, "MaintenanceWindowMonthlySchedule", monthly ? s.MonthlySchedule : null),
            (WU, "MaintenanceWindowMonthlyDay", monthly && s.MonthlySchedule == 1 ? s.MonthlyDay : null),
            (WU, "MaintenanceWindowMonthlyOccurrence", monthly && s.MonthlySchedule == 2 ? s.MonthlyOccurrence : null),
            (WU, "MaintenanceWindowMonthlyDayOfWeek", monthly && s.MonthlySchedule == 2 ? s.MonthlyDayOfWeek : null)
        ];
    }

    /// <summary>
    /// ConfigurePolicy reads back as true whenever MaintenanceWindowEnabled is present, whatever
    /// its value. This matches ToRegistry, which writes that value for every configured policy.
    /// </summary>
    internal override UpdateMaintenanceWindowPolicySettings FromRegistry(IReadOnlyDictionary<string, object> v)
    {
        // A missing mask reads as 0, so every weekday flag comes back false. The seven bit tests
        // in the constructor call undo the mask; for example, 10 sets Monday (2) and Wednesday
        // (8).
        int days = v.Int("MaintenanceWindowWeeklyDays") ?? 0;
        // Build number of the running system. It feeds the support flag and text and is not read
        // from the dictionary.
        int build = Environment.OSVersion.Version.Build;
        // Missing numbers default to action 1, a duration of 2 hours, a daily repeat (1) and 1 for
        // each monthly field. The start date and time are passed on as read and may be null.
        return new(v.Int("MaintenanceWindowEnabled") != null, v.On("MaintenanceWindowEnabled"), v.Int("MaintenanceWindowUpdateActions") ?? 1,
            v.Text("MaintenanceWindowStartDate"), v.Text("MaintenanceWindowStartTime"), v.Int("MaintenanceWindowDurationHours") ?? 2,
            v.Int("MaintenanceWindowRepeatSchedule") ?? 1, (days & 1) != 0, (days & 2) != 0, (days & 4) != 0, (days & 8) != 0,
            (days & 16) != 0, (days & 32) != 0, (days & 64) != 0, v.Int("MaintenanceWindowMonthlySchedule") ?? 1,
            v.Int("MaintenanceWindowMonthlyDay") ?? 1, v.Int("MaintenanceWindowMonthlyOccurrence") ?? 1, v.Int("MaintenanceWindowMonthlyDayOfWeek") ?? 1,
            build >= FirstSupportedBuild, SupportText(build));
    }

    /// <summary>
    /// Uses the same comparison as the support flag. For example, build 22631 yields the older-than
    /// text naming 26100, while build 26100 or later yields the supported text.
    /// </summary>
    internal static string SupportText(int build) => build >= FirstSupportedBuild
        ? $"This Windows build ({build}) supports the update maintenance window."
        : $"This Windows build ({build}) is older than {FirstSupportedBuild} (Windows 11 24H2) and ignores the maintenance window.";
}

/// <summary>
/// Automatic Maintenance wake-up policy; null removes the value.
/// </summary>
public sealed record UpdateMaintenanceSchedulerPolicySettings(int? WakeUp);

/// <summary>Automatic Maintenance WakeUp under Task Scheduler\Maintenance: 1 wakes the PC, 0 does not.</summary>
public sealed class UpdateMaintenanceSchedulerPolicyConfiguration() : PolicyConfiguration<UpdateMaintenanceSchedulerPolicySettings>("Maintenance wake policy")
{
    /// <summary>
    /// One value under the Task Scheduler maintenance policy key, written exactly as given with no
    /// switch.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdateMaintenanceSchedulerPolicySettings s) =>
        [(@"SOFTWARE\Policies\Microsoft\Windows\Task Scheduler\Maintenance", "WakeUp", s.WakeUp)];

    /// <summary>
    /// WakeUp reads back as null when absent, so an unconfigured policy stays unconfigured.
    /// </summary>
    internal override UpdateMaintenanceSchedulerPolicySettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(v.Int("WakeUp"));
}

/// <summary>
/// DODownloadMode policy; null removes the value.
/// </summary>
public sealed record DeliveryOptimizationSettings(int? DownloadMode);

/// <summary>DODownloadMode: 0 HTTP only, 1 LAN, 2 group, 3 Internet, 99 simple, 100 bypass.</summary>
public sealed class DeliveryOptimizationConfiguration() : PolicyConfiguration<DeliveryOptimizationSettings>("Delivery Optimization policy")
{
    /// <summary>
    /// One value under the Delivery Optimization policy key, written as given, so any mode number
    /// passes straight through.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(DeliveryOptimizationSettings s) =>
        [(@"SOFTWARE\Policies\Microsoft\Windows\DeliveryOptimization", "DODownloadMode", s.DownloadMode)];

    /// <summary>
    /// The download mode reads back as null when absent.
    /// </summary>
    internal override DeliveryOptimizationSettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(v.Int("DODownloadMode"));
}

/// <summary>
/// WSUS server, target group, per-class update source and detection frequency policy. A null
/// policy value means "not configured".
/// </summary>
public sealed record UpdateServerPolicySettings(
    bool ConfigureWsusServer,
    string WsusServer,
    string WsusStatusServer,
    string WsusAlternateServer,
    bool WsusFillEmptyContentUrls,
    bool WsusDoNotEnforceTlsPinning,
    int WsusProxyBehavior,
    bool ConfigureWsusTargetGroup,
    string WsusTargetGroup,
    int? WsusTrustedPublisherPolicy,
    int? WsusInternetFallbackPolicy,
    bool ConfigureUpdateClassSource,
    int FeatureUpdateSource,
    int QualityUpdateSource,
    int DriverUpdateSource,
    int OtherUpdateSource,
    bool ConfigureDetectionFrequency,
    int DetectionFrequencyHours);

/// <summary>
/// WSUS policy: the server values are written only with "configure server" (UseWUServer), the
/// target group and per-class sources (1 WSUS, 0 Windows Update) and detection frequency only
/// with their own switches.
/// </summary>
public sealed class UpdateServerPolicyConfiguration() : PolicyConfiguration<UpdateServerPolicySettings>("WSUS/source policy")
{
    /// <summary>
    /// The server, the target group, the class sources and the detection frequency each have a
    /// switch written through On. Their dependent values are null when that switch is off. The
    /// trusted publisher and Internet fallback choices have no switch and are written as given.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdateServerPolicySettings s)
    {
        // Local copies of the three switches. UseWUServer and UseUpdateClassPolicySource go under
        // AU, while the values they enable go under WU. Keep both sides in step when adding a
        // value.
        bool wsus = s.ConfigureWsusServer, group = s.ConfigureWsusTargetGroup, sources = s.ConfigureUpdateClassSource;
        return
        [
            (AU, "UseWUServer", On(wsus)),
            (WU, "WUServer", wsus ? s.WsusServer : null),
            (WU, "WUStatusServer", wsus ? s.WsusStatusServer : null),
            (WU, "UpdateServiceUrlAlternate", wsus ? s.WsusAlternateServer : null),
            (WU, "FillEmptyContentUrls", wsus ? Bit(s.WsusFillEmptyContentUrls) : null),
            (WU, "DoNotEnforceEnterpriseTLSCertPinningForUpdateDetection", wsus ? Bit(s.WsusDoNotEnforceTlsPinning) : null),
            (WU, "SetProxyBehaviorForUpdateDetection", wsus ? s.WsusProxyBehavior : null),
            (WU, "TargetGroupEnabled", On(group)),
            (WU, "TargetGroup", group ? s.WsusTargetGroup : null),
            (WU, "AcceptTrustedPublisherCerts", s.WsusTrustedPublisherPolicy),
            (WU, "DoNotConnectToWindowsUpdateInternetLocations", s.WsusInternetFallbackPolicy),
            (AU, "UseUpdateClassPolicySource", On(sources)),
            (WU, "SetPolicyDrivenUpdateSourceForFeatureUpdates", sources ? s.FeatureUpdateSource : null),
            (WU, "SetPolicyDrivenUpdateSourceForQualityUpdates", sources ? s.QualityUpdateSource : null),
            (WU, "SetPolicyDrivenUpdateSourceForDriverUpdates", sources ? s.DriverUpdateSource : null),
            (WU, "SetPolicyDrivenUpdateSourceForOtherUpdates", sources ? s.OtherUpdateSource : null),
            (AU, "DetectionFrequencyEnabled", On(s.ConfigureDetectionFrequency)),
            (AU, "DetectionFrequency", s.ConfigureDetectionFrequency ? s.DetectionFrequencyHours : null)
        ];
    }

    /// <summary>
    /// Missing server, status, alternate and group texts read back as empty strings, the proxy
    /// behaviour as 0, each class source as 1 and the detection frequency as 22 hours. The two
    /// unswitched choices stay null when absent.
    /// </summary>
    internal override UpdateServerPolicySettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(
        v.On("UseWUServer"), v.Text("WUServer") ?? "", v.Text("WUStatusServer") ?? "", v.Text("UpdateServiceUrlAlternate") ?? "",
        v.On("FillEmptyContentUrls"), v.On("DoNotEnforceEnterpriseTLSCertPinningForUpdateDetection"), v.Int("SetProxyBehaviorForUpdateDetection") ?? 0,
        v.On("TargetGroupEnabled"), v.Text("TargetGroup") ?? "", v.Int("AcceptTrustedPublisherCerts"), v.Int("DoNotConnectToWindowsUpdateInternetLocations"),
        v.On("UseUpdateClassPolicySource"), v.Int("SetPolicyDrivenUpdateSourceForFeatureUpdates") ?? 1, v.Int("SetPolicyDrivenUpdateSourceForQualityUpdates") ?? 1,
        v.Int("SetPolicyDrivenUpdateSourceForDriverUpdates") ?? 1, v.Int("SetPolicyDrivenUpdateSourceForOtherUpdates") ?? 1,
        v.On("DetectionFrequencyEnabled"), v.Int("DetectionFrequency") ?? 22);
}

/// <summary>
/// Current-user (HKCU) Windows Update policy. A null policy value means "not configured".
/// </summary>
public sealed record UpdateUserPolicySettings(
    int? RemoveWindowsUpdateFeaturesPolicy,
    int? DisableWindowsUpdateAccessPolicy,
    int DisableWindowsUpdateAccessMode,
    int? HideInstallUpdatesAndShutdownPolicy,
    int? DefaultShutdownUpdateOptionPolicy);

/// <summary>
/// HKCU policy: NoWindowsUpdate (Explorer), DisableWindowsUpdateAccess with its notification mode
/// (0 none, 1 restart required), and the shutdown-dialog values of the user's AU key.
/// </summary>
public sealed class UpdateUserPolicyConfiguration() : PolicyConfiguration<UpdateUserPolicySettings>("Current-user Windows Update policy", currentUser: true)
{
    /// <summary>
    /// Relative path of the per-user policy root. NoWindowsUpdate sits under its Explorer subkey,
    /// and the access values sit under WindowsUpdate.
    /// </summary>
    private const string Policies = @"Software\Microsoft\Windows\CurrentVersion\Policies";

    /// <summary>
    /// The access mode is written only when DisableWindowsUpdateAccess is 1, and the other four
    /// values are written as given. The two shutdown value names are also written by
    /// UpdateExperiencePolicyConfiguration, which passes no currentUser argument.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdateUserPolicySettings s) =>
    [
        (Policies + @"\Explorer", "NoWindowsUpdate", s.RemoveWindowsUpdateFeaturesPolicy),
        (Policies + @"\WindowsUpdate", "DisableWindowsUpdateAccess", s.DisableWindowsUpdateAccessPolicy),
        (Policies + @"\WindowsUpdate", "DisableWindowsUpdateAccessMode", s.DisableWindowsUpdateAccessPolicy == 1 ? s.DisableWindowsUpdateAccessMode : null),
        (AU, "NoAUShutdownOption", s.HideInstallUpdatesAndShutdownPolicy),
        (AU, "NoAUAsDefaultShutdownOption", s.DefaultShutdownUpdateOptionPolicy)
    ];

    /// <summary>
    /// A missing access mode reads back as 0 (no notification), and every other field stays null
    /// when its value is absent.
    /// </summary>
    internal override UpdateUserPolicySettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(
        v.Int("NoWindowsUpdate"), v.Int("DisableWindowsUpdateAccess"), v.Int("DisableWindowsUpdateAccessMode") ?? 0,
        v.Int("NoAUShutdownOption"), v.Int("NoAUAsDefaultShutdownOption"));
}

/// <summary>
/// Classic WindowsUpdate.admx experience policy. A null value means "not configured".
/// </summary>
public sealed record UpdateExperiencePolicySettings(
    int? HideInstallUpdatesAndShutdownPolicy,
    int? DefaultShutdownUpdateOptionPolicy,
    int? ElevateNonAdminsPolicy,
    int? AutoInstallMinorUpdatesPolicy,
    int? RecommendedUpdatesPolicy,
    int? FeaturedSoftwarePolicy,
    int? UpdatePowerManagementPolicy,
    int? DisableDualScanPolicy);

/// <summary>Classic WindowsUpdate.admx values, each written as chosen (1 enabled, 0 disabled).</summary>
public sealed class UpdateExperiencePolicyConfiguration() : PolicyConfiguration<UpdateExperiencePolicySettings>("Classic update experience policy")
{
    /// <summary>
    /// Every value is written as given, with no switch and no dependent value, so null, 0 and 1
    /// pass straight through.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdateExperiencePolicySettings s) =>
    [
        (AU, "NoAUShutdownOption", s.HideInstallUpdatesAndShutdownPolicy),
        (AU, "NoAUAsDefaultShutdownOption", s.DefaultShutdownUpdateOptionPolicy),
        (WU, "ElevateNonAdmins", s.ElevateNonAdminsPolicy),
        (AU, "AutoInstallMinorUpdates", s.AutoInstallMinorUpdatesPolicy),
        (AU, "IncludeRecommendedUpdates", s.RecommendedUpdatesPolicy),
        (AU, "EnableFeaturedSoftware", s.FeaturedSoftwarePolicy),
        (AU, "AUPowerManagement", s.UpdatePowerManagementPolicy),
        (WU, "DisableDualScan", s.DisableDualScanPolicy)
    ];

    /// <summary>
    /// Each field reads back its own value name and is null when that value is absent.
    /// </summary>
    internal override UpdateExperiencePolicySettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(
        v.Int("NoAUShutdownOption"), v.Int("NoAUAsDefaultShutdownOption"), v.Int("ElevateNonAdmins"), v.Int("AutoInstallMinorUpdates"),
        v.Int("IncludeRecommendedUpdates"), v.Int("EnableFeaturedSoftware"), v.Int("AUPowerManagement"), v.Int("DisableDualScan"));
}
