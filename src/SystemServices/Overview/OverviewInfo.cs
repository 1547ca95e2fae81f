using System.Diagnostics.Eventing.Reader;
using Hardware;

namespace SystemServices.Overview;

/// <summary>
/// One System log error or warning for the Overview's recent events list.
/// </summary>
public sealed record RecentEvent(DateTime? Time, string Level, string Provider, int Id, string Message)
{
    public string When => Time?.ToString("g") ?? "Unknown";
}

/// <summary>
/// Collects the Overview summary when constructed: hardware identity, display adapters, storage
/// findings, devices with problems and the System log errors and warnings of the last
/// <see cref="EventLookbackDays"/> days. A part that cannot be read stays empty or null and keeps
/// its message in the matching error property.
/// </summary>
public sealed class OverviewInfo
{
    public const int EventLookbackDays = 7;
    private const int MaximumEvents = 500;
    private const int RecentEventRows = 8;

    public HardwareInfo Hardware { get; } = new();
    public IReadOnlyList<GpuAdapter> Gpus { get; } = [];
    public string? GpuError { get; }
    public StorageInfo? Storage { get; }
    public string? StorageError { get; }
    public PcieInfo? Devices { get; }
    public string? DeviceError { get; }

    /// <summary>
    /// The devices of every severity group but "Healthy".
    /// </summary>
    public IReadOnlyList<PCIe> ProblemDevices => Devices?.PcieDevices.Where(group => group.Key != "Healthy").SelectMany(group => group.Value).ToList() ?? [];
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
            Storage = new StorageInfo();
        }
        catch (Exception ex)
        {
            StorageError = ex.Message;
        }

        try
        {
            Devices = new PcieInfo();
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
}
