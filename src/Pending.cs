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
        private bool isLoadingPower;


        private AssistantAnswer BuildAssistantAnswer(string question) => throw new NotImplementedException("pending");
        private string Explain(string message, string examples) => throw new NotImplementedException("pending");
        private void SetAssistantPanelPose(string poseFile) => throw new NotImplementedException("pending");
        private void AssistantButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantButton_Tapped(object sender, TappedRoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourOverlay_SizeChanged(object sender, SizeChangedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourBackButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourSkipButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourNextButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantTourRestartButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantOpenOverviewButton_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
        private void AssistantClosePanel_Click(object sender, RoutedEventArgs e) => throw new NotImplementedException("pending");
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
