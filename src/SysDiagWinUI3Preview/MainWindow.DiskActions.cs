/*
 * Defines the activation status types and lookup descriptors, and three confirm-then-run flows:
 * disk manager actions, volume formatting and network repair. Each flow follows the same path. It
 * checks a guard, asks for confirmation in a ContentDialog on the window's XamlRoot, and sets a
 * busy or loading state. It then runs the blocking work through Task.Run so the UI thread stays
 * free, clears the busy state and reports the result. The disk flows show the result in a dialog
 * and then reload storage. The network flow writes text to the page and refreshes network
 * diagnostics only when no exception occurred.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.Win32;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;
using Windows.UI;
#nullable enable

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Each of the eight values has exactly one matching static HardwareStatusDescriptor below, so
    /// adding a value here also needs a new descriptor instance.
    /// </summary>
    private enum HardwareStatusMode
    {
        Unknown,
        NotFound,
        Partial,
        Ok,
        Replaced,
        ProductCode,
        Unlicensed,
        Unsupported
    }

    /// <summary>
    /// Stored as the Category of an ActivationGuidance.
    /// </summary>
    private enum ActivationErrorCategory
    {
        None,
        Network,
        Policy,
        IncompleteAuthentication,
        EftCertificate,
        Licensing,
        InvalidChecksum,
        Unknown
    }

    /// <summary>
    /// Immutable pairing of a mode with its badge text, display text and background and foreground
    /// colours, so one shared instance can be reused for every display of that mode.
    /// </summary>
    private sealed class HardwareStatusDescriptor
    {
        public HardwareStatusDescriptor(HardwareStatusMode mode, string badge, string display, Windows.UI.Color background, Windows.UI.Color foreground)
        {
            Mode = mode;
            Badge = badge;
            Display = display;
            Background = background;
            Foreground = foreground;
        }

        public HardwareStatusMode Mode { get; }
        public string Badge { get; }
        public string Display { get; }
        public Windows.UI.Color Background { get; }
        public Windows.UI.Color Foreground { get; }
    }

    /// <summary>
    /// Read-only snapshot where every value is set once in the constructor. The constructor takes
    /// 25 positional arguments, and most of them are string?, so swapping two of them still
    /// compiles. Callers must keep the argument order exactly as declared. Status is the only
    /// non-nullable reference value.
    /// </summary>
    private sealed class ActivationDiagnostics
    {
        public ActivationDiagnostics(bool hasData, bool ownActivationQueryOk, string? ownActivationQueryResult, string? scriptError, string? statusText, string? statusCode, HardwareStatusDescriptor status, string? currentActionResult, string? hardwareResult, string? productAction, string? activationAction, string? osActivationResult, string? officeActivationId, string? officeActivationResult, bool isActivatedEffective, string? actionGuidance, string? actionSummary, string? btReferralReason, string? nextActionSteps, string? technicalDetails, string? observedReferences, bool hasPreAction, string? preActionOem, string? preActionScriptError, string? preActionResult)
        {
            HasData = hasData;
            OwnActivationQueryOk = ownActivationQueryOk;
            OwnActivationQueryResult = ownActivationQueryResult;
            ScriptError = scriptError;
            StatusText = statusText;
            StatusCode = statusCode;
            Status = status;
            CurrentActionResult = currentActionResult;
            HardwareResult = hardwareResult;
            ProductAction = productAction;
            ActivationAction = activationAction;
            OsActivationResult = osActivationResult;
            OfficeActivationId = officeActivationId;
            OfficeActivationResult = officeActivationResult;
            IsActivatedEffective = isActivatedEffective;
            ActionGuidance = actionGuidance;
            ActionSummary = actionSummary;
            BtReferralReason = btReferralReason;
            NextActionSteps = nextActionSteps;
            TechnicalDetails = technicalDetails;
            ObservedReferences = observedReferences;
            HasPreAction = hasPreAction;
            PreActionOem = preActionOem;
            PreActionScriptError = preActionScriptError;
            PreActionResult = preActionResult;
        }

        public bool HasData { get; }
        public bool OwnActivationQueryOk { get; }
        public string? OwnActivationQueryResult { get; }
        public string? ScriptError { get; }
        public string? StatusText { get; }
        public string? StatusCode { get; }
        public HardwareStatusDescriptor Status { get; }
        public string? CurrentActionResult { get; }
        public string? HardwareResult { get; }
        public string? ProductAction { get; }
        public string? ActivationAction { get; }
        public string? OsActivationResult { get; }
        public string? OfficeActivationId { get; }
        public string? OfficeActivationResult { get; }
        public bool IsActivatedEffective { get; }
        public string? ActionGuidance { get; }
        public string? ActionSummary { get; }
        public string? BtReferralReason { get; }
        public string? NextActionSteps { get; }
        public string? TechnicalDetails { get; }
        public string? ObservedReferences { get; }
        public bool HasPreAction { get; }
        public string? PreActionOem { get; }
        public string? PreActionScriptError { get; }
        public string? PreActionResult { get; }
    }

    /// <summary>
    /// Title, Summary and NextSteps are required strings, while BtReferralReason and
    /// TechnicalDetails may be null.
    /// </summary>
    private sealed class ActivationGuidance
    {
        public ActivationGuidance(ActivationErrorCategory category, string title, string summary, string? btReferralReason, string nextSteps, string? technicalDetails)
        {
            Category = category;
            Title = title;
            Summary = summary;
            BtReferralReason = btReferralReason;
            NextSteps = nextSteps;
            TechnicalDetails = technicalDetails;
        }

        public ActivationErrorCategory Category { get; }
        public string Title { get; }
        public string Summary { get; }
        public string? BtReferralReason { get; }
        public string NextSteps { get; }
        public string? TechnicalDetails { get; }
    }

    /// <summary>
    /// Shared static descriptors, one per HardwareStatusMode. NotFound, Partial and Unsupported
    /// share the "BACK OFFICE" badge and the same colours, differing only in Display text. Ok and
    /// Replaced share the "DIGITAL OK" badge. All colours use alpha 255, so they are fully opaque.
    /// Only Unknown builds both of its colours inline; the others take their text colour from
    /// AppColors.
    /// </summary>
    private static readonly HardwareStatusDescriptor ActivationStatusUnknown = new(HardwareStatusMode.Unknown, "ELIGIBLE?", "Hardware status not confirmed yet. Use Verify eligibility first.", Windows.UI.Color.FromArgb(255, 244, 247, 250), Windows.UI.Color.FromArgb(255, 71, 85, 105));
    private static readonly HardwareStatusDescriptor ActivationStatusNotFound = new(HardwareStatusMode.NotFound, "BACK OFFICE", "NOT FOUND", Windows.UI.Color.FromArgb(255, 254, 242, 242), AppColors.ErrorText);
    private static readonly HardwareStatusDescriptor ActivationStatusPartial = new(HardwareStatusMode.Partial, "BACK OFFICE", "PARTIAL", Windows.UI.Color.FromArgb(255, 254, 242, 242), AppColors.ErrorText);
    private static readonly HardwareStatusDescriptor ActivationStatusOk = new(HardwareStatusMode.Ok, "DIGITAL OK", "OK", Windows.UI.Color.FromArgb(255, 240, 253, 244), AppColors.SuccessText);
    private static readonly HardwareStatusDescriptor ActivationStatusReplaced = new(HardwareStatusMode.Replaced, "DIGITAL OK", "REPLACED", Windows.UI.Color.FromArgb(255, 240, 253, 244), AppColors.SuccessText);
    private static readonly HardwareStatusDescriptor ActivationStatusProductCode = new(HardwareStatusMode.ProductCode, "PRODUCT CODE", "PRODUCTCODE", Windows.UI.Color.FromArgb(255, 255, 247, 237), AppColors.WarningText);
    private static readonly HardwareStatusDescriptor ActivationStatusUnlicensed = new(HardwareStatusMode.Unlicensed, "ACTIVATE", "UNLICENSED", Windows.UI.Color.FromArgb(255, 254, 242, 242), AppColors.ErrorText);
    private static readonly HardwareStatusDescriptor ActivationStatusUnsupported = new(HardwareStatusMode.Unsupported, "BACK OFFICE", "UNSUPPORTED", Windows.UI.Color.FromArgb(255, 254, 242, 242), AppColors.ErrorText);

    /// <summary>
    /// Static, so one value is shared by every MainWindow instance for the life of the process; it
    /// starts as null.
    /// </summary>
    private static string? _activationSettingsIgnoredThisRun;

    /// <summary>
    /// Maps the operation string to a target partition style, a dialog title and a button label. It
    /// confirms every operation except RefreshDisk, then runs RunDiskOperation on the thread pool
    /// between SetDiskBusy calls. It shows the outcome and finally reloads storage.
    /// </summary>
    private async Task RunDiskManagerActionAsync(string operation, DiskManagerRow disk)
    {
        // Returns silently, with no dialog, while isEditingDisk is set.
        if (isEditingDisk)
        {
            return;
        }

        // Style code 1 goes with the two MBR operations and 2 with the two GPT operations. Any
        // other operation gets 0, which suppresses the "Target style" line in the dialog and is
        // still passed to RunDiskOperation.
        ushort targetPartitionStyle;
        switch (operation)
        {
            case "InitializeMbr":
            case "ConvertToMbr":
                targetPartitionStyle = 1;
                break;
            case "InitializeGpt":
            case "ConvertToGpt":
                targetPartitionStyle = 2;
                break;
            default:
                targetPartitionStyle = 0;
                break;
        }

        // An operation string not listed here falls back to a generic title and the "Run" label
        // instead of failing. It still reaches RunDiskOperation unchanged.
        string title = operation switch
        {
            "Online" => "Bring disk online?",
            "Offline" => "Take disk offline?",
            "SetReadOnly" => "Set disk read-only?",
            "ClearReadOnly" => "Clear disk read-only?",
            "RefreshDisk" => "Refresh disk?",
            "InitializeGpt" => "Initialize disk as GPT?",
            "InitializeMbr" => "Initialize disk as MBR?",
            "ConvertToGpt" => "Convert disk to GPT?",
            "ConvertToMbr" => "Convert disk to MBR?",
            _ => "Run disk action?"
        };

        string actionText = operation switch
        {
            "Online" => "Online",
            "Offline" => "Offline",
            "SetReadOnly" => "Set read-only",
            "ClearReadOnly" => "Clear read-only",
            "RefreshDisk" => "Refresh",
            "InitializeGpt" or "InitializeMbr" => "Initialize",
            "ConvertToGpt" or "ConvertToMbr" => "Convert",
            _ => "Run"
        };

        // RefreshDisk is the only operation that runs without confirmation.
        if (operation != "RefreshDisk")
        {
            // The warning is picked by a case-insensitive prefix match. For example,
            // "InitializeGpt" gets the partition-table warning, "ConvertToMbr" gets the empty-disk
            // warning, and "Offline" or "SetReadOnly" fall through to the live-state warning.
            string warning = operation.StartsWith("Initialize", StringComparison.OrdinalIgnoreCase)
                ? "Initializing writes a new partition table to a RAW disk. "
                : operation.StartsWith("Convert", StringComparison.OrdinalIgnoreCase)
                    ? "Conversion is only allowed for empty disks. "
                    : "This changes the live disk state. ";

            // DefaultButton is Close, so pressing Enter cancels rather than runs the action.
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = title,
                Content = $"{disk.Number}: {disk.Name}\n" +
                          $"Current style: {disk.PartitionStyle}\n" +
                          (targetPartitionStyle == 0 ? "" : "Target style: " + FormatPartitionStyleName(targetPartitionStyle) + "\n") +
                          "\n" +
                          warning +
                          "Make sure no important file operation is in progress.",
                PrimaryButtonText = actionText,
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close
            };

            if (await dialog.ShowAsync() != ContentDialogResult.Primary)
            {
                return;
            }
        }

        // The busy label combines the action label and the disk number, for example "Initialize
        // 2...".
        SetDiskBusy(true, $"{actionText} {disk.Number}...");
        var result = await Task.Run(() => RunDiskOperation(operation, disk, targetPartitionStyle));
        SetDiskBusy(false, "");
        // The result dialog is awaited before LoadStorageAsync, so the storage view reloads only
        // after the user dismisses it. It reloads whether the action succeeded or failed.
        await ShowDiskManagerResultDialogAsync(result.Success ? "Disk action complete" : "Disk action failed", FormatDiskManagerActionResult(result));
        await LoadStorageAsync();
    }

    /// <summary>
    /// Works in two stages. CollectFormatVolumeAsync gathers the new label, file system and
    /// quick-format choice, and a separate dialog then confirms the erase before FormatVolume runs
    /// on the thread pool.
    /// </summary>
    private async Task FormatVolumeAsync(PartitionRow partition)
    {
        var draft = await CollectFormatVolumeAsync(partition);
        // A null draft means the input step was abandoned, so nothing is shown or changed.
        if (draft == null)
        {
            return;
        }

        // Puts the current label next to the new one, with the disk, partition and drive letter,
        // so the user can check the target volume before erasing. Close is the default button.
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Format volume?",
            Content = $"Disk {partition.DiskNumber}, Partition {partition.PartitionNumber}\n" +
                      $"Drive letter: {partition.DriveLetter}\n" +
                      $"Current label: {FormatEmptyLabel(partition.VolumeLabel)}\n" +
                      $"New label: {FormatEmptyLabel(draft.Label)}\n" +
                      $"File system: {draft.FileSystem}\n" +
                      $"Quick format: {FormatYesNo(draft.QuickFormat)}\n\n" +
                      "Formatting erases the file system on this volume. Only continue if this is definitely the correct volume.",
            PrimaryButtonText = "Format",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        SetDiskBusy(true, "Formatting volume...");
        // The lambda captures both partition and draft, so FormatVolume receives exactly the
        // values the user just confirmed.
        var result = await Task.Run(() => FormatVolume(partition, draft));
        SetDiskBusy(false, "");
        await ShowDiskManagerResultDialogAsync(result.Success ? "Volume formatted" : "Format volume failed", FormatVolumeManagerActionResult(result));
        await LoadStorageAsync();
    }

    /// <summary>
    /// Confirms the repair described by GetNetworkRepairDescriptor, locks the network page
    /// controls, and runs NetworkRepairOperation on the thread pool. It restores the controls in a
    /// finally block, then either reports the exception or shows the formatted result and refreshes
    /// the network page.
    /// </summary>
    private async Task RunNetworkRepairAsync(string operation)
    {
        // Returns silently if a load or any other network action is already running. All seven
        // flags are checked, so only one network operation runs at a time.
        if (isLoadingNetwork || isRunningNetworkRepair || isRunningNetworkProxyAction || isRunningNetworkFirewallAction || isRunningNetworkDnsAction || isRunningNetworkIpAction || isRunningNetworkAdapterAction)
        {
            return;
        }

        var descriptor = GetNetworkRepairDescriptor(operation);
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = descriptor.Title,
            Content = descriptor.Description + Environment.NewLine + Environment.NewLine + descriptor.Warning,
            PrimaryButtonText = "Run",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        // The flag is set before the five button-update calls here and cleared before the same
        // calls in finally. Each pass therefore runs with the current flag value.
        isRunningNetworkRepair = true;
        RefreshNetworkButton.IsEnabled = false;
        UpdateNetworkProxyActionButtons();
        UpdateNetworkFirewallActionButtons();
        UpdateNetworkDnsActionButtons();
        UpdateNetworkIpActionButtons();
        UpdateNetworkAdapterActionButtons();
        NetworkProgress.IsActive = true;
        NetworkProgress.Visibility = Visibility.Visible;
        NetworkWarningText.Text = "Running network repair action: " + descriptor.Title;
        NetworkRepairResultText.Text = "Running " + descriptor.Title + "...";
        SetPageLoading(NetworkPage, "Network", true, "Running network repair...", descriptor.Description, AssistantPoseExplain);

        // The result and the exception are kept in separate variables so the finally block can
        // restore the UI before either outcome is reported.
        NetworkDiagnostics.NetworkRepairResult? result = null;
        Exception? error = null;
        try
        {
            // Task.Run with an async lambda returns the inner operation's result, so the repair
            // runs off the UI thread while this method awaits it.
            result = await Task.Run(() => new NetworkRepairOperation { operation = operation }.RunAsync());
        }
        catch (Exception ex)
        {
            error = ex;
        }
        finally
        {
            // Runs on success and on exception alike, so the progress ring, loading overlay,
            // refresh button and flag never stay in the running state.
            NetworkProgress.IsActive = false;
            NetworkProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(NetworkPage, "Network", false, "", "", AssistantPoseExplain);
            RefreshNetworkButton.IsEnabled = true;
            isRunningNetworkRepair = false;
            UpdateNetworkProxyActionButtons();
            UpdateNetworkFirewallActionButtons();
            UpdateNetworkDnsActionButtons();
            UpdateNetworkIpActionButtons();
            UpdateNetworkAdapterActionButtons();
        }

        // On an exception, the message goes to the result panel and the method returns without
        // refreshing diagnostics.
        if (error != null)
        {
            NetworkRepairResultText.Text = "Network repair failed: " + error.Message;
            NetworkWarningText.Text = "Network repair failed.";
            return;
        }

        // Reaching this point means the try block finished without an exception, so result was
        // assigned there.
        NetworkRepairResultText.Text = FormatNetworkRepairResult(result!);
        NetworkWarningText.Text = result!.Success
            ? "Network repair action completed. Refreshing network diagnostics..."
            : "Network repair action finished with errors. Review the result panel.";
        // The page is refreshed after completion with or without errors; only a thrown exception
        // skips the refresh.
        await RefreshNetworkPage();
    }
}
