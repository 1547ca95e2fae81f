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

        private readonly ObservableCollection<SupportBundleEntryRow> supportBundleEntryRows = [];
        private bool hasLoadedPower;
        private bool isLoadingPower;


        private AssistantAnswer BuildAssistantAnswer(string question) => throw new NotImplementedException("pending");
        private string Explain(string message, string examples) => throw new NotImplementedException("pending");
        private void SetAssistantPanelPose(string poseFile) => throw new NotImplementedException("pending");
        private Task LoadPluginsAsync() => throw new NotImplementedException("pending");
        private void SetRemoteBusy(bool busy, string message) => throw new NotImplementedException("pending");
        private void AssistantButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantButton_Tapped(object sender, TappedRoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourOverlay_SizeChanged(object sender, SizeChangedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourBackButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourSkipButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourNextButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourRestartButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantOpenOverviewButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantClosePanel_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void PluginList_SelectionChanged(object sender, SelectionChangedEventArgs e) => throw new NotImplementedException("pending");
        private void RefreshPluginsButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void RunPluginButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void CreateRemotePackageButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void InspectRemoteBundleButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void ExportSupportBundleButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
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
    }
}

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow
    {
        public sealed record SupportBundleEntryRow(string Name, string Size);
    }
}

namespace SystemServices.Plugins
{
    public sealed class CustomCollectorPlugin
    {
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
