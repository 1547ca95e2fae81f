// Placeholders for what no issue has written yet (see PLAN.md, "Pending.cs").
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace Hardware
{
    public sealed class PcieLinkInfo
    {
    }
    public sealed class PcieLinkInfoReader : IDisposable
    {
        public void Dispose() => throw new NotImplementedException("pending");
    }
    public sealed record CpuTelemetryReading
    {
    }
    public sealed record GpuTemperatureReading
    {
    }
    public sealed class TemperatureSnapshot
    {
    }
    public sealed class SensorReading
    {
    }
    public static class NvidiaTemperatureReader
    {
    }
    public static class WindowsGpuTelemetryReader
    {
    }
    public sealed class DiskManagerActionResult
    {
    }
    public sealed class DiskManagerActions
    {
    }
    public sealed class PartitionManagerActionResult
    {
    }
    public sealed class SimpleVolumeManagerActionResult
    {
    }
    public sealed class VolumeManagerActionResult
    {
    }
    public sealed class GpuSnapshot
    {
    }
    public sealed class PcieInfo
    {
    }
    public sealed class PCIe
    {
    }
    public sealed class PnpDeviceActionResult
    {
    }
    public sealed class PnpDeviceActions
    {
    }
    public sealed class PnpDeviceDetailProperty
    {
    }
    public sealed class PnpDeviceDetails
    {
    }
    public sealed class PnpDeviceDetailsReader
    {
    }
    public sealed class PnpDriverPackageDetailsReader
    {
    }
    public static class SimpleVolumeManager
    {
    }
    public static class VolumeManager
    {
    }
}

namespace DumpLogs
{
    public static class CrashDumpAnalyzer
    {
    }
    public static class CrashDumpDebugger
    {
    }
    public static class CrashDumpParser
    {
    }
}

namespace SystemServices.Performance
{
    public sealed class PerformanceDiagnosticsInfo
    {
    }
    public sealed class PerformanceTraceProfile
    {
    }
}

namespace SystemServices.Plugins
{
    public sealed class CustomCollectorPlugin
    {
    }
}

namespace SystemServices.Power
{
    public sealed class PowerDiagnosticsInfo
    {
    }
}

namespace SystemServices.Reliability
{
    public sealed class ReliabilityHistoryInfo
    {
    }
}

namespace SystemServices.Remote
{
    public sealed class RemoteDiagnosticsPackage
    {
    }
    public static class RemoteCollectorPackageBuilder
    {
    }
    public sealed class RemoteCollectorPackageResult
    {
    }
}

namespace SystemServices.Repair
{
    public sealed class RepairCenterInfo
    {
    }
}

namespace SystemServices.Startup
{
    public sealed class StartupAutostartInfo
    {
    }
    public static class StartupEntryController
    {
    }
    public sealed class StartupEntryInfo
    {
    }
    public static class StartupEntryControlService
    {
    }
    public sealed class StartupEntryControlResult
    {
    }
}

namespace SecurityPosture
{
    public sealed class SecurityPostureInfo
    {
    }
}

namespace SupportBundle
{
    public sealed class SupportBundlePrivacyOptions
    {
    }
    public sealed class SupportBundleResult
    {
    }
    public sealed class SupportBundleExporter
    {
    }
    public static class SupportBundleServices
    {
    }
}
