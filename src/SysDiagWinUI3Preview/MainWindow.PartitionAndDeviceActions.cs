/*
 * Confirms and runs partition actions and Plug and Play device actions chosen in the window. Each
 * action first collects any extra input it needs, such as a drive letter, a target size, an INF
 * file or a folder, and stops quietly if that prompt is cancelled. It then shows a confirmation
 * dialog whose title and text depend on the operation string. Only when the primary button is
 * chosen does it set the section busy, run the work on a thread-pool task and report the outcome.
 * The partition path shows its result and then reloads storage, while the device path reloads
 * devices before showing its result.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using Hardware;
using LibreHardwareMonitor.Hardware;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Vortice.DXGI;
using Windows.ApplicationModel.DataTransfer;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;
using GpuSnapshot = Hardware.GpuSnapshot;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Returns with nothing changed when isEditingDisk is set, when the drive-letter or size prompt
    /// is cancelled, or when the confirmation is dismissed.
    /// </summary>
    private async Task RunPartitionActionAsync(string operation, PartitionRow partition)
    {
        if (isEditingDisk)
        {
            return;
        }

        // These defaults go to RunPartitionOperation for operations that need neither value; only
        // the two prompted operations overwrite them.
        string requestedDriveLetter = "";
        ulong requestedResizeBytes = 0ul;
        if (operation == "AssignSpecificDriveLetter")
        {
            // A null from AskDriveLetterAsync means the prompt was cancelled, so no confirmation
            // dialog appears.
            string? driveLetter = await AskDriveLetterAsync();
            if (driveLetter == null)
            {
                return;
            }

            requestedDriveLetter = driveLetter;
        }
        else if (operation == "ResizePartition")
        {
            // A null size from CollectResizeSizeAsync is treated the same way as a cancel.
            ulong? targetSize = await CollectResizeSizeAsync(partition);
            if (!targetSize.HasValue)
            {
                return;
            }

            requestedResizeBytes = targetSize.Value;
        }

        // An unrecognised operation still gets generic wording and is still passed to
        // RunPartitionOperation.
        string title = operation switch
        {
            "AssignNextDriveLetter" => "Assign drive letter?",
            "AssignSpecificDriveLetter" => "Assign drive letter?",
            "RemoveDriveLetter" => "Remove drive letter?",
            "ResizePartition" => "Resize partition?",
            "DeletePartition" => HasVolume(partition) ? "Delete volume?" : "Delete partition?",
            _ => "Run partition action?"
        };

        // Labels the confirm button and also feeds the busy text below, so "Assign" becomes
        // "Assign drive letter...".
        string primaryText = operation switch
        {
            "AssignNextDriveLetter" => "Assign",
            "AssignSpecificDriveLetter" => "Assign",
            "RemoveDriveLetter" => "Remove",
            "ResizePartition" => "Resize",
            "DeletePartition" => "Delete",
            _ => "Run"
        };

        // Always starts with the location, for example "Disk 1, Partition 2", and each branch
        // below appends operation-specific lines.
        string details = $"Disk {partition.DiskNumber}, Partition {partition.PartitionNumber}";
        if (operation == "AssignSpecificDriveLetter")
        {
            // Upper-casing here only affects the displayed text; requestedDriveLetter is passed to
            // the operation unchanged.
            details = details + "\nDrive letter: " + requestedDriveLetter.ToUpperInvariant() + ":";
        }
        else if (operation == "RemoveDriveLetter")
        {
            details = details + "\nCurrent drive letter: " + partition.DriveLetter;
        }
        else if (operation == "ResizePartition")
        {
            details += $"\nCurrent size: {FormatBytes(partition.SizeBytes)}\nTarget size: {FormatBytes(requestedResizeBytes)}\nSupported range: {partition.ResizeRange}";
        }
        else if (operation == "DeletePartition")
        {
            details += $"\nDrive letter: {partition.DriveLetter}\nVolume: {partition.VolumeName}\nSize: {FormatBytes(partition.SizeBytes)}";
        }

        // Cancel is the default button, so pressing Enter dismisses the dialog instead of
        // confirming a change to the live layout.
        ContentDialog dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = title,
            Content = details
                + (operation == "DeletePartition"
                    ? "\n\nDeleting removes this partition/volume and all data on it. "
                    : "\n\nThis changes the live partition layout. ")
                + "Make sure backups exist and no important file operation is in progress.",
            PrimaryButtonText = primaryText,
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        // Any result other than Primary, including closing with Escape, is treated as a cancel.
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        // Every operation other than resize and delete falls to the last arm, which builds its
        // text from primaryText.
        string busyText = operation switch
        {
            "ResizePartition" => "Resizing partition...",
            "DeletePartition" => "Deleting partition...",
            _ => primaryText + " drive letter..."
        };

        SetDiskBusy(true, busyText);
        // RunPartitionOperation runs on the thread pool so the window stays responsive while the
        // busy state is shown.
        PartitionManagerActionResult result = await Task.Run(() => RunPartitionOperation(operation, partition, requestedDriveLetter, requestedResizeBytes));
        SetDiskBusy(false, "");

        // The result dialog is awaited before LoadStorageAsync, so the storage view refreshes only
        // after the user closes it.
        await ShowDiskManagerResultDialogAsync(
            result.Success ? "Partition action complete" : "Partition action failed",
            FormatPartitionManagerActionResult(result));
        await LoadStorageAsync();
    }

    /// <summary>
    /// Returns with nothing done when isEditingPcie is set, when a file or folder prompt is
    /// cancelled, or when the confirmation is dismissed.
    /// </summary>
    private async Task RunPcieDeviceActionAsync(string operation, PcieRow device)
    {
        if (isEditingPcie)
        {
            return;
        }

        string title = operation switch
        {
            "Enable" => "Enable device?",
            "Disable" => "Disable device?",
            "Restart" => "Restart device?",
            "Remove" => "Remove device?",
            "InstallDriver" => "Install driver package?",
            "InstallDriversFromFolder" => "Install driver packages from folder?",
            "ExportDriver" => "Export driver package?",
            "DeleteDriver" => "Delete driver package?",
            "ScanDeviceSubtree" => "Scan this device subtree?",
            "ScanForChanges" => "Scan for hardware changes?",
            _ => "Run device action?"
        };

        string? driverInfPath = null;
        if (operation == "InstallDriver")
        {
            // Only InstallDriver asks for an INF file, using the native picker owned by this
            // window's handle; null means the picker was cancelled.
            driverInfPath = NativeOpenFileDialog.ShowInfPicker(WindowNative.GetWindowHandle(this), "Select driver INF");
            if (driverInfPath == null)
            {
                return;
            }
        }

        string? driverFolderPath = null;
        if (operation == "InstallDriversFromFolder")
        {
            // A folder of driver packages to install; null cancels the action.
            driverFolderPath = await PickFolderAsync();
            if (driverFolderPath == null)
            {
                return;
            }
        }

        string? driverExportFolder = null;
        if (operation == "ExportDriver")
        {
            // The destination for exported package files; null cancels the action.
            driverExportFolder = await PickFolderAsync();
            if (driverExportFolder == null)
            {
                return;
            }
        }

        // ScanForChanges and any unrecognised operation fall to the default text, which does not
        // name the device.
        string message = operation switch
        {
            "Disable" => device.Name + "\n\nDisabling hardware can disconnect storage, networking, USB controllers, display adapters, or other devices until it is enabled again.",
            "Restart" => device.Name + "\n\nWindows will stop and start this device. The screen, network, audio, or connected devices may briefly disconnect.",
            "Remove" => device.Name + "\n\nWindows will attempt to uninstall this device instance. It can return after a hardware scan or reboot if the hardware is still present.",
            "Enable" => device.Name + "\n\nWindows will attempt to enable this device instance.",
            "InstallDriver" => $"{device.Name}\n\nINF file:\n{driverInfPath}\n\n"
                + "Windows will add this driver package to the driver store and install it on matching devices. If the driver is not a better match, Windows may keep the current driver.",
            "InstallDriversFromFolder" => $"{device.Name}\n\nDriver folder:\n{driverFolderPath}\n\n"
                + "Windows will search this folder and its subfolders for *.inf files, add matching packages to the driver store, and install them on matching devices.",
            "ExportDriver" => $"{device.Name}\n\nDriver package: {device.InfName}\nProvider: {device.DriverProvider}\nVersion: {device.DriverVersion}\nDestination:\n{driverExportFolder}\n\n"
                + "Windows will copy the driver package files to the selected folder.",
            "DeleteDriver" => $"{device.Name}\n\nDriver package: {device.InfName}\nProvider: {device.DriverProvider}\nVersion: {device.DriverVersion}\n\n"
                + "Windows will remove this third-party driver package from the driver store and uninstall it from matching devices if possible. Windows may refuse when the package is in use.",
            "ScanDeviceSubtree" => device.Name + "\n\nWindows will scan below this device instance for hardware changes.",
            _ => "Windows will scan the system for Plug and Play hardware changes."
        };

        // Cancel is again the default button, so pressing Enter does not confirm the action.
        ContentDialog dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = title,
            Content = message,
            PrimaryButtonText = "Continue",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        SetPcieBusy(true);
        // Both stay null unless the task finishes or throws, and the result dialog below reads
        // whichever one is set.
        PnpDeviceActionResult? result = null;
        Exception? error = null;
        try
        {
            // Any exception from RunDeviceOperationAsync is caught here and stored so that it can
            // be reported in the result dialog.
            result = await Task.Run(() => RunDeviceOperationAsync(operation, device, driverInfPath, driverFolderPath, driverExportFolder));
        }
        catch (Exception ex)
        {
            error = ex;
        }
        finally
        {
            // Runs whether the operation succeeded or threw, so the busy state is always cleared
            // before the reload.
            SetPcieBusy(false);
        }

        // Devices are reloaded before the result dialog appears, so the list already shows the
        // change while the user reads the outcome.
        await LoadPcieDevicesAsync();
        // When an exception was caught, its message replaces the formatted result; result is then
        // null, so the title reads "Device action failed".
        string resultText = error != null ? error.Message : FormatPcieActionResult(result);
        await ShowPcieResultDialogAsync(
            (result?.Success ?? false) ? "Device action completed" : "Device action failed",
            resultText);
    }
}
