using System.Globalization;
using SysDiagWinUI3Preview;

namespace WinUpdates;

/// <summary>
/// The events of one provider and event ID in one log, merged: Time and LastSeen are the newest
/// event's, FirstSeen the oldest's, Message the newest text; Details holds the newest events (at
/// most <see cref="ErrorNotificationReader.MaxDrillDownEvents"/>) for the drill-downs. The storage
/// fields are set only for storage events that name a disk.
/// </summary>
public sealed record ErrorNotification(
    ErrorNotificationCategory Category,
    string LogName,
    string Provider,
    int EventId,
    string Message,
    DateTime? Time,
    DateTime? FirstSeen,
    DateTime? LastSeen,
    int EventCount,
    string? RelatedStorageDeviceName,
    string? RelatedStorageStatus,
    IReadOnlyList<EventDetail> Details);

public enum ErrorNotificationCategory
{
    Other,
    StorageOrDrive,
    GraphicsOrDisplay,
    Bugcheck,
    Memory,
    InstallationOrUpdate,
    PowerStability
}

/// <summary>
/// ScanFrom to ScanUntil is the window read; UsedCommittedCutoff says it starts at the cutoff of
/// the last clear, ScannedAdjacentDays that a cutoff older than the history was replaced by the
/// whole history. FileErrorCount counts the logs that could not be read.
/// </summary>
public sealed record ErrorNotificationScanResult(
    List<ErrorNotification> Notifications,
    bool ScanAll,
    bool UsedCommittedCutoff,
    bool ScannedAdjacentDays,
    DateTime ScanFrom,
    DateTime ScanUntil,
    int EventsChecked,
    int FileErrorCount);

/// <summary>
/// Finds the critical and error events of the System and Application logs (and the warnings of
/// disk and WHEA-Logger) since the cutoff saved by the last clear, and sorts them into categories.
/// </summary>
public sealed class ErrorNotificationReader
{
    public const int HistoryDays = 30;
    public const string CutoffKey = "ErrorNotificationDatabaseCutoff";
    private const int MaxScanEvents = 2000;
    private static readonly string[] Logs = ["System", "Application"];

    private static readonly HashSet<string> StorageProviders = new(
        ["disk", "Ntfs", "Microsoft-Windows-Ntfs", "volmgr", "volsnap", "partmgr", "stornvme", "storahci", "storport", "Microsoft-Windows-StorPort", "iaStorA", "iaStorAC", "iaStorV"],
        StringComparer.OrdinalIgnoreCase);
    private static readonly HashSet<string> GraphicsProviders = new(
        ["Display", "nvlddmkm", "amdkmdag", "amdkmdap", "igfx", "igfxn", "dxgkrnl", "Microsoft-Windows-DxgKrnl"], StringComparer.OrdinalIgnoreCase);
    private static readonly HashSet<string> InstallationProviders = new(
        ["Microsoft-Windows-WindowsUpdateClient", "MsiInstaller", "Microsoft-Windows-Servicing", "Microsoft-Windows-UserPnp"], StringComparer.OrdinalIgnoreCase);

    private readonly SettingsStore settings;
    private readonly Func<string, string, int, List<EventDetail>> read;

    /// <summary>
    /// Reads the Windows event logs and the application settings; a test passes its own settings
    /// file and a reader of (log, XPath, maximum).
    /// </summary>
    public ErrorNotificationReader(SettingsStore? settings = null, Func<string, string, int, List<EventDetail>>? read = null)
    {
        this.settings = settings ?? new SettingsStore();
        this.read = read ?? EventLogRecords.Read;
    }

    public static int MaxDrillDownEvents => 25;

    public ErrorNotificationScanResult FindErrorsSinceCutoff(bool scanAll)
    {
        DateTime until = DateTime.Now;
        (DateTime from, bool usedCutoff, bool adjacent) = GetWindow(scanAll, until);
        string filter = "(Level=1 or Level=2 or (Level=3 and (Provider[@Name='disk'] or Provider[@Name='Microsoft-Windows-WHEA-Logger'])))";
        (List<EventDetail> events, int failed) = ReadLogs($"*[System[{filter} and {EventLogRecords.Since(from)}]]", MaxScanEvents);
        List<ErrorNotification> notifications = Merge(events)
            .Select(n => n with { RelatedStorageStatus = StorageErrorDiagnostics.ReadDiskHealth(n.RelatedStorageDeviceName) })
            .ToList();
        return new(notifications, scanAll, usedCutoff, adjacent, from, until, events.Count, failed);
    }

    /// <summary>
    /// The newest events of one provider and ID in the scan window, at most maxEvents.
    /// </summary>
    public List<EventDetail> GetEventDetails(string provider, int eventId, int maxEvents, bool scanAll)
    {
        string xpath = $"*[System[Provider[@Name='{provider.Replace("'", "")}'] and EventID={eventId} and {EventLogRecords.Since(GetWindow(scanAll, DateTime.Now).From)}]]";
        return ReadLogs(xpath, maxEvents).Events.Where(e => e.Provider == provider && e.EventId == eventId).Take(maxEvents).ToList();
    }

    /// <summary>
    /// The System log's critical, error and warning events of the ten minutes before the time,
    /// newest first (at most eight).
    /// </summary>
    public List<EventDetail> ReadContextBefore(DateTime time)
    {
        string until = time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        return read("System", $"*[System[(Level=1 or Level=2 or Level=3) and {EventLogRecords.Since(time.AddMinutes(-10))} and TimeCreated[@SystemTime<'{until}']]]", 8);
    }

    /// <summary>
    /// Groups events by log, provider and ID, newest group first.
    /// </summary>
    public static List<ErrorNotification> Merge(IEnumerable<EventDetail> events) => events
        .GroupBy(e => (e.LogName, e.Provider, e.EventId))
        .Select(group =>
        {
            List<EventDetail> newest = group.OrderByDescending(e => e.Time).ToList();
            EventDetail latest = newest[0];
            ErrorNotificationCategory category = Classify(latest);
            string? device = category == ErrorNotificationCategory.StorageOrDrive
                ? newest.Select(StorageErrorDiagnostics.ParseEventDetail).FirstOrDefault(detail => detail.DeviceName is not null)?.DeviceName
                : null;
            return new ErrorNotification(category, latest.LogName, latest.Provider, latest.EventId, latest.Message, latest.Time,
                newest[^1].Time, latest.Time, newest.Count, device, null, newest.Take(MaxDrillDownEvents).ToList());
        })
        .OrderByDescending(n => n.LastSeen)
        .ToList();

    /// <summary>
    /// Memory: WHEA-Logger events about memory and Windows Memory Diagnostic results; Bugcheck:
    /// the BugCheck / WER system error reports; PowerStability: the patterns of
    /// <see cref="PowerStabilityDiagnostics.Groups"/>; then storage, graphics and installation
    /// providers; anything else is Other.
    /// </summary>
    public static ErrorNotificationCategory Classify(EventDetail e)
    {
        if (e.Provider.Contains("MemoryDiagnostics", StringComparison.OrdinalIgnoreCase)
            || (e.Provider.Contains("WHEA", StringComparison.OrdinalIgnoreCase) && e.Message.Contains("Memory", StringComparison.OrdinalIgnoreCase)))
        {
            return ErrorNotificationCategory.Memory;
        }

        if (e.Provider.Equals("BugCheck", StringComparison.OrdinalIgnoreCase)
            || e.Provider.Equals("Microsoft-Windows-WER-SystemErrorReporting", StringComparison.OrdinalIgnoreCase))
        {
            return ErrorNotificationCategory.Bugcheck;
        }

        if (PowerStabilityDiagnostics.Groups.Any(group => group.Matches(e)))
        {
            return ErrorNotificationCategory.PowerStability;
        }

        return StorageProviders.Contains(e.Provider) ? ErrorNotificationCategory.StorageOrDrive
            : GraphicsProviders.Contains(e.Provider) ? ErrorNotificationCategory.GraphicsOrDisplay
            : InstallationProviders.Contains(e.Provider) ? ErrorNotificationCategory.InstallationOrUpdate
            : ErrorNotificationCategory.Other;
    }

    /// <summary>
    /// Scan all: the whole history. Otherwise from the saved cutoff when it lies within the
    /// history, else the whole history (flagged as adjacent days when a cutoff was saved).
    /// </summary>
    private (DateTime From, bool UsedCutoff, bool Adjacent) GetWindow(bool scanAll, DateTime until)
    {
        DateTime history = until.AddDays(-HistoryDays);
        if (scanAll || settings.Get(CutoffKey) is not { } saved)
        {
            return (history, false, false);
        }

        DateTime cutoff = DateTime.Parse(saved, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
        return cutoff >= history ? (cutoff, true, false) : (history, false, true);
    }

    /// <summary>
    /// Both logs, newest first; throws the first error only when no log could be read.
    /// </summary>
    private (List<EventDetail> Events, int Failed) ReadLogs(string xpath, int max)
    {
        List<EventDetail> events = [];
        List<Exception> errors = [];
        foreach (string log in Logs)
        {
            try
            {
                events.AddRange(read(log, xpath, max));
            }
            catch (Exception exception)
            {
                errors.Add(exception);
            }
        }

        if (errors.Count == Logs.Length)
        {
            throw new InvalidOperationException($"No event log could be read: {errors[0].Message}", errors[0]);
        }

        return (events.OrderByDescending(e => e.Time).ToList(), errors.Count);
    }
}
