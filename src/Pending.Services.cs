// Placeholders for what no issue has written yet (see PLAN.md, "Pending.cs").
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace Services
{
    public sealed class ServiceTarget
    {
    }
    public sealed class ServiceDependencies
    {
    }
    public sealed class ServiceRecoverySettings
    {
    }
    public static class ServiceOperations
    {
    }
    public static class ServiceListCsvExporter
    {
    }
    public sealed class ServiceExportItem
    {
    }
    public sealed class ServiceOperationResult
    {
    }
    public sealed class ServiceRuntimeController
    {
    }
    public sealed class ServiceStartupConfiguration
    {
    }
    public sealed class ServiceAccount
    {
    }
    public sealed class ServiceDependencyReader
    {
    }
    public sealed class ServiceRecoveryConfiguration
    {
    }
    public sealed class ServiceAccountReader
    {
    }
    public sealed class ServiceGeneralConfiguration
    {
    }
    public sealed class ServiceLogonConfiguration
    {
    }
    public sealed class ServiceLogonSettings
    {
    }
}

namespace NetworkDiagnostics
{
    public sealed class NetworkAdapterInfo
    {
    }
    public sealed class NetworkDnsTestResult
    {
    }
    public sealed class NetworkPingSummary
    {
    }
    public sealed class NetworkTraceHop
    {
    }
    public sealed class NetworkEndpointInfo
    {
    }
    public sealed class LocalNetworkDeviceInfo
    {
    }
    public sealed class NetworkRouteInfo
    {
    }
    public sealed class NetworkProxyInfo
    {
    }
    public sealed class NetworkFirewallInfo
    {
    }
    public sealed class NetworkFirewallActionResult
    {
    }
    public sealed class NetworkFirewallActions
    {
    }
    public sealed class NetworkFirewallProfile
    {
    }
    public sealed class NetworkRepairActions
    {
    }
    public sealed class NetworkRepairResult
    {
    }
    public sealed class NetworkAdapterActionResult
    {
    }
    public sealed class NetworkIpRepairActionCatalog
    {
        public sealed class NetworkIpAction
        {
        }
    }
}
