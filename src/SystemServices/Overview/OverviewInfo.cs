using System.Diagnostics.Eventing.Reader;
using System.Management;
using Hardware;

namespace SystemServices.Overview;

/// <summary>
/// One System log error or warning for the Overview's recent events list.
/// </summary>
public sealed record RecentEvent(DateTime? Time, string Level, string Provider, int Id, string Message)
{
    public string When => Time?.ToString("g") ?? "Unknown";
}

public sealed record DiskHealth(string Name, string Health);

/// <summary>
/// Collects the Overview summary when constructed: hardware identity, display adapters, physical
/// disk health, devices with problems and the System log errors and warnings of the last
/// <see cref="EventLookbackDays"/> days. A part that cannot be read leaves its list empty and its
/// message in the matching error property.
/// </summary>
public sealed class OverviewInfo
{
    public const int EventLookbackDays = 7;
    private const int MaximumEvents = 500;
    private const int RecentEventRows = 8;

    public HardwareInfo Hardware { get; } = new();
    public IReadOnlyList<GpuAdapter> Gpus { get; } = [];
    public string? GpuError { get; }
    public IReadOnlyList<DiskHealth> Disks { get; } = [];
    public string? DiskError { get; }
    public int DeviceCount { get; }
    public IReadOnlyList<string> ProblemDevices { get; } = [];
    public string? DeviceError { get; }
    public int ErrorCount { get; }
    public int WarningCount { get; }
    public IReadOnlyList<RecentEvent> RecentEvents { get; } = [];
    public string? EventError { get; }

    public OverviewInfo()
    {
        try
        {
            Gpus = GpuSnapshot.ReadAdapters();
        }
        catch (Exception ex)
        {
            GpuError = ex.Message;
        }

        try
        {
            using ManagementObjectSearcher disks = new(@"root\Microsoft\Windows\Storage", "SELECT FriendlyName, HealthStatus FROM MSFT_PhysicalDisk");
            Disks = disks.Get().Cast<ManagementObject>()
                .Select(disk => new DiskHealth(disk["FriendlyName"]?.ToString() ?? "Disk", HealthName(Convert.ToUInt16(disk["HealthStatus"] ?? 5))))
                .ToList();
        }
        catch (Exception ex)
        {
            DiskError = ex.Message;
        }

        try
        {
            using ManagementObjectSearcher devices = new("SELECT Name, ConfigManagerErrorCode FROM Win32_PnPEntity");
            List<ManagementObject> all = devices.Get().Cast<ManagementObject>().ToList();
            DeviceCount = all.Count;
            ProblemDevices = all
                .Where(device => Convert.ToUInt32(device["ConfigManagerErrorCode"] ?? 0) != 0)
                .Select(device => $"{device["Name"] ?? "Unknown device"} (code {device["ConfigManagerErrorCode"]})")
                .ToList();
        }
        catch (Exception ex)
        {
            DeviceError = ex.Message;
        }

        try
        {
            List<RecentEvent> recent = [];
            long lookback = (long)TimeSpan.FromDays(EventLookbackDays).TotalMilliseconds;
            EventLogQuery query = new("System", PathType.LogName, $"*[System[(Level=1 or Level=2 or Level=3) and TimeCreated[timediff(@SystemTime) <= {lookback}]]]")
            {
                ReverseDirection = true
            };
            using EventLogReader reader = new(query);
            while (ErrorCount + WarningCount < MaximumEvents && reader.ReadEvent() is EventRecord record)
            {
                using (record)
                {
                    if (record.Level == 3) WarningCount++; else ErrorCount++;
                    if (recent.Count < RecentEventRows)
                    {
                        recent.Add(new RecentEvent(record.TimeCreated, record.Level == 3 ? "Warning" : record.Level == 1 ? "Critical" : "Error",
                            record.ProviderName ?? "Unknown", record.Id, Describe(record)));
                    }
                }
            }

            RecentEvents = recent;
        }
        catch (Exception ex)
        {
            EventError = ex.Message;
        }
    }

    private static string Describe(EventRecord record)
    {
        try
        {
            return record.FormatDescription()?.Trim() is { Length: > 0 } text ? text : "(no description)";
        }
        catch (EventLogException)
        {
            return "(no description)";
        }
    }

    /// <summary>
    /// MSFT_PhysicalDisk HealthStatus: 0 Healthy, 1 Warning, 2 Unhealthy, anything else Unknown.
    /// </summary>
    internal static string HealthName(ushort status) => status switch
    {
        0 => "Healthy",
        1 => "Warning",
        2 => "Unhealthy",
        _ => "Unknown"
    };

    /// <summary>
    /// "All 2 disks healthy", or how many of them need attention.
    /// </summary>
    internal static string SummarizeDisks(IReadOnlyList<DiskHealth> disks)
    {
        int attention = disks.Count(disk => disk.Health != "Healthy");
        return disks.Count == 0 ? "No physical disks reported"
            : attention == 0 ? $"All {disks.Count} disks healthy"
            : $"{attention} of {disks.Count} disks need attention";
    }
}
