using System.Globalization;
using System.Text;
using WinUpdates;

namespace SystemServices.Events;

/// <summary>
/// The critical, error and warning events of the System and Application logs from the last
/// <see cref="LookbackDays"/> days, newest first, read when constructed. A log that cannot be
/// read adds a warning; when neither can, the constructor throws.
/// </summary>
public sealed class RecentEventsInfo
{
    public const int LookbackDays = 7;
    public const int MaxEventsPerLog = 300;

    public RecentEventsInfo()
        : this(log => EventLogRecords.Read(log,
            $"*[System[(Level=1 or Level=2 or Level=3) and TimeCreated[timediff(@SystemTime) <= {(long)TimeSpan.FromDays(LookbackDays).TotalMilliseconds}]]]",
            MaxEventsPerLog))
    {
    }

    internal RecentEventsInfo(Func<string, List<EventDetail>> readLog)
    {
        List<EventDetail> events = [];
        foreach (string log in new[] { "System", "Application" })
        {
            try
            {
                events.AddRange(readLog(log));
            }
            catch (Exception exception)
            {
                Warnings.Add($"{log} log: {exception.Message}");
            }
        }

        if (Warnings.Count == 2)
        {
            throw new InvalidOperationException("No event log could be read. " + string.Join(" ", Warnings));
        }

        Events = events.OrderByDescending(e => e.Time).ToList();
    }

    public List<EventDetail> Events { get; }

    public List<string> Warnings { get; } = [];

    public int CriticalCount => Events.Count(e => e.Level == "Critical");

    public int ErrorCount => Events.Count(e => e.Level == "Error");

    public int WarningCount => Events.Count(e => e.Level == "Warning");

    /// <summary>
    /// A header line and one CRLF-ended line per event; times are "yyyy-MM-dd HH:mm:ss", and a
    /// field holding a comma, quote or line break is quoted with its quotes doubled.
    /// </summary>
    public static string BuildCsv(IEnumerable<EventDetail> events)
    {
        StringBuilder csv = new("Time,Log,Level,Source,Event ID,Message\r\n");
        foreach (EventDetail e in events)
        {
            string[] fields = [FormatTime(e.Time), e.LogName, e.Level, e.Provider, e.EventId.ToString(CultureInfo.InvariantCulture), e.Message];
            csv.Append(string.Join(",", fields.Select(field =>
                field.IndexOfAny([',', '"', '\r', '\n']) < 0 ? field : "\"" + field.Replace("\"", "\"\"") + "\""))).Append("\r\n");
        }

        return csv.ToString();
    }

    /// <summary>
    /// The event as copied: level, source and ID, then log and time, a blank line and the message.
    /// </summary>
    public static string BuildText(EventDetail e) =>
        $"{e.Level} · {e.Provider} · Event {e.EventId}\r\nLog: {e.LogName}\r\nTime: {FormatTime(e.Time)}\r\n\r\n{e.Message}";

    private static string FormatTime(DateTime? time) => time?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) ?? "";
}
