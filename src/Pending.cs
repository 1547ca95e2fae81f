// Placeholders for what no issue has written yet (see PLAN.md, "Pending.cs"). Each member throws
// until its issue writes the real code; the last issue deletes this file.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml;
using NetworkDiagnostics;
using WinUpdates;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow
    {
        private string sizeFormat => throw new NotImplementedException("pending");

        private readonly ObservableCollection<SupportBundleEntryRow> supportBundleEntryRows = [];
        private bool hasLoadedPower;
        private bool hasLoadedReliability;
        private bool hasLoadedTimeline;
        private bool isLoadingPower;
        private bool isLoadingReliability;
        private bool isLoadingTimeline;


        private void ApplyCorrelationTimeline(SystemServices.Correlation.ProblemCorrelationTimeline timeline) => throw new NotImplementedException("pending");
        private void ApplyReliabilityHistory(SystemServices.Reliability.ReliabilityHistoryInfo info) => throw new NotImplementedException("pending");
        private static string GetStorageUnitText(ulong bytes, string format) => throw new NotImplementedException("pending");
        private Task LoadPluginsAsync() => throw new NotImplementedException("pending");
        private Task LoadEventsAsync() => throw new NotImplementedException("pending");
        private void SetRemoteBusy(bool busy, string message) => throw new NotImplementedException("pending");
        private void EventList_SelectionChanged(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void EventFilter_Changed(object sender, object e) => throw new NotImplementedException("pending");
        private void RefreshEventsButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ExportEventsButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void CopyEventButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void PluginList_SelectionChanged(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void RefreshPluginsButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void RunPluginButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void CreateRemotePackageButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void InspectRemoteBundleButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ExportSupportBundleButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ReliabilityActionButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ReliabilityFilter_Changed(object sender, object e) => throw new NotImplementedException("pending");
        private void RefreshReliabilityButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void RefreshTimelineButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void UpdateAutoRestartDeadlinePolicyControl_Changed(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveAutoRestartDeadlinePolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetAutoRestartDeadlinePolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void UpdateEngagedRestartPolicyControl_Changed(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveEngagedRestartPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetEngagedRestartPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveRestartNotificationPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetRestartNotificationPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void UpdateRestartNotificationPolicyControl_Changed(object sender, object e) => throw new NotImplementedException("pending");
        private void UpdatePolicyControl_Changed(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveUpdatePolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetUpdatePolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void UpdatePolicySelection_Changed(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void UpdateMaintenanceWindowPolicyControl_Changed(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveMaintenanceWindowPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetMaintenanceWindowPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void UpdateMaintenanceWindowPolicySelection_Changed(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveMaintenanceWakePolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetMaintenanceWakePolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveDeliveryOptimizationButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetDeliveryOptimizationButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void UpdateServerPolicyControl_Changed(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveUpdateServerPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetUpdateServerPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveUpdateUserPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetUpdateUserPolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void UpdateUserPolicyControl_Changed(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void SaveUpdateExperiencePolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ResetUpdateExperiencePolicyButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
    }
}

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow
    {
        // Elements the code uses that the view does not connect yet.

        // Windows Update settings pages.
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

        private Task LoadAutomaticUpdateSettingsAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdatePolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdateUserPolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdateServerPolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdateExperiencePolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdateRestartNotificationPolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdateEngagedRestartPolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdateAutoRestartDeadlinePolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdateMaintenanceSchedulerPolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadUpdateMaintenanceWindowPolicyAsync() => throw new NotImplementedException("pending");
        private Task LoadDeliveryOptimizationAsync() => throw new NotImplementedException("pending");

        private static int ReadComboTag(ComboBox comboBox, int fallback) => throw new NotImplementedException("pending");
        private static int ReadNumberBox(NumberBox numberBox, int fallback) => throw new NotImplementedException("pending");
        private static int? ToNullablePolicy(int value) => throw new NotImplementedException("pending");
        private static string FormatDatePickerValue(DatePicker picker) => throw new NotImplementedException("pending");
        private static string FormatTimePickerValue(TimePicker picker) => throw new NotImplementedException("pending");

        // Error notifications.
        private const string ErrorNotificationDatabaseCutoffKey = "ErrorNotificationDatabaseCutoff";
        private readonly ErrorNotificationReader errorNotificationReader = new();
        private readonly SettingsStore settingsStore = new();
        private bool isLoadingErrorNotifications;
        private List<ErrorNotification> displayedErrorNotifications = [];

        private List<ErrorNotification> DisplayedErrorNotifications
        {
            get => displayedErrorNotifications;
            set => displayedErrorNotifications = value;
        }

        private bool ShowStorageImpactColumns { get; set; }

        private static string FormatErrorNotificationMessage(string message) => throw new NotImplementedException("pending");
        private bool ShouldShowStorageImpactColumn(ErrorNotification notification) => throw new NotImplementedException("pending");
        private Task RefreshKernelMirrorSavedCrashCountAsync() => throw new NotImplementedException("pending");

        // Error drill-down sections.
        private List<ExpanderItem> BuildLazyErrorDrillDownSections<TGroup>(
            IReadOnlyList<TGroup> groups,
            string unattributedName,
            string attributionLabel,
            string sectionKind,
            Func<TGroup, Task> loadGroupAsync,
            Func<TGroup, List<UIElement>> createTiles) => throw new NotImplementedException("pending");

        private List<EventDetail> GetErrorDrillDownEventDetails(ErrorNotification notification) => throw new NotImplementedException("pending");
        private static bool PreserveBlockStorageKind(StorageErrorEventDetail detail) => throw new NotImplementedException("pending");
        private void FillStorageSmartGuidance(List<StorageDeviceErrorGroup> groups) => throw new NotImplementedException("pending");
        private List<PowerStabilityGroup> GetCachedPowerStabilityGroups() => throw new NotImplementedException("pending");

        private List<StorageDeviceErrorGroup> CreateFallbackStorageDeviceErrorGroups(List<EventDetail> eventDetails) => throw new NotImplementedException("pending");
        private List<BugcheckErrorGroup> CreateFallbackBugcheckErrorGroups(List<EventDetail> eventDetails) => throw new NotImplementedException("pending");
        private List<MemoryErrorGroup> CreateFallbackMemoryErrorGroups(List<EventDetail> eventDetails) => throw new NotImplementedException("pending");

        private Func<StorageDeviceErrorGroup, Task> CreateStorageDeviceLoadingCallback() => throw new NotImplementedException("pending");
        private Func<PowerStabilityGroup, Task> CreatePowerStabilityLoadingCallback() => throw new NotImplementedException("pending");
        private Func<BugcheckErrorGroup, Task> CreateBugcheckGroupLoadingCallback() => throw new NotImplementedException("pending");
        private Func<MemoryErrorGroup, Task> CreateMemoryGroupLoadingCallback() => throw new NotImplementedException("pending");

        private List<UIElement> CreateStorageDeviceTiles(StorageDeviceErrorGroup group) => throw new NotImplementedException("pending");
        private List<UIElement> CreateFallbackStorageDeviceTiles(StorageDeviceErrorGroup group) => throw new NotImplementedException("pending");
        private List<UIElement> CreatePowerStabilityTiles(PowerStabilityGroup group) => throw new NotImplementedException("pending");
        private List<UIElement> CreateBugcheckTiles(BugcheckErrorGroup group) => throw new NotImplementedException("pending");
        private List<UIElement> CreateFallbackBugcheckTiles(BugcheckErrorGroup group) => throw new NotImplementedException("pending");
        private List<UIElement> CreateMemoryTiles(MemoryErrorGroup group) => throw new NotImplementedException("pending");
        private List<UIElement> CreateFallbackMemoryTiles(MemoryErrorGroup group) => throw new NotImplementedException("pending");
    }

    /// <summary>Persists small application settings as string key/value pairs.</summary>
    public sealed class SettingsStore
    {
        public Task SetAsync(string key, string value) => throw new NotImplementedException("pending");
    }
}

namespace SysDiagWinUI3Preview
{
    /// <summary>
    /// Outcome of a confirmation dialog: whether the primary button was chosen, and the state of
    /// the optional checkbox (false when none was shown).
    /// </summary>


    public sealed record ErrorNotification(
        ErrorNotificationCategory Category,
        string LogName,
        string Provider,
        int EventId,
        string Message,
        DateTime? Time,
        DateTime? FirstSeen,
        DateTime? LastSeen,
        int EventCount,
        string? RelatedStorageDeviceName,
        string? RelatedStorageStatus);

    public enum ErrorNotificationCategory
    {
        Other,
        StorageOrDrive,
        GraphicsOrDisplay,
        Bugcheck,
        Memory,
        InstallationOrUpdate,
        PowerStability
    }

    public sealed record ErrorNotificationScanResult(
        List<ErrorNotification> Notifications,
        bool ScanAll,
        bool UsedCommittedCutoff,
        bool ScannedAdjacentDays,
        DateTime ScanFrom,
        DateTime ScanUntil,
        int EventsChecked,
        int FileErrorCount);

    public sealed class ErrorNotificationReader
    {
        public const int HistoryDays = 30;

        public static int MaxDrillDownEvents => throw new NotImplementedException("pending");

        public ErrorNotificationScanResult FindErrorsSinceCutoff(bool scanAll) => throw new NotImplementedException("pending");

        public List<EventDetail> GetEventDetails(string provider, int eventId, int maxEvents, bool scanAll) => throw new NotImplementedException("pending");
    }

    public sealed record EventDetail;

    public sealed class ExpanderItem : Microsoft.UI.Xaml.Controls.Expander
    {
    }

    public sealed record BugcheckErrorEventDetail;

    public sealed record BugcheckErrorGroup;

    public static class BugcheckErrorDiagnostics
    {
        public static BugcheckErrorEventDetail ParseEventDetail(EventDetail detail) => throw new NotImplementedException("pending");

        public static List<BugcheckErrorGroup> CreateBugcheckErrorGroups(IReadOnlyList<BugcheckErrorEventDetail> details) => throw new NotImplementedException("pending");
    }

    public sealed record MemoryErrorEventDetail;

    public sealed record MemoryErrorGroup;

    public static class MemoryErrorDiagnostics
    {
        public static string UnknownMemoryDeviceName => throw new NotImplementedException("pending");

        public static MemoryErrorEventDetail ParseEventDetail(EventDetail detail) => throw new NotImplementedException("pending");

        public static List<MemoryErrorGroup> CreateMemoryErrorGroups(IReadOnlyList<MemoryErrorEventDetail> details) => throw new NotImplementedException("pending");
    }

    public sealed record StorageErrorEventDetail;

    public sealed record StorageDeviceErrorGroup;

    public static class StorageErrorDiagnostics
    {
        public static string UnattributedDeviceName => throw new NotImplementedException("pending");

        public static StorageErrorEventDetail ParseEventDetail(EventDetail detail) => throw new NotImplementedException("pending");

        public static List<StorageDeviceErrorGroup> CreateDeviceErrorGroups(IReadOnlyList<StorageErrorEventDetail> details) => throw new NotImplementedException("pending");
    }

    public sealed record PowerStabilityGroup;

    public static class PowerStabilityDiagnostics
    {
        public static List<PowerStabilityGroup> MatchGroups(IReadOnlyList<EventDetail> eventDetails, IReadOnlyList<PowerStabilityGroup> groups) => throw new NotImplementedException("pending");
    }
}

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow
    {
        public sealed record EventRow(
            string Level,
            string Provider,
            int Id,
            string Message);

        public sealed record ReliabilityRecordRow(
            DateTime? TimeGenerated,
            string Severity,
            string Category,
            string ProductName,
            string SourceName,
            string EventIdText,
            string Message);

        public sealed record SupportBundleEntryRow(string Name, string Size);

        public sealed partial class PartitionRow
        {
            public ulong HardDiskSizeBytes => throw new NotImplementedException("pending");
            public ulong PartitionStartBytes => throw new NotImplementedException("pending");
            public PartitionStorageEntity StorageEntity => throw new NotImplementedException("pending");

            public sealed class PartitionStorageEntity
            {
                public ulong Size => throw new NotImplementedException("pending");
                public PartitionStorageCapacities Capacities => throw new NotImplementedException("pending");
            }

            public sealed class PartitionStorageCapacities
            {
                public ulong MinimumOperationalSize => throw new NotImplementedException("pending");
            }
        }
    }
}

namespace Hardware
{
}

namespace SystemServices.Plugins
{
    public sealed class CustomCollectorPlugin
    {
    }
}

namespace SystemServices.Reliability
{
    /// <summary>
    /// Reads the reliability history when constructed.
    /// </summary>
    public sealed class ReliabilityHistoryInfo
    {
        public ReliabilityHistoryInfo() => throw new NotImplementedException("pending");
    }
}

namespace SystemServices.Remote
{
    public sealed class RemoteDiagnosticsPackage
    {
        public RemoteCollectorPackageResult CreateCollectorPackage(string path, string baseDirectory) => throw new NotImplementedException("pending");
    }
    public static class RemoteCollectorPackageBuilder
    {
        public static RemoteCollectorPackageResult create(string path) => throw new NotImplementedException("pending");
    }
    public sealed record RemoteCollectorPackageResult(string FilePath, long SizeBytes, IReadOnlyList<string> Entries);
}

namespace SupportBundle
{
    public sealed class SupportBundlePrivacyOptions
    {
        public bool RedactUserName { get; init; }
        public bool RedactMachineName { get; init; }
        public bool RedactSerialNumbers { get; init; }
        public bool RedactIpAddresses { get; init; }
        public bool RedactFilePaths { get; init; }
        public bool IncludeCrashDumpSummaries { get; init; }
        public bool IncludeRawLogs { get; init; }
    }
    public sealed record SupportBundleEntry(string Name, long SizeBytes);
    public sealed record SupportBundleResult(IReadOnlyList<SupportBundleEntry> Entries, IReadOnlyList<string> Warnings);
    public sealed class SupportBundleExporter
    {
        public SupportBundleResult Create(string path, SupportBundlePrivacyOptions options) => throw new NotImplementedException("pending");
    }
    public static class SupportBundleServices
    {
        public static SupportBundleResult Create(string path, SupportBundlePrivacyOptions options) => throw new NotImplementedException("pending");
    }
}

namespace WinUpdates
{
    public sealed class UpdateUserPolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdateUserPolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }
    public sealed class UpdateExperiencePolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdateExperiencePolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }
    public sealed class UpdatePolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdatePolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }
    public sealed class UpdateRestartNotificationPolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdateRestartNotificationPolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }
    public sealed class UpdateServerPolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdateServerPolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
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
    /// Current-user (HKCU) Windows Update policy. A null policy value means "not configured".
    /// </summary>
    public sealed record UpdateUserPolicySettings(
        int? RemoveWindowsUpdateFeaturesPolicy,
        int? DisableWindowsUpdateAccessPolicy,
        int DisableWindowsUpdateAccessMode,
        int? HideInstallUpdatesAndShutdownPolicy,
        int? DefaultShutdownUpdateOptionPolicy);

    public static class UpdateServerPolicyService
    {
        public static UpdateOperationResult ApplyWindowsUpdatePolicy(UpdateServerPolicySettings requested) => throw new NotImplementedException("pending");
    }
    public static class UpdateUserPolicyService
    {
        public static UpdateOperationResult ApplyCurrentUserPolicy(UpdateUserPolicySettings requested) => throw new NotImplementedException("pending");
    }
    public sealed class DeliveryOptimizationConfiguration
    {
        public UpdateOperationResult Apply(DeliveryOptimizationSettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }
    public sealed class UpdateEngagedRestartPolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdateEngagedRestartPolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }
    public sealed class UpdateAutoRestartDeadlinePolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdateAutoRestartDeadlinePolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }
    public sealed class UpdateMaintenanceWindowPolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdateMaintenanceWindowPolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }
    public sealed class UpdateMaintenanceSchedulerPolicyConfiguration
    {
        public UpdateOperationResult Apply(UpdateMaintenanceSchedulerPolicySettings requested) => throw new NotImplementedException("pending");
        public UpdateOperationResult Reset() => throw new NotImplementedException("pending");
    }

    /// <summary>
    /// Legacy auto-restart deadline policy. A null policy value means "not configured".
    /// </summary>
    public sealed record UpdateAutoRestartDeadlinePolicySettings(
        int? AutoRestartDeadlinePolicy,
        int QualityDeadlineDays,
        int FeatureDeadlineDays);

    /// <summary>
    /// DODownloadMode policy; null removes the value.
    /// </summary>
    public sealed record DeliveryOptimizationSettings(int? DownloadMode);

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

    /// <summary>
    /// Automatic Maintenance wake-up policy; null removes the value.
    /// </summary>
    public sealed record UpdateMaintenanceSchedulerPolicySettings(int? WakeUp);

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
}
