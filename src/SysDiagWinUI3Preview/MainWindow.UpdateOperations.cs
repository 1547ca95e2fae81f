/*
 * Gathers the collectors for the power, startup, reliability, performance, repair and correlation
 * pages, plus the Windows Update actions the window can run. Each helper creates a new
 * SystemServices or WinUpdates object and makes one call on it, so no state is kept between calls
 * here. The service helpers return the UpdateServices object itself, so its state can be read
 * after EnsureRunning or CheckStatus. The reset, pause, resume and restart helpers return the
 * UpdateOperationResult of their call. The last two helpers work on the update list: one totals
 * the download sizes still pending, the other filters the user's selection.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        #region General Logic Handling

        /// <summary>
        /// Each collector below returns a newly constructed info object and passes nothing into it.
        /// </summary>
        private static SystemServices.Power.PowerDiagnosticsInfo CollectPowerDiagnostics()
        {
            return new SystemServices.Power.PowerDiagnosticsInfo();
        }

        private static SystemServices.Startup.StartupAutostartInfo CollectStartupAutostart()
        {
            return new SystemServices.Startup.StartupAutostartInfo();
        }

        private static SystemServices.Reliability.ReliabilityHistoryInfo CollectReliabilityHistory()
        {
            return new SystemServices.Reliability.ReliabilityHistoryInfo();
        }

        private static SystemServices.Performance.PerformanceDiagnosticsInfo CollectPerformanceDiagnostics()
        {
            return new SystemServices.Performance.PerformanceDiagnosticsInfo();
        }

        private static SystemServices.Repair.RepairCenterInfo CollectRepairCenter()
        {
            return new SystemServices.Repair.RepairCenterInfo();
        }

        private static SystemServices.Correlation.ProblemCorrelationTimeline CollectProblemCorrelation()
        {
            return new SystemServices.Correlation.ProblemCorrelationTimeline();
        }
        #endregion

        #region Windows Update Logic Handling

        /// <summary>
        /// Returns the same object EnsureRunning was called on, so the caller sees the service
        /// state after that call.
        /// </summary>
        private static WinUpdates.UpdateServices StartUpdateServices()
        {
            WinUpdates.UpdateServices services = new();
            services.EnsureRunning();
            return services;
        }

        /// <summary>
        /// Unlike StartUpdateServices, this calls CheckStatus instead of EnsureRunning before
        /// returning the object.
        /// </summary>
        private static WinUpdates.UpdateServices CheckUpdateServices()
        {
            WinUpdates.UpdateServices services = new();
            services.CheckStatus();
            return services;
        }

        /// <summary>
        /// Each reset helper below builds its own configuration object and returns the result of
        /// that one call.
        /// </summary>
        private static WinUpdates.UpdateOperationResult ResetUpdateCache()
        {
            return new WinUpdates.UpdateComponentRepair().ResetUpdateCache();
        }

        private static WinUpdates.UpdateOperationResult ResetUpdateExperiencePolicy()
        {
            return new WinUpdates.UpdateExperiencePolicyConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetUpdateUserPolicy()
        {
            return new WinUpdates.UpdateUserPolicyConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetUpdateServerPolicy()
        {
            return new WinUpdates.UpdateServerPolicyConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetDeliveryOptimization()
        {
            return new WinUpdates.DeliveryOptimizationConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetMaintenanceSchedulerPolicy()
        {
            return new WinUpdates.UpdateMaintenanceSchedulerPolicyConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetMaintenanceWindowPolicy()
        {
            return new WinUpdates.UpdateMaintenanceWindowPolicyConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetRestartNotificationPolicy()
        {
            return new WinUpdates.UpdateRestartNotificationPolicyConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetEngagedRestartPolicy()
        {
            return new WinUpdates.UpdateEngagedRestartPolicyConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetAutoRestartDeadlinePolicy()
        {
            return new WinUpdates.UpdateAutoRestartDeadlinePolicyConfiguration().Reset();
        }

        private static WinUpdates.UpdateOperationResult ResetUpdatePolicy()
        {
            return new WinUpdates.UpdatePolicyConfiguration().Reset();
        }

        /// <summary>
        /// Pause and Resume each run on a separate AutomaticUpdateConfiguration instance.
        /// </summary>
        private static WinUpdates.UpdateOperationResult PauseAutomaticUpdates()
        {
            return new WinUpdates.AutomaticUpdateConfiguration().Pause();
        }

        private static WinUpdates.UpdateOperationResult ResumeAutomaticUpdates()
        {
            return new WinUpdates.AutomaticUpdateConfiguration().Resume();
        }

        /// <summary>
        /// Returns the result of RestartNow from a new UpdateRestartController.
        /// </summary>
        private static WinUpdates.UpdateOperationResult RestartForUpdates()
        {
            return new WinUpdates.UpdateRestartController().RestartNow();
        }

        /// <summary>
        /// Adds MaximumDownloadSize only for updates not yet downloaded. For sizes 100
        /// (downloaded), 200 and 300, the result is 500; an empty list gives 0. The ulong sum is
        /// unchecked by default, so an overflow wraps rather than throws.
        /// </summary>
        private static ulong PendingDownloadBytes(IEnumerable<UpdateRow> updates)
        {
            return updates
                .Where(update => !update.IsDownloaded)
                .Aggregate(0UL, (total, update) => total + update.MaximumDownloadSize);
        }

        private static IEnumerable<UpdateRow> SelectedUpdates(IEnumerable<UpdateRow> updates)
        {
            // The filter is lazy, so each enumeration reads the current IsSelected flags.
            return updates.Where(update => update.IsSelected);
        }
        #endregion
    }
}
