/*
 * Runs the Storage page. A thread-pool scan builds a StorageInfo, and ApplyStorage spreads it over
 * the drive, volume, event and finding lists and the summary tiles. The disk manager list is built
 * from DiskManagerRow objects, each holding its partition and unallocated rows. Right-clicks on
 * disks and partitions build menus from the operations DiskManagerActions allows and hand each
 * choice to a matching action method. The isLoadingStorage and isEditingDisk flags are shared so
 * that a scan and a disk edit never enable the refresh button while the other is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Hardware;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The Storage page: disk layout with its context menus, physical drives and deep storage health.
/// </summary>
public sealed partial class MainWindow : Window
{
    /// <summary>
    /// 32 GiB, or 34,359,738,368 bytes, is the largest size accepted for a new FAT32 volume.
    /// </summary>
    private const ulong Fat32WindowsFormatLimitBytes = 32UL * 1024 * 1024 * 1024;
    /// <summary>
    /// Kept as a double so that byte-to-MiB conversions keep their fraction.
    /// </summary>
    private const double BytesPerMib = 1024 * 1024;

    /// <summary>
    /// This single instance is cleared and refilled on each scan. PartitionItem_RightTapped and
    /// PromptForSimpleVolumeAsync search it to find RAW disks and drive letters already in use.
    /// </summary>
    private readonly ObservableCollection<DiskManagerRow> diskManagerRows = [];
    /// <summary>
    /// Set only through SetDiskBusy; while it is true, context menus do not open and Refresh stays
    /// disabled.
    /// </summary>
    private bool isEditingDisk;
    private bool isLoadingStorage;
    private bool hasLoadedStorage;

    private void RefreshStorageButton_Click(object sender, RoutedEventArgs e)
    {
        // The task is discarded; scan failures are caught and shown inside LoadStorageAsync.
        _ = LoadStorageAsync();
    }

    /// <summary>
    /// Refreshes the Storage page. The flag, the button, the spinner and the loading overlay are
    /// restored in the finally block, whether the refresh succeeds or fails.
    /// </summary>
    private async Task LoadStorageAsync()
    {
        // Re-entry guard: a second refresh while a scan is running returns at once.
        if (isLoadingStorage)
        {
            return;
        }

        isLoadingStorage = true;
        RefreshStorageButton.IsEnabled = false;
        StorageHealthProgress.IsActive = true;
        StorageHealthProgress.Visibility = Visibility.Visible;
        StorageHealthWarningText.Text = "Reading disks, partitions, volumes, drive reliability counters, and storage events...";
        SetPageLoading(StoragePage, "Storage", true, "Reading storage...", "Checking disks, partition layout, volumes, drive health counters, and storage errors in the System log.", AssistantPoseThinking);

        try
        {
            // The StorageInfo constructor does the slow reading, so it runs on the thread pool.
            // The await resumes on the UI thread before ApplyStorage touches controls.
            var info = await Task.Run(() => new StorageInfo());
            ApplyStorage(info);
            // Set only after ApplyStorage succeeds, so a failed scan leaves it unchanged.
            hasLoadedStorage = true;
            LastUpdatedText.Text = $"Storage updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            StorageHealthWarningText.Text = $"Storage scan failed: {ex.Message}";
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Storage scan failed",
                Content = ex.Message,
                CloseButtonText = "Close"
            };
            await dialog.ShowAsync();
        }
        finally
        {
            StorageHealthProgress.IsActive = false;
            StorageHealthProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(StoragePage, "Storage", false, "", "", AssistantPoseThinking);
            // Stays disabled if a disk edit started while the scan was running.
            RefreshStorageButton.IsEnabled = !isEditingDisk;
            isLoadingStorage = false;
        }
    }

    private void ApplyStorage(StorageInfo info)
    {
        DiskList.ItemsSource = info.PhysicalDisks
            .Select(drive => new DiskRow(drive.FriendlyName, drive.Health, FormatBytes(drive.Size), drive.BusType, drive.MediaType, HealthBrushFor(drive.Health)))
            .ToList();

        // The collection is cleared in place rather than replaced, because other methods hold and
        // query this same instance.
        diskManagerRows.Clear();
        foreach (StorageDisk disk in info.Disks)
        {
            diskManagerRows.Add(CreateDiskManagerRow(disk));
        }
        DiskManagerList.ItemsSource = diskManagerRows;

        // Only the level "Warning" gets the warning brush; every other level is coloured critical.
        DeepStorageEventList.ItemsSource = info.Events
            .Select(item => new DeepStorageEventRow(FormatDateTime(item.Time), item.Level, item.Source, item.EventId.ToString(), item.Message,
                item.Level == "Warning" ? WarningBrush : CriticalBrush))
            .ToList();
        // Volumes without a letter sort under '~', which comes after every letter, so they land at
        // the end and show their path instead.
        DeepStorageVolumeList.ItemsSource = info.Volumes
            .OrderBy(volume => volume.DriveLetter ?? '~')
            .Select(volume => new DeepStorageVolumeRow(
                volume.DriveLetter is { } letter ? $"{letter}:" : volume.Path,
                FormatEmptyLabel(volume.Label),
                volume.FileSystem.Length == 0 ? "RAW" : volume.FileSystem,
                volume.DriveType,
                volume.Health,
                volume.OperationalStatus,
                FormatBytes(volume.Size),
                FormatBytes(volume.SizeRemaining),
                volume.FreePercent is { } free ? $"{free:0.#} %" : "Unknown",
                volume.FreePercent switch { null => MutedBrush, < 5 => CriticalBrush, < 10 => WarningBrush, _ => HealthyBrush }))
            .ToList();
        DeepStorageDiskList.ItemsSource = info.PhysicalDisks.Select(CreateDeepStorageDiskRow).ToList();
        DeepStorageFindingList.ItemsSource = info.Findings
            .Select(finding => new DeepStorageFindingRow(finding.Severity, finding.Area, finding.Title, finding.Detail, finding.Recommendation, finding.Source,
                finding.Severity switch { "Critical" => CriticalBrush, "Warning" => WarningBrush, _ => HealthyBrush }))
            .ToList();

        // Anything that is not "Warning" counts as an error. For example, 5 events with 2 warnings
        // give "3 error(s), 2 warning(s)".
        int errors = info.Events.Count(item => item.Level != "Warning");
        StorageHealthEventText.Text = $"{errors} error(s), {info.Events.Count - errors} warning(s)";
        // The first event in the list is the one reported as the latest.
        StorageHealthEventMetaText.Text = info.Events.Count == 0
            ? "No storage events in the System log in the last 30 days"
            : $"System log, last 30 days; latest {FormatDateTime(info.Events[0].Time)}";

        // Only fixed volumes with a known free percentage compete; MinBy returns null when there
        // are none, which the text below handles.
        StorageVolume? fullest = info.Volumes.Where(volume => volume.DriveType == "Fixed" && volume.FreePercent is not null).MinBy(volume => volume.FreePercent);
        StorageHealthVolumeText.Text = $"{info.Volumes.Count} volume(s)";
        StorageHealthVolumeMetaText.Text = fullest is null
            ? "No fixed volume reports its free space"
            : $"Least free: {(fullest.DriveLetter is { } letter ? $"{letter}:" : FormatEmptyLabel(fullest.Label))} {fullest.FreePercent:0.#} % free";

        // The "> 0" pattern drops both null and zero readings, which makes the null-forgiving
        // access below safe.
        StoragePhysicalDisk? hottest = info.PhysicalDisks.Where(drive => drive.Reliability?.Temperature is > 0).MaxBy(drive => drive.Reliability!.Temperature);
        StorageHealthTempText.Text = hottest is null ? "Unavailable" : $"{hottest.Reliability!.Temperature} °C";
        StorageHealthTempMetaText.Text = hottest is null
            ? "No drive reports its temperature (the counters need an elevated start)"
            : $"Hottest drive: {hottest.FriendlyName}";

        string overall = StorageInfo.OverallSeverity(info.Findings);
        StorageHealthOverallText.Text = overall;
        StorageHealthOverallText.Foreground = overall switch { "Critical" => CriticalBrush, "Warning" => WarningBrush, _ => HealthyBrush };
        StorageHealthFindingMetaText.Text =
            $"{info.Findings.Count(item => item.Severity == "Critical")} critical, {info.Findings.Count(item => item.Severity == "Warning")} warning finding(s)";
        // One warning per line; with no warnings this clears the "Reading..." text set at the
        // start of the load.
        StorageHealthWarningText.Text = string.Join("\n", info.Warnings);
    }

    private DiskManagerRow CreateDiskManagerRow(StorageDisk disk)
    {
        // Partition rows are built from the disk's layout segments in their given order, gaps
        // included.
        string style = FormatPartitionStyleName(disk.PartitionStyle);
        var flags = new List<string>();
        if (disk.IsBoot) flags.Add("Boot");
        if (disk.IsSystem) flags.Add("System");
        if (disk.IsOffline) flags.Add("Offline");
        if (disk.IsReadOnly) flags.Add("Read-only");
        List<PartitionRow> partitions = disk.Layout.Select(segment => CreatePartitionRow(disk, segment)).ToList();
        // An offline disk is coloured as a warning whatever its health says.
        return new DiskManagerRow(
            disk.Number,
            $"Disk {disk.Number}",
            disk.FriendlyName,
            disk.SerialNumber,
            disk.UniqueId,
            disk.Path,
            $"{disk.BusType} | {style} | {FormatBytes(disk.Size)}",
            style,
            disk.OperationalStatus,
            disk.Health,
            FormatBytes(disk.Size),
            FormatBytes(disk.AllocatedSize),
            flags.Count == 0 ? "None" : string.Join(", ", flags),
            disk.IsOffline ? WarningBrush : HealthBrushFor(disk.Health),
            $"{disk.NumberOfPartitions} partition(s)",
            disk.NumberOfPartitions,
            disk.IsBoot,
            disk.IsSystem,
            disk.IsOffline,
            disk.IsReadOnly,
            disk.Size,
            partitions);
    }

    /// <summary>
    /// Unallocated ranges become rows of Type "Unallocated" with partition number 0; they inherit
    /// the disk's offline and read-only state.
    /// </summary>
    internal static PartitionRow CreatePartitionRow(StorageDisk disk, StorageSegment segment)
    {
        // A layout segment without a partition is free space and becomes an "Unallocated" row.
        if (segment.Partition is not { } partition)
        {
            return new PartitionRow
            {
                DiskNumber = disk.Number,
                OffsetBytes = segment.Offset,
                SizeBytes = segment.Size,
                Type = "Unallocated",
                Status = "Free",
                SizeText = FormatBytes(segment.Size),
                OffsetText = FormatBytes(segment.Offset),
                IsOffline = disk.IsOffline,
                IsReadOnly = disk.IsReadOnly,
                DetailsText = $"Unallocated space, {FormatBytes(segment.Size)}"
            };
        }

        StorageVolume? volume = partition.Volume;
        // Usage is only computed for a volume with a positive size, which avoids a division by
        // zero.
        bool hasUsage = volume is { Size: > 0 };
        // For example, a 100 GiB volume with 25 GiB remaining gives (100 - 25) * 100 / 100 = 75 %
        // used.
        double usedPercent = hasUsage ? (volume!.Size - volume.SizeRemaining) * 100.0 / volume.Size : 0;
        // "None" is the sentinel that PartitionItem_RightTapped compares against to decide whether
        // a letter is assigned.
        string driveLetter = partition.DriveLetter is { } letter ? $"{letter}:" : "None";
        // Offline and read-only combine the partition's own flags with the disk's. UsageProgress
        // rounds the percentage, so 74.6 becomes 75.
        return new PartitionRow
        {
            DiskNumber = partition.DiskNumber,
            PartitionNumber = partition.PartitionNumber,
            OffsetBytes = partition.Offset,
            SizeBytes = partition.Size,
            Type = partition.Type,
            Status = partition.Status,
            DriveLetter = driveLetter,
            VolumeName = volume is null ? "None" : $"{(partition.DriveLetter is null ? "" : driveLetter + " ")}{FormatEmptyLabel(volume.Label)}",
            VolumePath = volume?.Path ?? "",
            VolumeLabel = volume?.Label ?? "",
            FileSystem = volume is null ? "Unknown" : volume.FileSystem.Length == 0 ? "RAW" : volume.FileSystem,
            HealthText = volume?.Health ?? "Unknown",
            SizeText = FormatBytes(partition.Size),
            OffsetText = FormatBytes(partition.Offset),
            UsedText = hasUsage ? FormatBytes(volume!.Size - volume.SizeRemaining) : "Unknown",
            FreeText = hasUsage ? FormatBytes(volume!.SizeRemaining) : "Unknown",
            UsageText = hasUsage ? $"{usedPercent:0.#} % used" : "Unknown",
            UsedPercent = usedPercent,
            FreePercent = hasUsage ? 100 - usedPercent : 0,
            UsageProgress = (int)Math.Round(usedPercent),
            HasReliableUsage = hasUsage,
            IsSystem = partition.IsSystem,
            IsBoot = partition.IsBoot,
            IsActive = partition.IsActive,
            IsOffline = partition.IsOffline || disk.IsOffline,
            IsReadOnly = partition.IsReadOnly || disk.IsReadOnly,
            DetailsText = $"Partition {partition.PartitionNumber} | {partition.Type} | {partition.Status}",
            ResizeRange = partition.SupportedSizeMin is { } minimum && partition.SupportedSizeMax is { } maximum
                ? $"{FormatBytes(minimum)} to {FormatBytes(maximum)}"
                : "Unavailable",
            SupportedSizeMinBytes = partition.SupportedSizeMin,
            SupportedSizeMaxBytes = partition.SupportedSizeMax
        };
    }

    private DeepStorageDiskRow CreateDeepStorageDiskRow(StoragePhysicalDisk drive)
    {
        StorageReliability? counters = drive.Reliability;
        // Formats a nullable counter with its unit, or "Unknown" when the drive does not report
        // it.
        static string Value<T>(T? value, string unit) where T : struct => value is null ? "Unknown" : $"{value}{unit}";
        // Uncorrected errors add read and write counts with missing ones taken as 0, so present
        // counters with both null show "0 uncorrected".
        return new DeepStorageDiskRow(
            drive.FriendlyName,
            $"{drive.MediaType} | {drive.BusType} | {FormatBytes(drive.Size)}",
            drive.Health,
            drive.OperationalStatus,
            Value(counters?.Temperature, " °C"),
            Value(counters?.TemperatureMax, " °C"),
            Value(counters?.Wear, " %"),
            counters is null ? "Unknown" : $"read {Value(counters.ReadLatencyMaxMs, " ms")}, write {Value(counters.WriteLatencyMaxMs, " ms")}",
            counters is null ? "Unknown" : $"{(counters.ReadErrorsUncorrected ?? 0) + (counters.WriteErrorsUncorrected ?? 0)} uncorrected",
            drive.FirmwareVersion.Length == 0 ? "Unknown" : drive.FirmwareVersion,
            drive.CounterStatus,
            HealthBrushFor(drive.Health));
    }

    /// <summary>
    /// Any health value other than these three falls back to the muted brush.
    /// </summary>
    private SolidColorBrush HealthBrushFor(string health) => health switch
    {
        "Healthy" => HealthyBrush,
        "Warning" => WarningBrush,
        "Unhealthy" => CriticalBrush,
        _ => MutedBrush
    };

    private void DiskManagerItem_RightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        // No menu opens while a disk edit is running.
        if (sender is not FrameworkElement { DataContext: DiskManagerRow disk } element || isEditingDisk)
        {
            return;
        }

        // Marked handled so that the tap does not also reach elements further up the tree.
        e.Handled = true;
        var flyout = new MenuFlyout();
        // Boot and system are passed as one combined flag. Every operation name not matched below
        // is shown as "Convert to MBR".
        foreach (string operation in DiskManagerActions.AvailableDiskOperations(disk.PartitionStyle, disk.NumberOfPartitions, disk.IsOffline, disk.IsReadOnly, disk.IsBoot || disk.IsSystem))
        {
            var item = new MenuFlyoutItem
            {
                Text = operation switch
                {
                    "Online" => "Bring online",
                    "Offline" => "Take offline",
                    "SetReadOnly" => "Set read-only",
                    "ClearReadOnly" => "Clear read-only",
                    "RefreshDisk" => "Refresh disk",
                    "InitializeGpt" => "Initialize as GPT",
                    "InitializeMbr" => "Initialize as MBR",
                    "ConvertToGpt" => "Convert to GPT",
                    _ => "Convert to MBR"
                }
            };
            // foreach gives each iteration its own operation variable, so each item runs the
            // operation it shows.
            item.Click += (_, _) => _ = RunDiskManagerActionAsync(operation, disk);
            flyout.Items.Add(item);
        }
        flyout.ShowAt(element, new FlyoutShowOptions { Position = e.GetPosition(element) });
    }

    private void PartitionItem_RightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        if (sender is not FrameworkElement { DataContext: PartitionRow partition } element || isEditingDisk)
        {
            return;
        }

        // Handled here so the disk item around the partition does not open its own menu.
        e.Handled = true;
        // The last argument looks the partition's disk up in diskManagerRows by number to tell
        // whether that disk is still RAW (uninitialised).
        IReadOnlyList<string> operations = DiskManagerActions.AvailablePartitionOperations(
            partition.Type == "Unallocated",
            HasVolume(partition),
            partition.DriveLetter != "None",
            IsProtectedPartition(partition),
            partition.SupportedSizeMinBytes is not null,
            partition.IsOffline || partition.IsReadOnly,
            diskManagerRows.Any(disk => disk.DiskNumber == partition.DiskNumber && disk.PartitionStyle == "RAW"));
        // The event is already marked handled, so when no operation applies, neither this menu nor
        // the disk's menu appears.
        if (operations.Count == 0)
        {
            return;
        }

        var flyout = new MenuFlyout();
        foreach (string operation in operations)
        {
            var item = new MenuFlyoutItem
            {
                Text = operation switch
                {
                    "CreateSimpleVolume" => "New simple volume...",
                    "AssignNextDriveLetter" => "Assign next drive letter",
                    "AssignSpecificDriveLetter" => "Assign drive letter...",
                    "RemoveDriveLetter" => "Remove drive letter",
                    "SetLabel" => "Set label...",
                    "Format" => "Format...",
                    "ResizePartition" => "Shrink or extend...",
                    _ => HasVolume(partition) ? "Delete volume..." : "Delete partition..."
                }
            };
            // Volume creation, labelling and formatting have their own prompt flows; every other
            // operation goes straight to RunPartitionActionAsync.
            item.Click += (_, _) => _ = operation switch
            {
                "CreateSimpleVolume" => CreateSimpleVolumeAsync(partition),
                "SetLabel" => PromptAndSetVolumeLabelAsync(partition),
                "Format" => FormatVolumeAsync(partition),
                _ => RunPartitionActionAsync(operation, partition)
            };
            flyout.Items.Add(item);
        }
        flyout.ShowAt(element, new FlyoutShowOptions { Position = e.GetPosition(element) });
    }

    /// <summary>
    /// Marks a disk action as running: the disk list and refresh button are disabled and the
    /// message shows beside the spinner. Clearing it re-enables both.
    /// </summary>
    private void SetDiskBusy(bool busy, string message)
    {
        isEditingDisk = busy;
        DiskManagerList.IsEnabled = !busy;
        // Refresh comes back only if no scan is running, which mirrors the check in
        // LoadStorageAsync.
        RefreshStorageButton.IsEnabled = !busy && !isLoadingStorage;
        StorageHealthProgress.IsActive = busy;
        StorageHealthProgress.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
        StorageHealthWarningText.Text = message;
    }

    private async Task ShowDiskManagerResultDialogAsync(string title, string message)
    {
        // The message is wrapped and selectable so long results and return codes can be copied.
        await new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = title,
            Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true },
            CloseButtonText = "Close"
        }.ShowAsync();
    }

    /// <summary>
    /// Asks for size, file system, label and an optional drive letter. Returns null on cancel or on
    /// an entry that is refused (with a dialog saying why).
    /// </summary>
    private async Task<SimpleVolumeDraft?> PromptForSimpleVolumeAsync(PartitionRow range)
    {
        string[] fileSystems = ["NTFS", "exFAT", "FAT32", "ReFS"];
        // The size starts at the whole free range, rounded down. For example, 1,500,000,000 bytes
        // is 1430.51 MiB, so the box shows 1430.
        var sizeBox = new NumberBox
        {
            Header = "Size (MiB)",
            Minimum = 1,
            Maximum = Math.Floor(BytesToMib(range.SizeBytes)),
            Value = Math.Floor(BytesToMib(range.SizeBytes)),
            SmallChange = 1,
            LargeChange = 1024,
            Width = 260,
            SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Compact
        };
        var fileSystemBox = new ComboBox { Header = "File system", Width = 260, ItemsSource = fileSystems };
        fileSystemBox.SelectedIndex = Array.FindIndex(fileSystems, item => IsDefaultFileSystem(item, "NTFS"));
        var labelBox = new TextBox { Header = "Volume label", PlaceholderText = "Optional", MaxLength = 32, Width = 320 };
        // Two characters allow forms such as "E" or "E:"; NormalizeDriveLetter decides what is
        // valid.
        var letterBox = new TextBox { Header = "Drive letter", PlaceholderText = "Next available", MaxLength = 2, Width = 220 };

        var content = new StackPanel { Spacing = 10 };
        content.Children.Add(new TextBlock { Text = $"Disk {range.DiskNumber}, unallocated space of {FormatBytes(range.SizeBytes)}", TextWrapping = TextWrapping.Wrap });
        content.Children.Add(sizeBox);
        content.Children.Add(fileSystemBox);
        content.Children.Add(labelBox);
        content.Children.Add(letterBox);
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "New simple volume",
            Content = content,
            PrimaryButtonText = "Continue",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return null;
        }

        // NumberBox reports NaN when the field is left empty or cannot be parsed.
        if (double.IsNaN(sizeBox.Value))
        {
            await ShowDiskManagerResultDialogAsync("Invalid size", "Enter a size in MiB.");
            return null;
        }
        // The size is clamped so that rounding in MibToBytes can never ask for more than the free
        // range.
        ulong sizeBytes = Math.Min(MibToBytes(sizeBox.Value), range.SizeBytes);
        string fileSystem = fileSystemBox.SelectedItem as string ?? "NTFS";
        // The check is strictly greater than the limit, so exactly 32 GiB is still accepted.
        if (fileSystem == "FAT32" && sizeBytes > Fat32WindowsFormatLimitBytes)
        {
            await ShowDiskManagerResultDialogAsync("FAT32 size limit", "Windows Disk Management does not format FAT32 volumes larger than 32 GiB.");
            return null;
        }

        // An empty letter is kept as an empty string and stands for the next available letter.
        string letter = letterBox.Text.Trim();
        if (letter.Length > 0)
        {
            if (DiskManagerActions.NormalizeDriveLetter(letter) is not { } normalized)
            {
                await ShowDiskManagerResultDialogAsync("Invalid drive letter", "Enter one letter from A through Z, or leave it empty for the next available letter.");
                return null;
            }
            letter = normalized.ToString();
            // The check covers every partition on every loaded disk, not just the target disk.
            if (AllPartitions(diskManagerRows).Any(partition => IsPartitionOnDriveLetter(partition, letter)))
            {
                await ShowDiskManagerResultDialogAsync("Drive letter already in use", letter + ": is already assigned to another volume.");
                return null;
            }
        }

        return new SimpleVolumeDraft(sizeBytes, fileSystem, labelBox.Text.Trim(), letter);
    }

    private static double BytesToMib(ulong bytes) => bytes / BytesPerMib;

    /// <summary>
    /// Rounds to the nearest byte; for example, 1.5 MiB becomes 1,572,864 bytes.
    /// </summary>
    private static ulong MibToBytes(double mib) => (ulong)Math.Round(mib * BytesPerMib);

    private static string FormatPartitionStyleName(ushort partitionStyle) => DiskManagerActions.PartitionStyleName(partitionStyle);

    /// <summary>
    /// CreatePartitionRow leaves VolumePath empty when a partition has no volume, and unallocated
    /// rows never set it.
    /// </summary>
    internal static bool HasVolume(PartitionRow partition) => !string.IsNullOrEmpty(partition.VolumePath);

    /// <summary>
    /// Boot and system partitions, and the EFI, reserved and recovery partitions Windows needs.
    /// </summary>
    internal static bool IsProtectedPartition(PartitionRow partition) =>
        partition.IsBoot || partition.IsSystem || partition.Type is "System" or "Reserved" or "Recovery";

    /// <summary>
    /// The volume's own file system, or NTFS when it has none (RAW) or it is unknown.
    /// </summary>
    private static string GuessCurrentFileSystem(PartitionRow partition) =>
        partition.FileSystem is "" or "RAW" or "Unknown" ? "NTFS" : partition.FileSystem;

    /// <summary>
    /// The extended status adds its own line only when it has text, so most results take two lines.
    /// </summary>
    private static string FormatDiskManagerActionResult(Hardware.DiskManagerActionResult result) =>
        $"{result.Operation}, disk {result.DiskNumber}: {result.Message} (return code {result.ReturnValue})" + ExtendedStatusLine(result.ExtendedStatus) +
        $"\nStatus: {result.OperationalStatus} | Health: {result.Health} | Offline: {FormatYesNo(result.IsOffline)} | Read-only: {FormatYesNo(result.IsReadOnly)}";

    private static string FormatPartitionManagerActionResult(Hardware.PartitionManagerActionResult result) =>
        $"{result.Operation}, disk {result.DiskNumber}, partition {result.PartitionNumber}: {result.Message} (return code {result.ReturnValue})" + ExtendedStatusLine(result.ExtendedStatus) +
        $"\nStatus: {result.Status} | Drive letter: {result.DriveLetter} | Offline: {FormatYesNo(result.IsOffline)} | Read-only: {FormatYesNo(result.IsReadOnly)}";

    private static string FormatVolumeManagerActionResult(Hardware.VolumeManagerActionResult result) =>
        $"{result.Operation}: {result.Message} (return code {result.ReturnValue})" + ExtendedStatusLine(result.ExtendedStatus) +
        $"\nFile system: {result.FileSystem} | Label: {FormatEmptyLabel(result.Label)}";

    private static string FormatSimpleVolumeManagerActionResult(Hardware.SimpleVolumeManagerActionResult result) =>
        $"{result.Message} (return code {result.ReturnValue})" + ExtendedStatusLine(result.ExtendedStatus) +
        $"\nDisk {result.DiskNumber}, partition {result.PartitionNumber} | Drive letter: {result.DriveLetter} | Size: {FormatBytes(result.SizeBytes)} | {result.FileSystem} | Label: {FormatEmptyLabel(result.Label)}";

    private static string ExtendedStatusLine(string extendedStatus) =>
        string.IsNullOrWhiteSpace(extendedStatus) ? "" : "\n" + extendedStatus.Trim();
}
