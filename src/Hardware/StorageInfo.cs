/*
 * Builds a Windows storage snapshot from the Storage Management WMI classes and turns it into
 * records and ranked findings. The constructor reads volumes first, then partitions, then disks.
 * That order matters: each partition is matched to a volume through its access paths, and each
 * disk gets a layout of its own partitions and the unallocated gaps between them. An exception in
 * any of those three reads leaves the constructor. Physical drives and events are read through
 * Section instead, which turns a failure into a Warnings line and an empty list. BuildFindings and
 * OverallSeverity then judge the collected lists, and static mappers turn WMI numeric codes into
 * the names the records hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Hardware;

/// <summary>
/// DriveType, Health and OperationalStatus hold names from DriveTypeName, HealthName and
/// OperationalStatusName, not raw codes. Path is the string ReadPartition looks for among a
/// partition's access paths. FreePercent example: Size 200 and SizeRemaining 30 give 15.
/// </summary>
public sealed record StorageVolume(
    string Path,
    char? DriveLetter,
    string Label,
    string FileSystem,
    string DriveType,
    string Health,
    string OperationalStatus,
    ulong Size,
    ulong SizeRemaining)
{
    /// <summary>
    /// Null when the volume reports no size (RAW or unmounted).
    /// </summary>
    public double? FreePercent => Size == 0 ? null : SizeRemaining * 100.0 / Size;
}

/// <summary>
/// One partition; Volume is null when no volume sits on it. The supported size range is read
/// only for NTFS or RAW volumes (the only ones Windows resizes) and is null otherwise.
/// </summary>
public sealed record StoragePartition(
    uint DiskNumber,
    uint PartitionNumber,
    ulong Offset,
    ulong Size,
    string Type,
    string Status,
    char? DriveLetter,
    IReadOnlyList<string> AccessPaths,
    bool IsSystem,
    bool IsBoot,
    bool IsActive,
    bool IsOffline,
    bool IsReadOnly,
    StorageVolume? Volume,
    ulong? SupportedSizeMin,
    ulong? SupportedSizeMax);

/// <summary>
/// One range of a disk's layout: a partition, or unallocated space when Partition is null.
/// </summary>
public sealed record StorageSegment(ulong Offset, ulong Size, StoragePartition? Partition);

/// <summary>
/// PartitionStyle stays a raw code, unlike BusType, Health and OperationalStatus, which hold names.
/// Layout is built by BuildLayout from the partitions whose DiskNumber equals Number.
/// </summary>
public sealed record StorageDisk(
    uint Number,
    string FriendlyName,
    string SerialNumber,
    string UniqueId,
    string Path,
    string BusType,
    ushort PartitionStyle,
    string OperationalStatus,
    string Health,
    ulong Size,
    ulong AllocatedSize,
    uint NumberOfPartitions,
    bool IsBoot,
    bool IsSystem,
    bool IsOffline,
    bool IsReadOnly,
    IReadOnlyList<StorageSegment> Layout);

/// <summary>
/// Drive health counters; each value is null when the drive does not report it.
/// </summary>
public sealed record StorageReliability(
    int? Temperature,
    int? TemperatureMax,
    int? Wear,
    ulong? ReadErrorsUncorrected,
    ulong? WriteErrorsUncorrected,
    ulong? ReadLatencyMaxMs,
    ulong? WriteLatencyMaxMs);

/// <summary>
/// One physical drive; Reliability is null when its counters could not be read, and
/// CounterStatus says why.
/// </summary>
public sealed record StoragePhysicalDisk(
    string DeviceId,
    string FriendlyName,
    string MediaType,
    string BusType,
    string Health,
    string OperationalStatus,
    ulong Size,
    string FirmwareVersion,
    StorageReliability? Reliability,
    string CounterStatus);

/// <summary>
/// Level and Source are compared as text in BuildFindings: Level against "Critical" and "Error",
/// Source against "disk" and names ending in "Ntfs".
/// </summary>
public sealed record StorageEvent(DateTime? Time, string Level, string Source, int EventId, string Message);

/// <summary>
/// Severity is "Critical", "Warning" or "Info".
/// </summary>
public sealed record StorageFinding(string Severity, string Area, string Title, string Detail, string Recommendation, string Source);

/// <summary>
/// Storage snapshot, collected when constructed: disks with their partition layout, volumes,
/// physical drives with reliability counters, storage events of the last 30 days in the System log,
/// and the findings drawn from them. Throws when the disks, partitions or volumes cannot be read;
/// a failed drive or event section only adds a line to Warnings.
/// </summary>
public sealed class StorageInfo
{
    /// <summary>
    /// Gaps smaller than this are alignment slack and partition-table areas, not usable space.
    /// </summary>
    internal const ulong MinimumUnallocatedBytes = 16UL * 1024 * 1024;

    /// <summary>
    /// Provider names joined into the XPath filter in ReadEvents. Both "Ntfs" and
    /// "Microsoft-Windows-Ntfs" end in "Ntfs", so event 55 from either counts as file-system damage
    /// in BuildFindings.
    /// </summary>
    private static readonly string[] EventSources = ["disk", "Ntfs", "Microsoft-Windows-Ntfs", "stornvme", "storahci", "storport", "volmgr", "iaStorA", "iaStorAC", "partmgr"];

    /// <summary>
    /// Sorted by disk number. Partitions are not exposed separately and are reached only through
    /// each disk's Layout.
    /// </summary>
    public IReadOnlyList<StorageDisk> Disks { get; }
    public IReadOnlyList<StorageVolume> Volumes { get; }
    /// <summary>
    /// Empty when the physical-drive section failed; Warnings then says why.
    /// </summary>
    public IReadOnlyList<StoragePhysicalDisk> PhysicalDisks { get; }
    public IReadOnlyList<StorageEvent> Events { get; }
    /// <summary>
    /// Never empty, because BuildFindings adds an Info finding when nothing is wrong. Sorted with
    /// Critical first.
    /// </summary>
    public IReadOnlyList<StorageFinding> Findings { get; }
    /// <summary>
    /// Lines added by Section for each part that could not be read; empty when both optional
    /// sections succeed.
    /// </summary>
    public IReadOnlyList<string> Warnings { get; }

    public StorageInfo()
    {
        // Shared by both Section calls so each failure adds its own line.
        var warnings = new List<string>();
        // Read before partitions, because ReadPartition needs the finished volume list to attach
        // volumes.
        Volumes = StorageWmi.Query("SELECT * FROM MSFT_Volume").Select(ReadVolume).ToList();
        // Read before disks, because ReadDisk picks the partitions with its own disk number to
        // build the layout.
        List<StoragePartition> partitions = StorageWmi.Query("SELECT * FROM MSFT_Partition").Select(item => ReadPartition(item, Volumes)).ToList();
        Disks = StorageWmi.Query("SELECT * FROM MSFT_Disk")
            .Select(item => ReadDisk(item, partitions))
            .OrderBy(disk => disk.Number)
            .ToList();
        // Needs no earlier data. A failure here yields an empty list and a warning, not an
        // exception.
        PhysicalDisks = Section(warnings, "Physical drives", ReadPhysicalDisks);
        Events = Section(warnings, "Storage events", ReadEvents);
        // Built from whatever was collected, so a failed section simply contributes no findings.
        Findings = BuildFindings(Disks, PhysicalDisks, Volumes, Events);
        Warnings = warnings;
    }

    /// <summary>
    /// Orders the partitions by offset and puts an unallocated segment into every gap of at
    /// least MinimumUnallocatedBytes, including the space after the last partition. Partitions
    /// nested in others (MBR logical drives) do not open a gap.
    /// </summary>
    public static IReadOnlyList<StorageSegment> BuildLayout(ulong diskSize, IEnumerable<StoragePartition> partitions)
    {
        var segments = new List<StorageSegment>();
        // Furthest partition end seen so far. A gap is measured from here, not from the previous
        // partition's end.
        ulong end = 0;
        // Example: a 100 MiB disk with partitions at 1 MiB (50 MiB) and 51 MiB (10 MiB). The 1 MiB
        // lead-in is under the minimum and is skipped. No gap lies between the two. The trailing
        // 39 MiB from 61 MiB is added.
        foreach (StoragePartition partition in partitions.OrderBy(item => item.Offset))
        {
            // For a partition nested in an earlier one, Offset is below end, so AddGap adds
            // nothing.
            AddGap(segments, end, partition.Offset);
            segments.Add(new StorageSegment(partition.Offset, partition.Size, partition));
            // Math.Max keeps end from moving backwards when a nested partition ends before its
            // container.
            end = Math.Max(end, partition.Offset + partition.Size);
        }
        // Trailing space up to the disk size. A disk size of 0, or partitions reaching past it,
        // adds nothing.
        AddGap(segments, end, diskSize);
        return segments;
    }

    private static void AddGap(List<StorageSegment> segments, ulong start, ulong end)
    {
        // Checking end > start first keeps the unsigned subtraction from wrapping when a partition
        // starts before the current end.
        if (end > start && end - start >= MinimumUnallocatedBytes)
        {
            segments.Add(new StorageSegment(start, end - start, null));
        }
    }

    /// <summary>
    /// Findings on disk and drive health, temperature, wear, uncorrected errors, free space and
    /// logged storage errors. Nothing wrong gives one "Info" finding saying so.
    /// </summary>
    public static IReadOnlyList<StorageFinding> BuildFindings(
        IEnumerable<StorageDisk> disks,
        IEnumerable<StoragePhysicalDisk> physicalDisks,
        IEnumerable<StorageVolume> volumes,
        IReadOnlyList<StorageEvent> events)
    {
        var findings = new List<StorageFinding>();
        foreach (StorageDisk disk in disks)
        {
            // Example: "Disk 0 (Samsung SSD)". The same label is reused by both disk checks.
            string name = $"Disk {disk.Number} ({disk.FriendlyName})";
            // Health holds HealthName output, so only codes 1 and 2 reach here. "Unknown" raises
            // nothing.
            if (disk.Health is "Warning" or "Unhealthy")
            {
                findings.Add(new(disk.Health == "Unhealthy" ? "Critical" : "Warning", "Disk", $"{name} reports {disk.Health} health",
                    $"Operational status: {disk.OperationalStatus}.", "Back up the data on this disk and check the drive's own diagnostics.", "MSFT_Disk"));
            }
            if (disk.IsOffline)
            {
                findings.Add(new("Warning", "Disk", $"{name} is offline", "Its volumes are not available.", "Bring the disk online from its context menu if it should be used.", "MSFT_Disk"));
            }
        }

        foreach (StoragePhysicalDisk drive in physicalDisks)
        {
            // Drives with no counters are skipped entirely. A physical drive's Health field is not
            // checked in this loop.
            if (drive.Reliability is not { } counters)
            {
                continue;
            }
            // 60 to 69 °C gives a warning and 70 or more a critical finding. For example, 65 is
            // Warning and 72 is Critical.
            if (counters.Temperature is { } temperature && temperature >= 60)
            {
                findings.Add(new(temperature >= 70 ? "Critical" : "Warning", "Temperature", $"{drive.FriendlyName} runs at {temperature} °C",
                    $"Highest recorded: {counters.TemperatureMax?.ToString() ?? "unknown"} °C.", "Improve airflow or cooling around the drive.", "MSFT_StorageReliabilityCounter"));
            }
            // Wear of 70 to 89 % warns and 90 or more is critical.
            if (counters.Wear is { } wear && wear >= 70)
            {
                findings.Add(new(wear >= 90 ? "Critical" : "Warning", "Wear", $"{drive.FriendlyName} has used {wear} % of its rated endurance",
                    "The drive reports its wear level as a percentage of its rated life.", "Plan a replacement and keep backups current.", "MSFT_StorageReliabilityCounter"));
            }
            // A missing counter counts as 0. For example, 3 read errors and a null write count
            // give 3 and one Critical finding.
            ulong uncorrected = (counters.ReadErrorsUncorrected ?? 0) + (counters.WriteErrorsUncorrected ?? 0);
            if (uncorrected > 0)
            {
                findings.Add(new("Critical", "Errors", $"{drive.FriendlyName} reports {uncorrected} uncorrected error(s)",
                    $"Read: {counters.ReadErrorsUncorrected ?? 0}, write: {counters.WriteErrorsUncorrected ?? 0}.", "Back up the drive now and replace it.", "MSFT_StorageReliabilityCounter"));
            }
        }

        foreach (StorageVolume volume in volumes)
        {
            // Name precedence is drive letter ("C:"), then label, then volume path.
            string name = volume.DriveLetter is { } letter ? $"{letter}:" : string.IsNullOrEmpty(volume.Label) ? volume.Path : volume.Label;
            // Only Fixed volumes are checked. FreePercent is null for size 0, so those are
            // skipped. 7.46 % becomes a Warning shown as "7.5 % free", and 4 % is Critical.
            if (volume.DriveType == "Fixed" && volume.FreePercent is { } free && free < 10)
            {
                findings.Add(new(free < 5 ? "Critical" : "Warning", "Free space", $"{name} has {free:0.#} % free",
                    "Low free space slows the system and can stop updates.", "Free up space or extend the volume.", "MSFT_Volume"));
            }
            // Runs for every drive type, unlike the free-space check.
            if (volume.Health is "Warning" or "Unhealthy")
            {
                findings.Add(new(volume.Health == "Unhealthy" ? "Critical" : "Warning", "Volume", $"{name} reports {volume.Health} health",
                    $"Operational status: {volume.OperationalStatus}.", "Run a file system check (chkdsk) on this volume.", "MSFT_Volume"));
            }
        }

        // Only events whose Level reads "Critical" or "Error" count here. Warning-level events are
        // read but raise no finding.
        List<StorageEvent> errors = events.Where(item => item.Level is "Critical" or "Error").ToList();
        // disk 7 is a bad block, Ntfs 55 a corrupt file system structure.
        List<StorageEvent> damage = errors.Where(item => (item.Source == "disk" && item.EventId == 7) || (item.Source.EndsWith("Ntfs", StringComparison.Ordinal) && item.EventId == 55)).ToList();
        // Damage events take precedence. The generic error summary appears only when none of the
        // errors is a bad block or corruption. damage[0] is the newest because events arrive
        // newest first.
        if (damage.Count > 0)
        {
            findings.Add(new("Critical", "Events", $"{damage.Count} bad-block or file-system-corruption event(s)",
                $"Latest: {damage[0].Source} {damage[0].EventId}: {damage[0].Message}", "Back up the data, then run chkdsk and the drive maker's diagnostics.", "System log"));
        }
        else if (errors.Count > 0)
        {
            // Example: "disk (3), storahci (1)", with groups in order of first appearance.
            string sources = string.Join(", ", errors.GroupBy(item => item.Source).Select(group => $"{group.Key} ({group.Count()})"));
            // "30 days" matches the 2592000000 ms window in ReadEvents.
            findings.Add(new("Warning", "Events", $"{errors.Count} storage error(s) in the last 30 days", $"Sources: {sources}.",
                "Check cables and drivers; repeated errors point to a failing drive.", "System log"));
        }

        // Warnings from failed sections are not findings, so this can still report no problems
        // after a section could not be read.
        if (findings.Count == 0)
        {
            findings.Add(new("Info", "Storage", "No storage problems found", "Disk health, drive counters, free space and the System log look normal.", "No action needed.", "SysDiag"));
        }
        // OrderBy is stable, so within one severity the order stays disks, drives, volumes,
        // events.
        return findings.OrderBy(item => SeverityRank(item.Severity)).ToList();
    }

    /// <summary>
    /// "Critical" if any finding is critical, else "Warning" if any warns, else "Healthy".
    /// </summary>
    public static string OverallSeverity(IEnumerable<StorageFinding> findings)
    {
        // DefaultIfEmpty(2) makes an empty list "Healthy". A lone Info finding ranks 2 and also
        // gives "Healthy".
        int rank = findings.Select(item => SeverityRank(item.Severity)).DefaultIfEmpty(2).Min();
        return rank switch { 0 => "Critical", 1 => "Warning", _ => "Healthy" };
    }

    /// <summary>
    /// Info and any unrecognised severity share rank 2 and sort last.
    /// </summary>
    private static int SeverityRank(string severity) => severity switch { "Critical" => 0, "Warning" => 1, _ => 2 };

    /// <summary>
    /// Health codes of MSFT_Disk, MSFT_Volume and MSFT_PhysicalDisk.
    /// </summary>
    public static string HealthName(ushort code) => code switch
    {
        0 => "Healthy",
        1 => "Warning",
        2 => "Unhealthy",
        _ => "Unknown"
    };

    /// <summary>
    /// Operational status codes of disks, volumes and drives, joined when several are set.
    /// </summary>
    public static string OperationalStatusName(IEnumerable<ushort> codes)
    {
        // Each code is named separately. For example, [2, 0xD010] gives "OK, Online".
        string text = string.Join(", ", codes.Select(code => code switch
        {
            1 => "Other",
            2 => "OK",
            3 => "Degraded",
            4 => "Stressed",
            5 => "Predictive Failure",
            6 => "Error",
            7 => "Non-Recoverable Error",
            8 => "Starting",
            9 => "Stopping",
            10 => "Stopped",
            11 => "In Service",
            12 => "No Contact",
            13 => "Lost Communication",
            0xD010 => "Online",
            0xD011 => "Not Ready",
            0xD012 => "No Media",
            0xD013 => "Offline",
            0xD014 => "Failed",
            _ => "Unknown"
        }));
        // Codes returns an empty array for a null or unreadable property, and that becomes
        // "Unknown" rather than an empty string.
        return text.Length == 0 ? "Unknown" : text;
    }

    /// <summary>
    /// MSFT_Partition OperationalStatus.
    /// </summary>
    public static string PartitionStatusName(ushort code) => code switch
    {
        1 => "Online",
        2 => "No Media",
        3 => "Failed",
        4 => "Offline",
        _ => "Unknown"
    };

    /// <summary>
    /// The partition type as Disk Management names it, from the GPT type GUID or the MBR type.
    /// </summary>
    public static string PartitionTypeName(string gptType, ushort mbrType)
    {
        // Any non-blank GPT type decides the name, and the MBR type is then ignored.
        if (!string.IsNullOrWhiteSpace(gptType))
        {
            // Braces are trimmed and case is folded, so "{C12A7328-…}" and "c12a7328-…" match
            // alike.
            return gptType.Trim('{', '}').ToLowerInvariant() switch
            {
                "c12a7328-f81f-11d2-ba4b-00a0c93ec93b" => "System",
                "e3c9e316-0b5c-4db8-817d-f92df00215ae" => "Reserved",
                "ebd0a0a2-b9e5-4433-87c0-68b6b72699c7" => "Basic",
                "de94bba4-06d1-4d40-a16a-bfd50179d6ac" => "Recovery",
                _ => "Unknown"
            };
        }
        return mbrType switch
        {
            1 => "FAT12",
            4 => "FAT16",
            5 or 15 => "Extended",
            6 => "Huge",
            7 => "IFS",
            11 or 12 => "FAT32",
            39 => "Recovery",
            _ => "Unknown"
        };
    }

    public static string BusTypeName(ushort code) => code switch
    {
        1 => "SCSI",
        2 => "ATAPI",
        3 => "ATA",
        4 => "1394",
        5 => "SSA",
        6 => "Fibre Channel",
        7 => "USB",
        8 => "RAID",
        9 => "iSCSI",
        10 => "SAS",
        11 => "SATA",
        12 => "SD",
        13 => "MMC",
        14 => "Virtual",
        15 => "File Backed Virtual",
        16 => "Storage Spaces",
        17 => "NVMe",
        _ => "Unknown"
    };

    private static string MediaTypeName(ushort code) => code switch
    {
        3 => "HDD",
        4 => "SSD",
        5 => "SCM",
        _ => "Unspecified"
    };

    private static string DriveTypeName(uint code) => code switch
    {
        2 => "Removable",
        3 => "Fixed",
        4 => "Remote",
        5 => "CD-ROM",
        6 => "RAM Disk",
        _ => "Unknown"
    };

    /// <summary>
    /// HealthStatus falls back to 5, which HealthName maps to "Unknown". A missing value therefore
    /// never reads as Healthy (0).
    /// </summary>
    private static StorageVolume ReadVolume(ManagementObject item) => new(
        StorageWmi.Text(item, "Path"),
        StorageWmi.DriveLetter(item),
        StorageWmi.Text(item, "FileSystemLabel"),
        StorageWmi.Text(item, "FileSystem"),
        DriveTypeName(StorageWmi.Get<uint>(item, "DriveType", 0)),
        HealthName(StorageWmi.Get<ushort>(item, "HealthStatus", 5)),
        OperationalStatusName(StorageWmi.Codes(item, "OperationalStatus")),
        StorageWmi.Get<ulong>(item, "Size", 0),
        StorageWmi.Get<ulong>(item, "SizeRemaining", 0));

    /// <summary>
    /// The volume is the one whose path (\\?\Volume{…}\) is among the partition's access paths.
    /// </summary>
    private static StoragePartition ReadPartition(ManagementObject item, IReadOnlyList<StorageVolume> volumes)
    {
        // A missing AccessPaths property gives an empty array, so no volume is attached.
        string[] accessPaths = item["AccessPaths"] as string[] ?? [];
        // The Length check keeps a volume with an empty Path from matching. Matching ignores case,
        // and the first matching volume wins.
        StorageVolume? volume = volumes.FirstOrDefault(candidate => candidate.Path.Length > 0 && accessPaths.Contains(candidate.Path, StringComparer.OrdinalIgnoreCase));
        (ulong? minimum, ulong? maximum) = volume?.FileSystem is "NTFS" or "" ? ReadSupportedSize(item) : (null, null);
        // The size range is read only when the matched volume's FileSystem is "NTFS" or empty.
        // With no volume, volume?.FileSystem is null, matches neither, and both bounds stay null.
        return new StoragePartition(
            StorageWmi.Get<uint>(item, "DiskNumber", 0),
            StorageWmi.Get<uint>(item, "PartitionNumber", 0),
            StorageWmi.Get<ulong>(item, "Offset", 0),
            StorageWmi.Get<ulong>(item, "Size", 0),
            PartitionTypeName(StorageWmi.Text(item, "GptType"), StorageWmi.Get<ushort>(item, "MbrType", 0)),
            PartitionStatusName(StorageWmi.Get<ushort>(item, "OperationalStatus", 0)),
            StorageWmi.DriveLetter(item),
            accessPaths,
            StorageWmi.Get(item, "IsSystem", false),
            StorageWmi.Get(item, "IsBoot", false),
            StorageWmi.Get(item, "IsActive", false),
            StorageWmi.Get(item, "IsOffline", false),
            StorageWmi.Get(item, "IsReadOnly", false),
            volume,
            minimum,
            maximum);
    }

    private static (ulong?, ulong?) ReadSupportedSize(ManagementObject partition)
    {
        // Invoke does not throw. A failed call comes back as return value 4 with no Output.
        StorageMethodOutcome outcome = StorageWmi.Invoke(partition, "GetSupportedSize");
        // Any non-zero return value or missing output gives (null, null). A missing SizeMin or
        // SizeMax inside a successful output reads as 0.
        return outcome.ReturnValue == 0 && outcome.Output is { } output
            ? (StorageWmi.Get<ulong>(output, "SizeMin", 0), StorageWmi.Get<ulong>(output, "SizeMax", 0))
            : (null, null);
    }

    private static StorageDisk ReadDisk(ManagementObject item, IReadOnlyList<StoragePartition> partitions)
    {
        uint number = StorageWmi.Get<uint>(item, "Number", 0);
        ulong size = StorageWmi.Get<ulong>(item, "Size", 0);
        // The layout takes only the partitions whose DiskNumber equals this disk's Number, with
        // gaps measured against this disk's Size.
        return new StorageDisk(
            number,
            StorageWmi.Text(item, "FriendlyName"),
            StorageWmi.Text(item, "SerialNumber"),
            StorageWmi.Text(item, "UniqueId"),
            StorageWmi.Text(item, "Path"),
            BusTypeName(StorageWmi.Get<ushort>(item, "BusType", 0)),
            StorageWmi.Get<ushort>(item, "PartitionStyle", 0),
            OperationalStatusName(StorageWmi.Codes(item, "OperationalStatus")),
            HealthName(StorageWmi.Get<ushort>(item, "HealthStatus", 5)),
            size,
            StorageWmi.Get<ulong>(item, "AllocatedSize", 0),
            StorageWmi.Get<uint>(item, "NumberOfPartitions", 0),
            StorageWmi.Get(item, "IsBoot", false),
            StorageWmi.Get(item, "IsSystem", false),
            StorageWmi.Get(item, "IsOffline", false),
            StorageWmi.Get(item, "IsReadOnly", false),
            BuildLayout(size, partitions.Where(partition => partition.DiskNumber == number)));
    }

    /// <summary>
    /// Reliability counters need an elevated start; without them the drive is still listed.
    /// </summary>
    private static List<StoragePhysicalDisk> ReadPhysicalDisks()
    {
        var drives = new List<StoragePhysicalDisk>();
        // An exception from this query leaves the method, and Section turns it into a warning.
        foreach (ManagementObject item in StorageWmi.Query("SELECT * FROM MSFT_PhysicalDisk"))
        {
            // Stays null unless a counter object is found and read without error.
            StorageReliability? counters = null;
            string counterStatus;
            try
            {
                // The first associated MSFT_StorageReliabilityCounter is used. Without one,
                // counters stays null and the status is "Not reported".
                ManagementBaseObject? counter = item.GetRelated("MSFT_StorageReliabilityCounter").Cast<ManagementBaseObject>().FirstOrDefault();
                counters = counter is null ? null : new StorageReliability(
                    Number<int>(counter, "Temperature"),
                    Number<int>(counter, "TemperatureMax"),
                    Number<int>(counter, "Wear"),
                    Number<ulong>(counter, "ReadErrorsUncorrected"),
                    Number<ulong>(counter, "WriteErrorsUncorrected"),
                    Number<ulong>(counter, "ReadLatencyMax"),
                    Number<ulong>(counter, "WriteLatencyMax"));
                counterStatus = counters is null ? "Not reported" : "OK";
            }
            catch (Exception ex)
            {
                // Errors here only mark the status. The drive is still listed below with null
                // Reliability.
                counterStatus = "Unavailable: " + ex.Message;
            }
            drives.Add(new StoragePhysicalDisk(
                StorageWmi.Text(item, "DeviceId"),
                StorageWmi.Text(item, "FriendlyName"),
                MediaTypeName(StorageWmi.Get<ushort>(item, "MediaType", 0)),
                BusTypeName(StorageWmi.Get<ushort>(item, "BusType", 0)),
                HealthName(StorageWmi.Get<ushort>(item, "HealthStatus", 5)),
                OperationalStatusName(StorageWmi.Codes(item, "OperationalStatus")),
                StorageWmi.Get<ulong>(item, "Size", 0),
                StorageWmi.Text(item, "FirmwareVersion"),
                counters,
                counterStatus));
        }
        // Drives appear in the order WMI returned them, unsorted.
        return drives;
    }

    /// <summary>
    /// Unlike Get, a null property stays null instead of becoming 0, so BuildFindings can tell "not
    /// reported" from a zero reading. An exception from the indexer is not caught here and reaches
    /// the catch in ReadPhysicalDisks.
    /// </summary>
    private static T? Number<T>(ManagementBaseObject item, string name) where T : struct =>
        item[name] is null ? null : StorageWmi.Get(item, name, default(T));

    /// <summary>
    /// Critical, error and warning events of the storage drivers in the System log, newest first,
    /// at most 200.
    /// </summary>
    private static List<StorageEvent> ReadEvents()
    {
        // Example: "@Name='disk' or @Name='Ntfs' or …", one term for each entry of EventSources.
        string providers = string.Join(" or ", EventSources.Select(source => $"@Name='{source}'"));
        // Levels 1 to 3 are the event log's Critical, Error and Warning. timediff gives age in
        // milliseconds, and 2592000000 ms is 30 days.
        string xpath = $"*[System[Provider[{providers}] and (Level=1 or Level=2 or Level=3) and TimeCreated[timediff(@SystemTime) <= 2592000000]]]";
        // At most 200 records are returned. The record's Provider becomes the event's Source.
        return WinUpdates.EventLogRecords.Read("System", xpath, 200)
            .Select(record => new StorageEvent(record.Time, record.Level, record.Provider, record.EventId, record.Message))
            .ToList();
    }

    /// <summary>
    /// Runs one optional read and turns any exception into a warning and an empty list, so one
    /// failing part does not stop the snapshot.
    /// </summary>
    private static List<T> Section<T>(List<string> warnings, string name, Func<List<T>> read)
    {
        try
        {
            return read();
        }
        catch (Exception ex)
        {
            // Example: "Storage events could not be read: " followed by the exception message.
            warnings.Add($"{name} could not be read: {ex.Message}");
            return [];
        }
    }
}
