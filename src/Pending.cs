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
        private static double AssistantTourImageWidth => throw new NotImplementedException("pending");

        private bool hasLoadedPower;
        private bool hasLoadedReliability;
        private bool hasLoadedTimeline;
        private bool isLoadingPower;
        private bool isLoadingReliability;
        private bool isLoadingTimeline;


        private void ApplyCorrelationTimeline(SystemServices.Correlation.ProblemCorrelationTimeline timeline) => throw new NotImplementedException("pending");
        private void ApplyReliabilityHistory(SystemServices.Reliability.ReliabilityHistoryInfo info) => throw new NotImplementedException("pending");
        private AssistantAnswer BuildAssistantAnswer(string question) => throw new NotImplementedException("pending");
        private string Explain(string message, string examples) => throw new NotImplementedException("pending");
        private void SetAssistantPanelPose(string poseFile) => throw new NotImplementedException("pending");
        private Task LoadEventsAsync() => throw new NotImplementedException("pending");
        private void AssistantButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantButton_Tapped(object sender, TappedRoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourOverlay_SizeChanged(object sender, SizeChangedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourBackButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourSkipButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourNextButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourRestartButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantOpenOverviewButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantClosePanel_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void EventList_SelectionChanged(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void EventFilter_Changed(object sender, object e) => throw new NotImplementedException("pending");
        private void RefreshEventsButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ExportEventsButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void CopyEventButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ReliabilityActionButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ReliabilityFilter_Changed(object sender, object e) => throw new NotImplementedException("pending");
        private void RefreshReliabilityButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void RefreshTimelineButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
    }
}

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow
    {
        // Elements the code uses that the view does not connect yet.

        // SysDiag application update.
        private readonly SysDiagCatalogAutoUpdateService catalogAutoUpdateService = new();
        private SysDiagCatalogAutoUpdateService.CheckResult? pendingApplicationUpdate;
        private DateTime? pendingApplicationUpdateCheckTimestamp;

        private void CommitApplicationUpdateCheck(SysDiagCatalogAutoUpdateService.CheckResult result) => throw new NotImplementedException("pending");
        private void RefreshApplicationUpdateActionButtons() => throw new NotImplementedException("pending");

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

namespace WinUpdates
{
    /// <summary>
    /// Checks the SysDiag update catalog and downloads and starts the application installer.
    /// </summary>
    public sealed class SysDiagCatalogAutoUpdateService
    {
        public sealed record CatalogManifest(string ApplicationName, string Version);

        /// <summary>
        /// Outcome of a catalog check. Manifest is set whenever UpdateAvailable is true.
        /// </summary>
        public sealed record CheckResult(
            bool Success,
            bool UpdateAvailable,
            string Message,
            CatalogManifest? Manifest)
        {
            public string? AvailableVersion => Manifest?.Version;
        }

        public sealed record DownloadInstallerResult(
            bool Success,
            string Result,
            bool RestartRequired,
            int HResult,
            string? InstallerPath)
            : UpdateOperationResult(Success, Result, RestartRequired, HResult, 0);

        public CheckResult CheckForUpdates() => throw new NotImplementedException("pending");
        public DownloadInstallerResult DownloadInstaller(CheckResult update, string? downloadDirectory, IProgress<string?>? progress) => throw new NotImplementedException("pending");
        public static UpdateOperationResult StartInstallerAndPrepareApplicationExit(CheckResult update, IProgress<string?>? progress) => throw new NotImplementedException("pending");
    }
}
