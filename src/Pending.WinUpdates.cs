// Placeholders for what no issue has written yet (see PLAN.md, "Pending.cs").
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace WinUpdates
{
    public sealed class UpdateOperationResult
    {
    }
    public sealed class AutomaticUpdateConfiguration
    {
    }
    public sealed class UpdateRestartController
    {
    }
    public sealed class UpdateUserPolicyConfiguration
    {
    }
    public sealed class UpdateService
    {
    }
    public sealed class UpdateServices
    {
    }
    public sealed class UpdateComponentRepair
    {
    }
    public sealed class UpdateExperiencePolicyConfiguration
    {
    }
    public sealed class UpdatePolicyConfiguration
    {
    }
    public sealed class UpdateRestartNotificationPolicyConfiguration
    {
    }
    public sealed class UpdateServerPolicyConfiguration
    {
    }
    public sealed class UpdateServerPolicySettings
    {
    }
    public sealed class UpdateUserPolicySettings
    {
    }
    public static class WinUpdateService
    {
    }
    public sealed class SysDiagCatalogAutoUpdateService
    {
    }
    public static class UpdateServerPolicyService
    {
    }
    public static class UpdateSourceStatusService
    {
    }
    public static class UpdateUserPolicyService
    {
    }
    public sealed class UpdateIssueCatalog
    {
    }
    public sealed class DeliveryOptimizationConfiguration
    {
    }
    public sealed class UpdateEngagedRestartPolicyConfiguration
    {
    }
    public sealed class UpdateAutoRestartDeadlinePolicyConfiguration
    {
    }
    public sealed class UpdateMaintenanceWindowPolicyConfiguration
    {
    }
    public sealed class UpdateMaintenanceSchedulerPolicyConfiguration
    {
    }
    public sealed class UpdateAutoRestartDeadlinePolicySettings
    {
    }
    public sealed class DeliveryOptimizationSettings
    {
    }
    public sealed class UpdateEngagedRestartPolicySettings
    {
    }
    public sealed class UpdateMaintenanceSchedulerPolicySettings
    {
    }
    public sealed class UpdateMaintenanceWindowPolicySettings
    {
    }
    public sealed class DownloadUpdates
    {
    }
    public sealed class InstallUpdates
    {
    }
    public sealed class UpdateVisibilityController
    {
    }
    public sealed class UninstallUpdates
    {
    }
    public sealed class UpdateExperiencePolicySettings
    {
    }
    public sealed class UpdateSourceManager
    {
    }
    public sealed class UpdateRestartNotificationPolicySettings
    {
    }
    public sealed class UpdatePolicySettings
    {
    }
    public sealed class UpdateHistoryReader
    {
    }
    public sealed class UpdateHistoryEntry
    {
    }
}
