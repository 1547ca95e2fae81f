using System.Globalization;
using System.Text.RegularExpressions;
using Hardware;

namespace WinUpdates;

/// <summary>
/// One drill-down section: Name is the device, stop code or pattern (null when unattributed);
/// LoadedDetail is what the section read from Windows when it was first opened.
/// </summary>
public abstract record ErrorDrillDownGroup(string? Name)
{
    public abstract int EventCount { get; }

    public string? LoadedDetail { get; set; }
}

/// <summary>
/// A storage event: its kind ("Bad block", "Paging error", "I/O retried", "Controller reset",
/// "Controller error", "Surprise removal", "File system", "Volume" or "Other") and the disk it
/// names ("Disk 1"), if any.
/// </summary>
public sealed record StorageErrorEventDetail(EventDetail Event, string Kind, string? DeviceName)
{
    public bool IsBlockStorage => Kind is not ("File system" or "Volume" or "Other");
}

public sealed record StorageDeviceErrorGroup(string? Name, IReadOnlyList<StorageErrorEventDetail> Details) : ErrorDrillDownGroup(Name)
{
    public override int EventCount => Details.Count;

    public string? SmartGuidance { get; set; }
}

public static partial class StorageErrorDiagnostics
{
    public const string UnattributedDeviceName = "Unattributed";

    private static readonly HashSet<string> Drivers = new(["storport", "Microsoft-Windows-StorPort", "stornvme", "storahci", "iaStorA", "iaStorAC", "iaStorV"], StringComparer.OrdinalIgnoreCase);

    public static StorageErrorEventDetail ParseEventDetail(EventDetail detail)
    {
        string kind = detail.Provider.ToLowerInvariant() switch
        {
            "disk" => detail.EventId switch { 7 => "Bad block", 51 => "Paging error", 153 => "I/O retried", 157 => "Surprise removal", _ => "Controller error" },
            "ntfs" or "microsoft-windows-ntfs" => "File system",
            "volmgr" or "volsnap" or "partmgr" => "Volume",
            _ when Drivers.Contains(detail.Provider) => detail.EventId == 129 ? "Controller reset" : "Controller error",
            _ => "Other"
        };
        Match disk = HarddiskPattern().Match(detail.Message + " " + string.Join(" ", detail.Properties));
        return new StorageErrorEventDetail(detail, kind, disk.Success ? $"Disk {disk.Groups[1].Value}" : null);
    }

    /// <summary>
    /// Details grouped by disk, the busiest disk first; details without a disk form one group
    /// named null.
    /// </summary>
    public static List<StorageDeviceErrorGroup> CreateDeviceErrorGroups(IReadOnlyList<StorageErrorEventDetail> details) => details
        .GroupBy(detail => detail.DeviceName)
        .Select(group => new StorageDeviceErrorGroup(group.Key, group.ToList()))
        .OrderByDescending(group => group.EventCount)
        .ToList();

    /// <summary>
    /// One advice line per kind of trouble in the group: unreadable sectors, timeouts and resets,
    /// removal, file system damage; a general SMART hint otherwise.
    /// </summary>
    public static string GetGuidance(StorageDeviceErrorGroup group)
    {
        HashSet<string> kinds = group.Details.Select(detail => detail.Kind).ToHashSet();
        List<string> advice = [];
        if (kinds.Contains("Bad block") || kinds.Contains("Paging error"))
            advice.Add("Unreadable sectors: back up this drive now and check its SMART health.");
        if (kinds.Contains("I/O retried") || kinds.Contains("Controller reset") || kinds.Contains("Controller error"))
            advice.Add("Timed-out or retried I/O: check the cable or slot, the storage driver and the drive firmware.");
        if (kinds.Contains("Surprise removal"))
            advice.Add("The drive vanished while in use: check its connection and power.");
        if (kinds.Contains("File system"))
            advice.Add("File system damage: run chkdsk /scan on the volume.");
        return advice.Count > 0 ? string.Join(" ", advice) : "Check the drive's SMART health on the Storage page.";
    }

    /// <summary>
    /// "Model: health" of the disk named "Disk N" from the Windows storage provider; null when the
    /// name has no number or the disk cannot be read.
    /// </summary>
    public static string? ReadDiskHealth(string? deviceName)
    {
        if (deviceName is null || !deviceName.StartsWith("Disk ", StringComparison.Ordinal))
            return null;
        try
        {
            var disk = StorageWmi.FindOne($"SELECT FriendlyName, HealthStatus FROM MSFT_PhysicalDisk WHERE DeviceId = {StorageWmi.Quote(deviceName[5..])}");
            return disk is null ? null : $"{StorageWmi.Text(disk, "FriendlyName")}: {StorageInfo.HealthName(StorageWmi.Get<ushort>(disk, "HealthStatus", 5))}";
        }
        catch (Exception)
        {
            return null;
        }
    }

    [GeneratedRegex(@"\\Device\\Harddisk(\d+)", RegexOptions.IgnoreCase)]
    private static partial Regex HarddiskPattern();
}

/// <summary>
/// A bugcheck report: stop code, its parameters as logged, and the dump file it names.
/// </summary>
public sealed record BugcheckErrorEventDetail(EventDetail Event, uint? StopCode, string Parameters, string? DumpPath);

public sealed record BugcheckErrorGroup(string? Name, IReadOnlyList<BugcheckErrorEventDetail> Details) : ErrorDrillDownGroup(Name)
{
    public override int EventCount => Details.Count;
}

public static partial class BugcheckErrorDiagnostics
{
    private static readonly Dictionary<uint, string> StopCodeNames = new()
    {
        [0x0A] = "IRQL_NOT_LESS_OR_EQUAL", [0x1A] = "MEMORY_MANAGEMENT", [0x3B] = "SYSTEM_SERVICE_EXCEPTION", [0x50] = "PAGE_FAULT_IN_NONPAGED_AREA",
        [0x7E] = "SYSTEM_THREAD_EXCEPTION_NOT_HANDLED", [0x9F] = "DRIVER_POWER_STATE_FAILURE", [0xD1] = "DRIVER_IRQL_NOT_LESS_OR_EQUAL",
        [0x116] = "VIDEO_TDR_FAILURE", [0x124] = "WHEA_UNCORRECTABLE_ERROR", [0x133] = "DPC_WATCHDOG_VIOLATION"
    };

    /// <summary>
    /// Reads "0x0000009f (p1, p2, p3, p4)" and a ".dmp" path from the message, or from the data
    /// values when the message is empty.
    /// </summary>
    public static BugcheckErrorEventDetail ParseEventDetail(EventDetail detail)
    {
        string text = detail.Message.Length > 0 ? detail.Message : string.Join(" ", detail.Properties);
        Match code = StopCodePattern().Match(text);
        Match dump = DumpPattern().Match(text);
        return new BugcheckErrorEventDetail(detail,
            code.Success ? uint.Parse(code.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture) : null,
            code.Success ? code.Groups[2].Value.Trim() : "",
            dump.Success ? dump.Value : null);
    }

    /// <summary>
    /// Details with a stop code grouped by code, most frequent first; named "0x0000009F
    /// DRIVER_POWER_STATE_FAILURE" (the name only for known codes).
    /// </summary>
    public static List<BugcheckErrorGroup> CreateBugcheckErrorGroups(IReadOnlyList<BugcheckErrorEventDetail> details) => details
        .Where(detail => detail.StopCode.HasValue)
        .GroupBy(detail => detail.StopCode!.Value)
        .Select(group => new BugcheckErrorGroup($"0x{group.Key:X8} {StopCodeNames.GetValueOrDefault(group.Key, "")}".TrimEnd(), group.ToList()))
        .OrderByDescending(group => group.EventCount)
        .ToList();

    /// <summary>
    /// Each dump path the group names, with its size in MB when the file is still there.
    /// </summary>
    public static string DescribeSavedDumps(BugcheckErrorGroup group)
    {
        List<string> paths = group.Details.Select(detail => detail.DumpPath).OfType<string>().Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        return paths.Count == 0
            ? "No dump file was reported."
            : string.Join("; ", paths.Select(path => File.Exists(path)
                ? $"{path} ({new FileInfo(path).Length / 1048576.0:0.#} MB)"
                : $"{path} (no longer on disk)"));
    }

    [GeneratedRegex(@"0x([0-9a-f]{1,8})\s*\(([^)]*)\)", RegexOptions.IgnoreCase)]
    private static partial Regex StopCodePattern();

    [GeneratedRegex(@"(?:[a-z]:)?[\\/][^\r\n,()]*?\.dmp", RegexOptions.IgnoreCase)]
    private static partial Regex DumpPattern();
}

/// <summary>
/// A memory event: whether it is a memory error at all, whether it was corrected, and the module
/// it names ("DIMM A1"), if any.
/// </summary>
public sealed record MemoryErrorEventDetail(EventDetail Event, bool IsMemoryError, bool Corrected, string? DeviceName);

public sealed record MemoryErrorGroup(string? Name, IReadOnlyList<MemoryErrorEventDetail> Details) : ErrorDrillDownGroup(Name)
{
    public override int EventCount => Details.Count;
}

public static partial class MemoryErrorDiagnostics
{
    public const string UnknownMemoryDeviceName = "Unknown memory device";

    public static MemoryErrorEventDetail ParseEventDetail(EventDetail detail)
    {
        Match module = ModulePattern().Match(detail.Message);
        return new MemoryErrorEventDetail(detail,
            ErrorNotificationReader.Classify(detail) == ErrorNotificationCategory.Memory,
            detail.Message.Contains("corrected", StringComparison.OrdinalIgnoreCase) && !detail.Message.Contains("uncorrected", StringComparison.OrdinalIgnoreCase),
            module.Success ? $"{module.Groups[1].Value} {module.Groups[2].Value}" : null);
    }

    /// <summary>
    /// Memory errors grouped by module, unnamed ones in one group named null.
    /// </summary>
    public static List<MemoryErrorGroup> CreateMemoryErrorGroups(IReadOnlyList<MemoryErrorEventDetail> details) => details
        .Where(detail => detail.IsMemoryError)
        .GroupBy(detail => detail.DeviceName)
        .Select(group => new MemoryErrorGroup(group.Key, group.ToList()))
        .ToList();

    /// <summary>
    /// "Slot: capacity type speed" of each installed module, read from WMI.
    /// </summary>
    public static string DescribeInstalledModules() =>
        string.Join("; ", new RamInfo().RamModules.Select(module => $"{module.Slot}: {module.Capacity} {module.TypeName} {module.Speed}".Trim()));

    [GeneratedRegex(@"\b(DIMM|Module|Bank)\s*[:#]?\s*(\w+)", RegexOptions.IgnoreCase)]
    private static partial Regex ModulePattern();
}

/// <summary>
/// A known pattern of unstable power or hardware, with its advice, and the events that match it.
/// </summary>
public sealed record PowerStabilityGroup(string? Name, string Provider, IReadOnlyList<int> EventIds, string Guidance, IReadOnlyList<EventDetail> Events)
    : ErrorDrillDownGroup(Name)
{
    public override int EventCount => Events.Count;

    public bool Matches(EventDetail detail) => detail.Provider.Equals(Provider, StringComparison.OrdinalIgnoreCase) && EventIds.Contains(detail.EventId);
}

public static class PowerStabilityDiagnostics
{
    public static readonly IReadOnlyList<PowerStabilityGroup> Groups =
    [
        new("Unexpected restart", "Microsoft-Windows-Kernel-Power", [41],
            "Windows restarted without shutting down cleanly: check the power supply, overheating and any bugcheck logged just before.", []),
        new("Unexpected shutdown", "EventLog", [6008], "The previous shutdown was not clean: see the events logged just before it.", []),
        new("Fatal hardware error", "Microsoft-Windows-WHEA-Logger", [1, 18],
            "The processor or platform reported a fatal hardware error: check cooling, overclocking and power delivery.", [])
    ];

    /// <summary>
    /// A copy of each group that at least one event matches, holding the matching events.
    /// </summary>
    public static List<PowerStabilityGroup> MatchGroups(IReadOnlyList<EventDetail> eventDetails, IReadOnlyList<PowerStabilityGroup> groups) => groups
        .Select(group => group with { Events = eventDetails.Where(group.Matches).ToList() })
        .Where(group => group.EventCount > 0)
        .ToList();
}
