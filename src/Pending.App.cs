// Placeholders for what no issue has written yet (see PLAN.md, "Pending.cs").
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace SysDiagWinUI3Preview
{
    public sealed class ConfirmDialogResult
    {
    }
    public sealed class FormatVolumeDraft
    {
    }
    public sealed class SimpleVolumeDraft
    {
    }
    public sealed class ServicePropertiesDialog
    {
    }
    public sealed class ServicePropertiesModel
    {
    }
    public sealed class ServiceDialogActionResult
    {
    }
    public sealed class ServicePropertiesChanges
    {
    }
    public sealed class ServiceRuntimeRequest
    {
    }
    public static class AppColors
    {
    }
    public static class NativeOpenFileDialog
    {
    }
    public static class NativeSaveFileDialog
    {
    }
    public sealed class ErrorNotification
    {
    }
    public enum ErrorNotificationCategory
    {
    }
    public sealed class ErrorNotificationScanResult
    {
    }
    public sealed class ErrorNotificationReader
    {
    }
    public sealed class EventDetail
    {
    }
    public sealed class ExpanderItem : Microsoft.UI.Xaml.Controls.Expander
    {
    }
    public sealed class BugcheckErrorEventDetail
    {
    }
    public sealed class BugcheckErrorGroup
    {
    }
    public static class BugcheckErrorDiagnostics
    {
    }
    public sealed class MemoryErrorEventDetail
    {
    }
    public sealed class MemoryErrorGroup
    {
    }
    public static class MemoryErrorDiagnostics
    {
    }
    public sealed class StorageErrorEventDetail
    {
    }
    public sealed class StorageDeviceErrorGroup
    {
    }
    public static class StorageErrorDiagnostics
    {
    }
    public sealed class PowerStabilityGroup
    {
    }
    public static class PowerStabilityDiagnostics
    {
    }
    public static class DialogService
    {
    }
    public sealed class MinidumpCrash
    {
    }
    public sealed class BatteryUrgentAction
    {
    }
    public sealed class BatteryUrgentActionState
    {
    }
    public sealed class BatteryUrgentCommandResult
    {
    }
    public enum InfoBarLevel
    {
    }
    public static class InfoBarService
    {
    }
}

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow
    {
        public sealed class ServiceRow
        {
        }
        public sealed class EventRow
        {
        }
        public sealed class ReliabilityRecordRow
        {
        }
        public sealed class RepairActionRow
        {
        }
        public sealed class SecurityActionRow
        {
        }
        public sealed class SupportBundleEntryRow
        {
        }
    }
}
