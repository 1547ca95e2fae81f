/*
 * Maps the main Windows Update policy record to registry writes and back. ToRegistry first derives
 * a few flags (scheduled install, the two deadline groups, the pause dates). It then lists each
 * value as its raw choice, as a switch, or as null when the switch it depends on is off.
 * FromRegistry rebuilds the record from values found by name, filling absent numbers and texts
 * with defaults. It rebuilds the automatic update choice from NoAutoUpdate and AUOptions.
 */
using static WinUpdates.PolicyValue;

namespace WinUpdates;

/// <summary>
/// Main local Windows Update policy: active hours, notifications, install schedule, target
/// release, deadlines, pauses and deferrals. A null value means "not configured"; an empty
/// pause start date clears the pause.
/// </summary>
public sealed record UpdatePolicySettings(
    bool ConfigureActiveHours,
    int ActiveHoursStart,
    int ActiveHoursEnd,
    int? DriverUpdatePolicy,
    int? SignedInRestartPolicy,
    int? OptionalContentPolicy,
    int? MeteredDownloadPolicy,
    int? PauseUpdatesAccessPolicy,
    int? WindowsUpdateUxAccessPolicy,
    int? UpdateNotificationLevelPolicy,
    int? ActiveHoursMaxRange,
    int? NotificationActiveHoursOnlyPolicy,
    int? EduRestartPolicy,
    int? TemporaryEnterpriseFeatureControlPolicy,
    int? AutomaticUpdatePolicy,
    int? MicrosoftUpdateServicePolicy,
    int ScheduledInstallDay,
    int ScheduledInstallTime,
    bool ScheduledInstallEveryWeek,
    bool ScheduledInstallFirstWeek,
    bool ScheduledInstallSecondWeek,
    bool ScheduledInstallThirdWeek,
    bool ScheduledInstallFourthWeek,
    bool ConfigureTargetRelease,
    string TargetProductVersion,
    string TargetReleaseVersion,
    int? DisableSafeguardsPolicy,
    int? PreviewBuildsPolicy,
    int? BranchReadinessLevel,
    bool ConfigureQualityDeadline,
    int QualityDeadlineDays,
    int QualityDeadlineGraceDays,
    bool QualityDeadlineNoAutoReboot,
    bool ConfigureFeatureDeadline,
    int FeatureDeadlineDays,
    int FeatureDeadlineGraceDays,
    bool FeatureDeadlineNoAutoReboot,
    string? QualityPauseStartDate,
    string? FeaturePauseStartDate,
    int? QualityDeferralDays,
    int? FeatureDeferralDays);

/// <summary>
/// The main update policy under WindowsUpdate and its AU key. The automatic update policy is 0
/// for "disabled" (NoAutoUpdate) or the AUOptions value; the install schedule is written only
/// with option 4 (scheduled install); preview builds, optional content and notification level
/// are choices written with their enabling switch.
/// </summary>
public sealed class UpdatePolicyConfiguration() : PolicyConfiguration<UpdatePolicySettings>("Windows Update policy")
{
    /// <summary>
    /// The automatic update choice is split across two values. Null writes neither; 0 writes
    /// NoAutoUpdate through Bit(true) and no AUOptions; a positive option writes Bit(false) plus
    /// the option itself. SetComplianceDeadline is switched by whether either deadline group is
    /// configured, and each group's days, grace period and no-reboot flag follow only that group's
    /// own flag.
    /// </summary>
    internal override IEnumerable<(string Key, string Name, object? Value)> ToRegistry(UpdatePolicySettings s)
    {
        // Install schedule values go out only for option 4. For example, option 3 leaves the day,
        // the time and all five week flags null.
        bool schedule = s.AutomaticUpdatePolicy == 4, quality = s.ConfigureQualityDeadline, feature = s.ConfigureFeatureDeadline;
        // An empty or null pause date becomes null. This clears the start time, and the pause
        // switch is computed from whether a date remains, so an empty string and a missing date
        // behave alike.
        string? qualityPause = string.IsNullOrEmpty(s.QualityPauseStartDate) ? null : s.QualityPauseStartDate;
        // The same rule applies to the feature pause date.
        string? featurePause = string.IsNullOrEmpty(s.FeaturePauseStartDate) ? null : s.FeaturePauseStartDate;
        return
        [
            (WU, "SetActiveHours", On(s.ConfigureActiveHours)),
            (WU, "ActiveHoursStart", s.ConfigureActiveHours ? s.ActiveHoursStart : null),
            (WU, "ActiveHoursEnd", s.ConfigureActiveHours ? s.ActiveHoursEnd : null),
            (WU, "ExcludeWUDriversInQualityUpdate", s.DriverUpdatePolicy),
            (AU, "NoAutoRebootWithLoggedOnUsers", s.SignedInRestartPolicy),
            (WU, "SetAllowOptionalContent", Set(s.OptionalContentPolicy)),
            (WU, "AllowOptionalContent", s.OptionalContentPolicy),
            (WU, "AllowAutoWindowsUpdateDownloadOverMeteredNetwork", s.MeteredDownloadPolicy),
            (WU, "SetDisablePauseUXAccess", s.PauseUpdatesAccessPolicy),
            (WU, "SetDisableUXWUAccess", s.WindowsUpdateUxAccessPolicy),
            (WU, "SetUpdateNotificationLevel", Set(s.UpdateNotificationLevelPolicy)),
            (WU, "UpdateNotificationLevel", s.UpdateNotificationLevelPolicy),
            (WU, "SetActiveHoursMaxRange", Set(s.ActiveHoursMaxRange)),
            (WU, "ActiveHoursMaxRange", s.ActiveHoursMaxRange),
            (WU, "NoUpdateNotificationsDuringActiveHours", s.NotificationActiveHoursOnlyPolicy),
            (WU, "SetEDURestart", s.EduRestartPolicy),
            (WU, "AllowTemporaryEnterpriseFeatureControl", s.TemporaryEnterpriseFeatureControlPolicy),
            (AU, "NoAutoUpdate", s.AutomaticUpdatePolicy is int option ? Bit(option == 0) : null),
            (AU, "AUOptions", s.AutomaticUpdatePolicy > 0 ? s.AutomaticUpdatePolicy : null),
            (AU, "AllowMUUpdateService", s.MicrosoftUpdateServicePolicy),
            (AU, "ScheduledInstallDay", schedule ? s.ScheduledInstallDay : null),
            (AU, "ScheduledInstallTime", schedule ? s.ScheduledInstallTime : null),
            (AU, "ScheduledInstallEveryWeek", schedule ? Bit(s.ScheduledInstallEveryWeek) : null),
            (AU, "ScheduledInstallFirstWeek", schedule ? Bit(s.ScheduledInstallFirstWeek) : null),
            (AU, "ScheduledInstallSecondWeek", schedule ? Bit(s.ScheduledInstallSecondWeek) : null),
            (AU, "ScheduledInstallThirdWeek", schedule ? Bit(s.ScheduledInstallThirdWeek) : null),
            (AU, "ScheduledInstallFourthWeek", schedule ? Bit(s.ScheduledInstallFourthWeek) : null),
            (WU, "TargetReleaseVersion", On(s.ConfigureTargetRelease)),
            (WU, "ProductVersion", s.ConfigureTargetRelease ? s.TargetProductVersion : null),
            (WU, "TargetReleaseVersionInfo", s.ConfigureTargetRelease ? s.TargetReleaseVersion : null),
            (WU, "DisableWUfBSafeguards", s.DisableSafeguardsPolicy),
            (WU, "ManagePreviewBuilds", Set(s.PreviewBuildsPolicy)),
            (WU, "ManagePreviewBuildsPolicyValue", s.PreviewBuildsPolicy),
            (WU, "BranchReadinessLevel", s.BranchReadinessLevel),
            (WU, "SetComplianceDeadline", On(quality || feature)),
            (WU, "ConfigureDeadlineForQualityUpdates", quality ? s.QualityDeadlineDays : null),
            (WU, "ConfigureDeadlineGracePeriod", quality ? s.QualityDeadlineGraceDays : null),
            (WU, "ConfigureDeadlineNoAutoRebootForQualityUpdates", quality ? Bit(s.QualityDeadlineNoAutoReboot) : null),
            (WU, "ConfigureDeadlineForFeatureUpdates", feature ? s.FeatureDeadlineDays : null),
            (WU, "ConfigureDeadlineGracePeriodForFeatureUpdates", feature ? s.FeatureDeadlineGraceDays : null),
            (WU, "ConfigureDeadlineNoAutoRebootForFeatureUpdates", feature ? Bit(s.FeatureDeadlineNoAutoReboot) : null),
            (WU, "PauseQualityUpdates", On(qualityPause != null)),
            (WU, "PauseQualityUpdatesStartTime", qualityPause),
            (WU, "PauseFeatureUpdates", On(featurePause != null)),
            (WU, "PauseFeatureUpdatesStartTime", featurePause),
            (WU, "DeferQualityUpdates", Set(s.QualityDeferralDays)),
            (WU, "DeferQualityUpdatesPeriodInDays", s.QualityDeferralDays),
            (WU, "DeferFeatureUpdates", Set(s.FeatureDeferralDays)),
            (WU, "DeferFeatureUpdatesPeriodInDays", s.FeatureDeferralDays)
        ];
    }

    /// <summary>
    /// Deadline groups read back as configured when their day count exists, not from
    /// SetComplianceDeadline. Missing values default to active hours 8 to 17, install day 0 at hour
    /// 3, deadlines of 7 days with 2 grace days, and empty strings for versions and pause dates,
    /// which ToRegistry turns back into null. When v.On reports NoAutoUpdate, the choice is 0
    /// regardless of AUOptions.
    /// </summary>
    internal override UpdatePolicySettings FromRegistry(IReadOnlyDictionary<string, object> v) => new(
        v.On("SetActiveHours"), v.Int("ActiveHoursStart") ?? 8, v.Int("ActiveHoursEnd") ?? 17,
        v.Int("ExcludeWUDriversInQualityUpdate"), v.Int("NoAutoRebootWithLoggedOnUsers"), v.Int("AllowOptionalContent"),
        v.Int("AllowAutoWindowsUpdateDownloadOverMeteredNetwork"), v.Int("SetDisablePauseUXAccess"), v.Int("SetDisableUXWUAccess"),
        v.Int("UpdateNotificationLevel"), v.Int("ActiveHoursMaxRange"), v.Int("NoUpdateNotificationsDuringActiveHours"),
        v.Int("SetEDURestart"), v.Int("AllowTemporaryEnterpriseFeatureControl"),
        v.On("NoAutoUpdate") ? 0 : v.Int("AUOptions"), v.Int("AllowMUUpdateService"),
        v.Int("ScheduledInstallDay") ?? 0, v.Int("ScheduledInstallTime") ?? 3, v.On("ScheduledInstallEveryWeek"),
        v.On("ScheduledInstallFirstWeek"), v.On("ScheduledInstallSecondWeek"), v.On("ScheduledInstallThirdWeek"), v.On("ScheduledInstallFourthWeek"),
        v.On("TargetReleaseVersion"), v.Text("ProductVersion") ?? "", v.Text("TargetReleaseVersionInfo") ?? "",
        v.Int("DisableWUfBSafeguards"), v.Int("ManagePreviewBuildsPolicyValue"), v.Int("BranchReadinessLevel"),
        v.Int("ConfigureDeadlineForQualityUpdates") != null, v.Int("ConfigureDeadlineForQualityUpdates") ?? 7,
        v.Int("ConfigureDeadlineGracePeriod") ?? 2, v.On("ConfigureDeadlineNoAutoRebootForQualityUpdates"),
        v.Int("ConfigureDeadlineForFeatureUpdates") != null, v.Int("ConfigureDeadlineForFeatureUpdates") ?? 7,
        v.Int("ConfigureDeadlineGracePeriodForFeatureUpdates") ?? 2, v.On("ConfigureDeadlineNoAutoRebootForFeatureUpdates"),
        v.Text("PauseQualityUpdatesStartTime") ?? "", v.Text("PauseFeatureUpdatesStartTime") ?? "",
        v.Int("DeferQualityUpdatesPeriodInDays"), v.Int("DeferFeatureUpdatesPeriodInDays"));
}
