/*
 * Six page-refresh routines on the main window share one pattern. A per-page loading flag blocks
 * re-entry, and a progress ring plus the page's loading overlay are shown. The diagnostics object
 * is built on a thread-pool thread through Task.Run, and its result is then applied to the page. A
 * failure writes the message into the page's warning or result text and shows a ContentDialog, and
 * the finally block puts the controls back and clears the flag. Each hasLoaded flag is set only
 * after a successful apply, and LastUpdatedText holds the time of the latest successful refresh of
 * any page.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Runs the full network scan and fills the Network page; the five action-button helpers
        /// run once before the scan and again after it.
        /// </summary>
        private async Task RefreshNetworkPage()
        {
            // A second call while a scan is in flight returns at once instead of queuing another
            // scan; the flag is cleared only in finally.
            if (isLoadingNetwork)
                return;

            isLoadingNetwork = true;
            RefreshNetworkButton.IsEnabled = false;
            // These helpers run here while isLoadingNetwork is true and again in finally after it
            // is false, so they see both the in-progress and the finished state.
            UpdateNetworkProxyActionButtons();
            UpdateNetworkFirewallActionButtons();
            UpdateNetworkDnsActionButtons();
            UpdateNetworkIpActionButtons();
            UpdateNetworkAdapterActionButtons();

            NetworkProgress.IsActive = true;
            NetworkProgress.Visibility = Visibility.Visible;
            NetworkWarningText.Text = "Running adapter, DNS, ping, traceroute, proxy, firewall, port, and local device checks...";
            SetPageLoading(NetworkPage, "Network", true, "Running network diagnostics...", "Checking adapters, DNS, ping, traceroute, proxy, firewall profile, listening ports, and local network devices.", AssistantPoseExplain);

            try
            {
                // Constructing NetworkDiagnosticsInfo runs on a thread-pool thread, which keeps
                // the window responsive; the await then continues in the caller's context, where
                // ApplyNetworkInfo updates controls.
                var info = await Task.Run(() => new NetworkDiagnostics.NetworkDiagnosticsInfo());
                ApplyNetworkInfo(info);
                // Reached only if ApplyNetworkInfo returns without throwing; an exception from
                // either step goes to the catch, and the flag keeps its previous value.
                hasLoadedNetwork = true;
                // HH gives 24-hour time, so a refresh at 2:05:09 PM shows "Network updated
                // 14:05:09".
                LastUpdatedText.Text = $"Network updated {DateTime.Now:HH:mm:ss}";
            }
            catch (Exception ex)
            {
                // The same message goes to the inline warning and to the dialog.
                NetworkWarningText.Text = $"Network diagnostics failed: {ex.Message}";
                var dialog = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Network diagnostics failed",
                    Content = ex.Message,
                    CloseButtonText = "Close"
                };
                // The finally block waits on this await, so the progress ring stays visible and
                // the refresh button stays disabled until the user closes the dialog.
                await dialog.ShowAsync();
            }
            finally
            {
                // Runs on success and on failure, so the page never stays stuck in its loading
                // state.
                NetworkProgress.IsActive = false;
                NetworkProgress.Visibility = Visibility.Collapsed;
                SetPageLoading(NetworkPage, "Network", false, "", "", AssistantPoseExplain);
                RefreshNetworkButton.IsEnabled = true;
                isLoadingNetwork = false;
                UpdateNetworkProxyActionButtons();
                UpdateNetworkFirewallActionButtons();
                UpdateNetworkDnsActionButtons();
                UpdateNetworkIpActionButtons();
                UpdateNetworkAdapterActionButtons();
            }
        }

        /// <summary>
        /// Reads battery, power plan, sleep and wake information and fills the Power page.
        /// </summary>
        private async Task RefreshPowerPage()
        {
            if (isLoadingPower)
                return;

            isLoadingPower = true;
            RefreshPowerButton.IsEnabled = false;
            // Both toggles and the battery-report button are disabled for the duration of the
            // scan.
            ToggleFastStartupButton.IsEnabled = false;
            ToggleHibernateButton.IsEnabled = false;
            BatteryReportButton.IsEnabled = false;

            PowerProgress.IsActive = true;
            PowerProgress.Visibility = Visibility.Visible;
            PowerWarningText.Text = "Reading battery, power plan, sleep states, wake timers, power requests, last wake, and recent power events...";
            SetPageLoading(PowerPage, "Power", true, "Scanning power diagnostics...", "Reading battery health, power plan, sleep states, wake timers, blockers, and recent power events.", AssistantPoseThinking);

            try
            {
                // The PowerDiagnosticsInfo constructor runs on a thread-pool thread, just as the
                // network scan does.
                var info = await Task.Run(() => new SystemServices.Power.PowerDiagnosticsInfo());
                ApplyPowerDiagnostics(info);
                hasLoadedPower = true;
                LastUpdatedText.Text = $"Power updated {DateTime.Now:HH:mm:ss}";
            }
            catch (Exception ex)
            {
                PowerWarningText.Text = $"Power diagnostics failed: {ex.Message}";
                var dialog = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Power diagnostics failed",
                    Content = ex.Message,
                    CloseButtonText = "Close"
                };
                await dialog.ShowAsync();
            }
            finally
            {
                PowerProgress.IsActive = false;
                PowerProgress.Visibility = Visibility.Collapsed;
                SetPageLoading(PowerPage, "Power", false, "", "", AssistantPoseThinking);
                RefreshPowerButton.IsEnabled = true;
                // Refresh and battery report are re-enabled directly, but the two toggles are not.
                // They are left to UpdatePowerActionButtons, which runs after isLoadingPower is
                // cleared.
                BatteryReportButton.IsEnabled = true;
                isLoadingPower = false;
                UpdatePowerActionButtons();
            }
        }

        /// <summary>
        /// Takes one performance sample. When showProgress is false, no ring, overlay or failure
        /// dialog is shown; only the status and warning texts change. A call that arrives while a
        /// sample is still running is skipped, not queued.
        /// </summary>
        private async Task RefreshPerformancePage(bool showProgress)
        {
            if (isLoadingPerformance)
                return;

            isLoadingPerformance = true;
            // Set before the flag checks below so the status reads "Sampling..." for the whole
            // sample, whether or not progress is shown.
            PerformanceLiveStatusText.Text = "Sampling...";

            if (showProgress)
            {
                PerformanceProgress.IsActive = true;
                PerformanceProgress.Visibility = Visibility.Visible;
                PerformanceWarningText.Text = "Live sampling CPU/processes, memory, disk, network, packet loss, and GPU telemetry...";
                SetPageLoading(PerformancePage, "Performance", true, "Starting live performance sampling...", "Sampling CPU, top processes, memory pressure, disk latency, network throughput, packet loss, and GPU counters.", AssistantPoseHappy);
            }

            try
            {
                var info = await Task.Run(() => new SystemServices.Performance.PerformanceDiagnosticsInfo());
                ApplyPerformanceDiagnostics(info);
                // The last successful sample is kept; a failed sample leaves the previous one in
                // place.
                latestPerformanceDiagnostics = info;
                // The open overlay window receives the same info object, and the null-conditional
                // skips this step when no overlay exists.
                performanceOverlayWindow?.ApplyPerformance(info);
                hasLoadedPerformance = true;
                LastUpdatedText.Text = $"Performance updated {DateTime.Now:HH:mm:ss}";
                // With live sampling on, a sample at 14:05:09 shows "Live 14:05:09"; with it off,
                // the text reads "Paused".
                PerformanceLiveStatusText.Text = performanceLiveEnabled ? $"Live {DateTime.Now:HH:mm:ss}" : "Paused";
            }
            catch (Exception ex)
            {
                PerformanceWarningText.Text = $"Performance diagnostics failed: {ex.Message}";
                // Only a user-visible refresh raises a dialog; a background sample that fails
                // updates only the warning text.
                if (showProgress)
                {
                    var dialog = new ContentDialog
                    {
                        XamlRoot = RootGrid.XamlRoot,
                        Title = "Performance diagnostics failed",
                        Content = ex.Message,
                        CloseButtonText = "Close"
                    };
                    await dialog.ShowAsync();
                }
            }
            finally
            {
                // The ring and overlay are cleared only when this call turned them on.
                if (showProgress)
                {
                    PerformanceProgress.IsActive = false;
                    PerformanceProgress.Visibility = Visibility.Collapsed;
                    SetPageLoading(PerformancePage, "Performance", false, "", "", AssistantPoseHappy);
                }

                isLoadingPerformance = false;
                // While sampling is paused and a sample has loaded before, the status text is set
                // back to "Paused" whatever this call's outcome.
                if (!performanceLiveEnabled && hasLoadedPerformance)
                    PerformanceLiveStatusText.Text = "Paused";
            }
        }

        /// <summary>
        /// Reads Reliability Monitor records and stability samples into the Reliability page; only
        /// the refresh button is disabled while it runs.
        /// </summary>
        private async Task RefreshReliabilityPage()
        {
            if (isLoadingReliability)
                return;

            isLoadingReliability = true;
            RefreshReliabilityButton.IsEnabled = false;

            ReliabilityProgress.IsActive = true;
            ReliabilityProgress.Visibility = Visibility.Visible;
            ReliabilityWarningText.Text = "Reading Windows Reliability Monitor records and stability index samples...";
            SetPageLoading(ReliabilityPage, "Reliability", true, "Reading reliability history...", "Collecting app crashes, Windows crashes, update failures, driver failures, hardware errors, and stability scores.", AssistantPoseExplain);

            try
            {
                // The ReliabilityHistoryInfo constructor does the reading on a thread-pool thread,
                // and ApplyReliabilityHistory fills the page afterwards.
                var info = await Task.Run(() => new SystemServices.Reliability.ReliabilityHistoryInfo());
                ApplyReliabilityHistory(info);
                hasLoadedReliability = true;
                LastUpdatedText.Text = $"Reliability updated {DateTime.Now:HH:mm:ss}";
            }
            catch (Exception ex)
            {
                ReliabilityWarningText.Text = $"Reliability history scan failed: {ex.Message}";
                var dialog = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Reliability history scan failed",
                    Content = ex.Message,
                    CloseButtonText = "Close"
                };
                await dialog.ShowAsync();
            }
            finally
            {
                ReliabilityProgress.IsActive = false;
                ReliabilityProgress.Visibility = Visibility.Collapsed;
                SetPageLoading(ReliabilityPage, "Reliability", false, "", "", AssistantPoseExplain);
                RefreshReliabilityButton.IsEnabled = true;
                isLoadingReliability = false;
            }
        }

        /// <summary>
        /// Checks repair readiness for the Repair page. Unlike the other pages, no progress text is
        /// written when it starts.
        /// </summary>
        private async Task RefreshRepairPage()
        {
            if (isLoadingRepair)
                return;

            isLoadingRepair = true;
            RefreshRepairStatusButton.IsEnabled = false;

            RepairProgress.IsActive = true;
            RepairProgress.Visibility = Visibility.Visible;
            SetPageLoading(RepairPage, "Repair", true, "Checking repair readiness...", "Checking administrator state, restore point support, Windows repair tools, update services, and driver repair options.", AssistantPoseCalm);

            try
            {
                var info = await Task.Run(() => new SystemServices.Repair.RepairCenterInfo());
                ApplyRepairStatus(info);
                hasLoadedRepair = true;
                LastUpdatedText.Text = $"Repair status updated {DateTime.Now:HH:mm:ss}";
            }
            catch (Exception ex)
            {
                // A failure goes to RepairLastResultText rather than a warning text block.
                RepairLastResultText.Text = $"Repair status failed: {ex.Message}";
                var dialog = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Repair status failed",
                    Content = ex.Message,
                    CloseButtonText = "Close"
                };
                await dialog.ShowAsync();
            }
            finally
            {
                RepairProgress.IsActive = false;
                RepairProgress.Visibility = Visibility.Collapsed;
                SetPageLoading(RepairPage, "Repair", false, "", "", AssistantPoseCalm);
                RefreshRepairStatusButton.IsEnabled = true;
                isLoadingRepair = false;
            }
        }
        /// <summary>
        /// Scans security posture for the Security page, which uses "Security posture" as its
        /// loading-overlay title.
        /// </summary>
        private async Task RefreshSecurityPage()
        {
            if (isLoadingSecurity)
                return;

            isLoadingSecurity = true;
            RefreshSecurityButton.IsEnabled = false;

            SecurityProgress.IsActive = true;
            SecurityProgress.Visibility = Visibility.Visible;
            SetPageLoading(SecurityPage, "Security posture", true, "Scanning security posture...", "Checking Defender, Firewall, BitLocker, UAC, Smart App Control, TPM/Secure Boot, and reboot state.", AssistantPoseCalm);

            try
            {
                // SecurityPostureInfo is constructed off the UI thread, and ApplySecurityPosture
                // then fills the page from it.
                var info = await Task.Run(() => new SecurityPosture.SecurityPostureInfo());
                ApplySecurityPosture(info);
                hasLoadedSecurity = true;
                LastUpdatedText.Text = $"Security updated {DateTime.Now:HH:mm:ss}";
            }
            catch (Exception ex)
            {
                SecurityWarningText.Text = $"Security scan failed: {ex.Message}";
                var dialog = new ContentDialog
                {
                    XamlRoot = RootGrid.XamlRoot,
                    Title = "Security scan failed",
                    Content = ex.Message,
                    CloseButtonText = "Close"
                };
                await dialog.ShowAsync();
            }
            finally
            {
                SecurityProgress.IsActive = false;
                SecurityProgress.Visibility = Visibility.Collapsed;
                SetPageLoading(SecurityPage, "Security posture", false, "", "", AssistantPoseCalm);
                RefreshSecurityButton.IsEnabled = true;
                // Clearing the flag last means a refresh requested while the dialog is still open
                // is ignored until the dialog closes.
                isLoadingSecurity = false;
            }
        }
    }
}
