using Hardware;
using SystemServices.Events;

namespace SystemServices.Overview;

/// <summary>
/// One recent event log error or warning for the Overview's recent events list.
/// </summary>
public sealed record RecentEvent(DateTime? Time, string Level, string Provider, int Id, string Message)
{
    public string When => Time?.ToString("g") ?? "Unknown";
}

/// <summary>
/// Collects the Overview summary when constructed: hardware identity, display adapters, storage
/// findings, devices with problems and the recent event log errors and warnings that the Events
/// page reads. A part that cannot be read stays empty or null and keeps
/// its message in the matching error property.
/// </summary>
public sealed class OverviewInfo
{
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
            var events = new RecentEventsInfo();
            ErrorCount = events.CriticalCount + events.ErrorCount;
            WarningCount = events.WarningCount;
            RecentEvents = events.Events.Take(RecentEventRows)
                .Select(record => new RecentEvent(record.Time, record.Level, record.Provider, record.EventId, record.Message))
                .ToList();
        }
        catch (Exception ex)
        {
            EventError = ex.Message;
        }
    }
}
