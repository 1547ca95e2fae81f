using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;

namespace Hardware;

/// <summary>
/// Disk manager actions through the Storage Management WMI classes (MSFT_Disk, MSFT_Partition,
/// MSFT_Volume). Each method runs synchronously, never throws, and returns the method's return
/// value with the object's state read again afterwards. Changing actions need an elevated start.
/// </summary>
public sealed class DiskManagerActions
{
    public DiskManagerActionResult Online(uint diskNumber) => RunDisk(diskNumber, "Online", "Online");

    public DiskManagerActionResult Offline(uint diskNumber) => RunDisk(diskNumber, "Offline", "Offline");

    public DiskManagerActionResult SetReadOnly(uint diskNumber, bool readOnly) =>
        RunDisk(diskNumber, readOnly ? "Set read-only" : "Clear read-only", "SetAttributes", input => input["IsReadOnly"] = readOnly);

    public DiskManagerActionResult Refresh(uint diskNumber) => RunDisk(diskNumber, "Refresh", "Refresh");

    /// <summary>
    /// Writes a new partition table (1 = MBR, 2 = GPT) to a RAW disk.
    /// </summary>
    public DiskManagerActionResult InitializeDisk(uint diskNumber, ushort partitionStyle) =>
        RunStyle(diskNumber, "Initialize", "Initialize", partitionStyle);

    /// <summary>
    /// Converts an empty disk to the given style (1 = MBR, 2 = GPT).
    /// </summary>
    public DiskManagerActionResult ConvertPartitionStyle(uint diskNumber, ushort partitionStyle) =>
        RunStyle(diskNumber, "Convert", "ConvertStyle", partitionStyle);

    /// <summary>
    /// Assigns the next free drive letter (AddAccessPath with AssignDriveLetter).
    /// </summary>
    public PartitionManagerActionResult AssignNextDriveLetter(uint diskNumber, uint partitionNumber) =>
        RunPartition(diskNumber, partitionNumber, "Assign next drive letter", "AddAccessPath", input => input["AssignDriveLetter"] = true);

    /// <summary>
    /// Assigns the given letter ("E" or "E:"); anything else is refused as an invalid parameter.
    /// </summary>
    public PartitionManagerActionResult AssignDriveLetter(uint diskNumber, uint partitionNumber, string driveLetter)
    {
        char? letter = NormalizeDriveLetter(driveLetter);
        return letter is null
            ? Refused(diskNumber, partitionNumber, "Assign drive letter", $"\"{driveLetter}\" is not a drive letter.")
            : RunPartition(diskNumber, partitionNumber, $"Assign drive letter {letter}:", "AddAccessPath", input => input["AccessPath"] = $"{letter}:\\");
    }

    /// <summary>
    /// Removes the partition's current letter ("D:"); a partition without one is refused.
    /// </summary>
    public PartitionManagerActionResult RemoveDriveLetter(uint diskNumber, uint partitionNumber, string driveLetter)
    {
        char? letter = NormalizeDriveLetter(driveLetter);
        return letter is null
            ? Refused(diskNumber, partitionNumber, "Remove drive letter", "The partition has no drive letter.")
            : RunPartition(diskNumber, partitionNumber, $"Remove drive letter {letter}:", "RemoveAccessPath", input => input["AccessPath"] = $"{letter}:\\");
    }

    /// <summary>
    /// Shrinks or extends the partition and its file system to sizeBytes.
    /// </summary>
    public PartitionManagerActionResult ResizePartition(uint diskNumber, uint partitionNumber, ulong sizeBytes) =>
        RunPartition(diskNumber, partitionNumber, "Resize partition", "Resize", input => input["Size"] = sizeBytes);

    public PartitionManagerActionResult DeletePartition(uint diskNumber, uint partitionNumber) =>
        RunPartition(diskNumber, partitionNumber, "Delete partition", "DeleteObject");

    /// <summary>
    /// Sets the file system label of the volume at volumePath (\\?\Volume{…}\); an empty label
    /// clears it.
    /// </summary>
    public VolumeManagerActionResult SetVolumeLabel(string volumePath, string label) =>
        RunVolume(volumePath, "Set label", "SetFileSystemLabel", input => input["FileSystemLabel"] = label);

    /// <summary>
    /// Formats the volume at volumePath; a quick format skips the full surface pass.
    /// </summary>
    public VolumeManagerActionResult FormatVolume(string volumePath, string fileSystem, string label, bool quickFormat) =>
        RunVolume(volumePath, $"Format {fileSystem}", "Format", input =>
        {
            input["FileSystem"] = fileSystem;
            input["FileSystemLabel"] = label;
            input["Full"] = !quickFormat;
        });

    /// <summary>
    /// Creates a partition of sizeBytes at offsetBytes (the letter given, or the next free one
    /// when blank), then quick-formats its volume.
    /// </summary>
    public SimpleVolumeManagerActionResult CreateSimpleVolume(uint diskNumber, ulong offsetBytes, ulong sizeBytes, string fileSystem, string label, string driveLetter)
    {
        char? letter = NormalizeDriveLetter(driveLetter);
        SimpleVolumeManagerActionResult Result(StorageMethodOutcome outcome, uint partitionNumber, string letterText, string message) =>
            new(outcome.ReturnValue == 0, diskNumber, partitionNumber, letterText, sizeBytes, fileSystem, label, outcome.ReturnValue, message, outcome.ExtendedStatus);

        if (!string.IsNullOrWhiteSpace(driveLetter) && letter is null)
        {
            return Result(new StorageMethodOutcome(5, "Invalid parameter", ""), 0, "None", $"\"{driveLetter}\" is not a drive letter.");
        }

        try
        {
            using ManagementObject? disk = StorageWmi.FindOne($"SELECT * FROM MSFT_Disk WHERE Number = {diskNumber}");
            if (disk is null)
            {
                return Result(StorageMethodOutcome.Failed($"Disk {diskNumber} was not found."), 0, "None", $"Disk {diskNumber} was not found.");
            }

            ushort style = StorageWmi.Get<ushort>(disk, "PartitionStyle", 0);
            StorageMethodOutcome created = StorageWmi.Invoke(disk, "CreatePartition", input =>
            {
                input["Size"] = sizeBytes;
                input["Offset"] = offsetBytes;
                if (letter is { } chosen)
                {
                    input["DriveLetter"] = chosen;
                }
                else
                {
                    input["AssignDriveLetter"] = true;
                }
                if (MbrTypeFor(style, fileSystem) is { } mbrType)
                {
                    input["MbrType"] = mbrType;
                }
            });
            if (created.ReturnValue != 0)
            {
                return Result(created, 0, "None", "Creating the partition failed: " + created.Message);
            }

            // The new partition is the one nearest the requested offset (Windows aligns it).
            List<ManagementObject> partitions = StorageWmi.Query($"SELECT * FROM MSFT_Partition WHERE DiskNumber = {diskNumber}");
            ManagementObject? partition = partitions
                .OrderBy(item => Distance(StorageWmi.Get<ulong>(item, "Offset", 0), offsetBytes))
                .FirstOrDefault();
            uint partitionNumber = partition is null ? 0 : StorageWmi.Get<uint>(partition, "PartitionNumber", 0);
            string letterText = partition is not null && StorageWmi.DriveLetter(partition) is { } assigned ? $"{assigned}:" : "None";
            ManagementObject? volume = partition is null ? null : WaitForVolume(partition);
            if (volume is null)
            {
                return Result(StorageMethodOutcome.Failed("No volume appeared"), partitionNumber, letterText,
                    "The partition was created, but Windows did not expose its volume for formatting. Format it from the partition menu.");
            }

            StorageMethodOutcome formatted = StorageWmi.Invoke(volume, "Format", input =>
            {
                input["FileSystem"] = fileSystem;
                input["FileSystemLabel"] = label;
                input["Full"] = false;
            });
            return Result(formatted, partitionNumber, letterText, formatted.ReturnValue == 0
                ? "Partition created and formatted."
                : "The partition was created, but formatting failed: " + formatted.Message);
        }
        catch (Exception ex)
        {
            return Result(StorageMethodOutcome.Failed(ex.Message), 0, "None", ex.Message);
        }
    }

    /// <summary>
    /// Accepts "e", "E", "E:" or "E:\"; returns the upper-case letter, or null for anything else
    /// (including "None").
    /// </summary>
    internal static char? NormalizeDriveLetter(string? value)
    {
        string text = (value ?? "").Trim().TrimEnd('\\', '/').TrimEnd(':');
        return text.Length == 1 && char.IsAsciiLetter(text[0]) ? char.ToUpperInvariant(text[0]) : null;
    }

    /// <summary>
    /// MBR disks (style 1) need a partition type: FAT32 (12) for FAT32, IFS (7) otherwise. GPT
    /// disks take the default basic data type, so null.
    /// </summary>
    internal static ushort? MbrTypeFor(ushort partitionStyle, string fileSystem) =>
        partitionStyle != 1 ? null : string.Equals(fileSystem, "FAT32", StringComparison.OrdinalIgnoreCase) ? (ushort)12 : (ushort)7;

    /// <summary>
    /// Display name of a partition style: 0 RAW, 1 MBR, 2 GPT.
    /// </summary>
    public static string PartitionStyleName(ushort partitionStyle) => partitionStyle switch
    {
        0 => "RAW",
        1 => "MBR",
        2 => "GPT",
        _ => "Unknown"
    };

    /// <summary>
    /// The disk operations that make sense for a disk in this state, in menu order. RAW disks can
    /// only be initialized; conversion needs an empty disk; the boot/system disk is never taken
    /// offline or made read-only.
    /// </summary>
    public static IReadOnlyList<string> AvailableDiskOperations(string partitionStyle, uint partitionCount, bool isOffline, bool isReadOnly, bool isBootOrSystem)
    {
        var operations = new List<string>();
        if (isOffline || !isBootOrSystem)
        {
            operations.Add(isOffline ? "Online" : "Offline");
        }
        if (isReadOnly || !isBootOrSystem)
        {
            operations.Add(isReadOnly ? "ClearReadOnly" : "SetReadOnly");
        }
        operations.Add("RefreshDisk");
        if (!isOffline && !isReadOnly && partitionStyle == "RAW")
        {
            operations.AddRange(["InitializeGpt", "InitializeMbr"]);
        }
        else if (!isOffline && !isReadOnly && partitionCount == 0)
        {
            operations.Add(partitionStyle == "GPT" ? "ConvertToMbr" : "ConvertToGpt");
        }
        return operations;
    }

    /// <summary>
    /// The partition operations that make sense for a row, in menu order. Unallocated space only
    /// takes a new volume, and only on an initialized (not RAW) disk; protected (boot/system)
    /// partitions keep their letter, size and data.
    /// </summary>
    public static IReadOnlyList<string> AvailablePartitionOperations(bool isUnallocated, bool hasVolume, bool hasDriveLetter, bool isProtected, bool canResize, bool isOfflineOrReadOnly, bool isRawDisk)
    {
        if (isUnallocated)
        {
            return isOfflineOrReadOnly || isRawDisk ? [] : ["CreateSimpleVolume"];
        }
        var operations = new List<string>();
        if (isOfflineOrReadOnly)
        {
            return operations;
        }
        if (hasVolume && !isProtected)
        {
            operations.Add(hasDriveLetter ? "RemoveDriveLetter" : "AssignNextDriveLetter");
            operations.Add("AssignSpecificDriveLetter");
        }
        if (hasVolume)
        {
            operations.Add("SetLabel");
        }
        if (hasVolume && !isProtected)
        {
            operations.Add("Format");
        }
        if (canResize)
        {
            operations.Add("ResizePartition");
        }
        if (!isProtected)
        {
            operations.Add("DeletePartition");
        }
        return operations;
    }

    private static ulong Distance(ulong a, ulong b) => a > b ? a - b : b - a;

    /// <summary>
    /// A new partition's volume arrives a moment after the partition; this waits up to about
    /// five seconds for it.
    /// </summary>
    private static ManagementObject? WaitForVolume(ManagementObject partition)
    {
        for (int attempt = 0; attempt < 10; attempt++)
        {
            ManagementObject? volume = partition.GetRelated("MSFT_Volume").Cast<ManagementObject>().FirstOrDefault();
            if (volume is not null)
            {
                return volume;
            }
            Thread.Sleep(500);
        }
        return null;
    }

    private static DiskManagerActionResult RunStyle(uint diskNumber, string verb, string method, ushort partitionStyle)
    {
        string operation = $"{verb} {PartitionStyleName(partitionStyle)}";
        if (partitionStyle is not (1 or 2))
        {
            return new DiskManagerActionResult(false, diskNumber, operation, 5, "Invalid parameter: the partition style must be MBR or GPT.", "Unknown", "Unknown", false, false, "");
        }
        return RunDisk(diskNumber, operation, method, input => input["PartitionStyle"] = partitionStyle);
    }

    private static DiskManagerActionResult RunDisk(uint diskNumber, string operation, string method, Action<ManagementBaseObject>? fill = null)
    {
        string query = $"SELECT * FROM MSFT_Disk WHERE Number = {diskNumber}";
        StorageMethodOutcome outcome = Run(query, $"Disk {diskNumber} was not found.", method, fill);
        ManagementObject? disk = TryFind(query);
        return new DiskManagerActionResult(
            outcome.ReturnValue == 0,
            diskNumber,
            operation,
            outcome.ReturnValue,
            outcome.Message,
            disk is null ? "Unknown" : StorageInfo.OperationalStatusName(StorageWmi.Codes(disk, "OperationalStatus")),
            disk is null ? "Unknown" : StorageInfo.HealthName(StorageWmi.Get<ushort>(disk, "HealthStatus", 5)),
            disk is not null && StorageWmi.Get(disk, "IsOffline", false),
            disk is not null && StorageWmi.Get(disk, "IsReadOnly", false),
            outcome.ExtendedStatus);
    }

    private static PartitionManagerActionResult RunPartition(uint diskNumber, uint partitionNumber, string operation, string method, Action<ManagementBaseObject>? fill = null)
    {
        string query = $"SELECT * FROM MSFT_Partition WHERE DiskNumber = {diskNumber} AND PartitionNumber = {partitionNumber}";
        StorageMethodOutcome outcome = Run(query, $"Partition {partitionNumber} on disk {diskNumber} was not found.", method, fill);
        ManagementObject? partition = TryFind(query);
        return new PartitionManagerActionResult(
            outcome.ReturnValue == 0,
            diskNumber,
            partitionNumber,
            operation,
            outcome.ReturnValue,
            outcome.Message,
            partition is null ? "Not found" : StorageInfo.PartitionStatusName(StorageWmi.Get<ushort>(partition, "OperationalStatus", 0)),
            partition is not null && StorageWmi.Get(partition, "IsOffline", false),
            partition is not null && StorageWmi.Get(partition, "IsReadOnly", false),
            partition is not null && StorageWmi.DriveLetter(partition) is { } letter ? $"{letter}:" : "None",
            outcome.ExtendedStatus);
    }

    private static VolumeManagerActionResult RunVolume(string volumePath, string operation, string method, Action<ManagementBaseObject> fill)
    {
        if (string.IsNullOrWhiteSpace(volumePath))
        {
            return new VolumeManagerActionResult(false, volumePath, operation, 5, "Invalid parameter: the partition has no volume path.", "Unknown", "", "");
        }
        string query = "SELECT * FROM MSFT_Volume WHERE Path = " + StorageWmi.Quote(volumePath);
        StorageMethodOutcome outcome = Run(query, $"Volume {volumePath} was not found.", method, fill);
        ManagementObject? volume = TryFind(query);
        return new VolumeManagerActionResult(
            outcome.ReturnValue == 0,
            volumePath,
            operation,
            outcome.ReturnValue,
            outcome.Message,
            volume is null ? "Unknown" : StorageWmi.Text(volume, "FileSystem"),
            volume is null ? "" : StorageWmi.Text(volume, "FileSystemLabel"),
            outcome.ExtendedStatus);
    }

    private static StorageMethodOutcome Run(string query, string notFound, string method, Action<ManagementBaseObject>? fill)
    {
        try
        {
            using ManagementObject? target = StorageWmi.FindOne(query);
            return target is null ? StorageMethodOutcome.Failed(notFound) : StorageWmi.Invoke(target, method, fill);
        }
        catch (Exception ex)
        {
            return StorageMethodOutcome.Failed(ex.Message);
        }
    }

    private static ManagementObject? TryFind(string query)
    {
        try
        {
            return StorageWmi.FindOne(query);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static PartitionManagerActionResult Refused(uint diskNumber, uint partitionNumber, string operation, string message) =>
        new(false, diskNumber, partitionNumber, operation, 5, message, "Unknown", false, false, "None", "");
}
