using System.Diagnostics.Eventing.Reader;

namespace WinUpdates;

/// <summary>
/// One event log record: Level is "Critical", "Error", "Warning", "Information" or "Verbose";
/// Properties are the event's data values as text, in order.
/// </summary>
public sealed record EventDetail(
    string LogName,
    string Provider,
    int EventId,
    string Level,
    DateTime? Time,
    string Message,
    IReadOnlyList<string> Properties);

/// <summary>
/// Reads records of a Windows event log through an XPath query.
/// </summary>
public static class EventLogRecords
{
    /// <summary>
    /// At most <paramref name="max"/> records of the log that match the query, newest first. A
    /// record whose message cannot be rendered keeps an empty message.
    /// </summary>
    public static List<EventDetail> Read(string logName, string xpath, int max)
    {
        List<EventDetail> events = [];
        using EventLogReader reader = new(new EventLogQuery(logName, PathType.LogName, xpath) { ReverseDirection = true });
        while (events.Count < max && reader.ReadEvent() is EventRecord record)
        {
            using (record)
            {
                string message;
                try
                {
                    message = record.FormatDescription() ?? "";
                }
                catch (EventLogException)
                {
                    message = "";
                }

                events.Add(new EventDetail(logName, record.ProviderName ?? "", record.Id, LevelName(record.Level), record.TimeCreated,
                    message.Trim(), record.Properties.Select(property => property.Value?.ToString() ?? "").ToList()));
            }
        }

        return events;
    }

    /// <summary>
    /// The XPath time condition for records created at or after <paramref name="from"/>.
    /// </summary>
    public static string Since(DateTime from) => $"TimeCreated[@SystemTime>='{from.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.fffZ}']";

    /// <summary>
    /// Event levels 1-3 by name; 0 (log always) and 4 read "Information", anything else "Verbose".
    /// </summary>
    public static string LevelName(byte? level) => level switch
    {
        1 => "Critical",
        2 => "Error",
        3 => "Warning",
        0 or 4 => "Information",
        _ => "Verbose"
    };
}
