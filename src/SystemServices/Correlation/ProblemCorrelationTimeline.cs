/*
 * Gathers recent problem evidence from several sources into one timeline: event logs, Windows
 * Update history, crash dumps and devices in a non-healthy state. It then derives insights by
 * looking for crashes that follow updates, device events or storage events, clusters of service
 * failures, failed updates and repeated storage errors. The public constructor collects and then
 * builds insights, and each source is wrapped so that one failure becomes a warning instead of
 * stopping the scan. Every item enters through AddItem, which drops exact duplicates, and every
 * insight enters through AddInsight, which deduplicates and caps them. Insights are built from an
 * oldest-first copy of the items.
 */
using System.Diagnostics.Eventing.Reader;

namespace SystemServices.Correlation;

public class ProblemCorrelationTimeline
{
    /// <summary>
    /// This caps the records read from each of the System and Application logs, and the Setup log
    /// uses its own cap of 120. Skipped records still count against the cap.
    /// </summary>
    private const int MaximumEventLogItemsPerLog = 220;
    /// <summary>
    /// This limits only the Items view. The severity counts below still see every collected item.
    /// </summary>
    private const int MaximumTimelineItems = 240;

    private readonly List<CorrelationTimelineItem> items = new();
    private readonly List<CorrelationInsight> insights = new();
    /// <summary>
    /// This holds each insight's title plus its reference time, so the same finding about the same
    /// moment is added once.
    /// </summary>
    private readonly HashSet<string> insightKeys = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The initializer runs before the constructor body, so this time is already set when
    /// collection uses it as a fallback time for items that have no date.
    /// </summary>
    public DateTime CollectedAt { get; private set; } = DateTime.Now;
    public List<string> Warnings { get; private set; } = new();

    /// <summary>
    /// Items are listed newest first, and ties at the same time put the most severe first. The list
    /// is rebuilt on each access.
    /// </summary>
    public IReadOnlyList<CorrelationTimelineItem> Items => items
        .OrderByDescending(item => item.Time)
        .ThenBy(item => SeverityRank(item.Severity))
        .Take(MaximumTimelineItems)
        .ToList();

    /// <summary>
    /// Insights are listed most severe first, then newest first within each severity.
    /// </summary>
    public IReadOnlyList<CorrelationInsight> Insights => insights
        .OrderBy(insight => SeverityRank(insight.Severity))
        .ThenByDescending(insight => insight.ReferenceTime)
        .ToList();

    /// <summary>
    /// These counts cover all collected items, including any past the 240-item cap on Items.
    /// </summary>
    public int CriticalCount => items.Count(item => item.Severity == "Critical");
    public int WarningCount => items.Count(item => item.Severity == "Warning");
    public int ErrorCount => items.Count(item => item.Severity == "Error");

    public ProblemCorrelationTimeline()
    {
        Collect();
        BuildInsights();
    }

    /// <summary>
    /// Builds the timeline from items already collected (de-duplicated as collection does),
    /// reading no source.
    /// </summary>
    internal ProblemCorrelationTimeline(IEnumerable<CorrelationTimelineItem> collected)
    {
        // Items go through AddItem, so duplicates in the input are dropped. Warnings stay empty,
        // because no source is read.
        foreach (CorrelationTimelineItem item in collected) AddItem(item);
        BuildInsights();
    }

    private void Collect()
    {
        // Each source is collected on its own, so an access error on one log still lets the rest
        // of the timeline fill in.
        TryCollect("System event log", () => AddEventLogItems("System", MaximumEventLogItemsPerLog));
        TryCollect("Application event log", () => AddEventLogItems("Application", MaximumEventLogItemsPerLog));
        TryCollect("Setup event log", () => AddEventLogItems("Setup", 120));
        TryCollect("Windows Update history", AddUpdateHistoryItems);
        TryCollect("Crash dumps", AddCrashDumpItems);
        TryCollect("Current PCIe / device state", AddPcieDeviceIssueItems);
    }

    private void TryCollect(string section, Action collect)
    {
        try
        {
            collect();
        }
        catch (Exception exception)
        {
            // The warning has the form "Crash dumps: IOException - message", naming the section
            // and the exception type.
            Warnings.Add(section + ": " + exception.GetType().Name + " - " + exception.Message);
        }
    }

    private void AddEventLogItems(string logName, int maximumItems)
    {
        // The XPath filter keeps levels 1 to 3 only, which are critical, error and warning.
        // Reverse direction reads the newest records first.
        EventLogQuery query = new EventLogQuery(logName, PathType.LogName, "*[System[(Level=1 or Level=2 or Level=3)]]");
        query.ReverseDirection = true;
        using (EventLogReader reader = new EventLogReader(query))
        {
            // The counter advances for every record read, including ones skipped as unclassified,
            // so the limit bounds the reading work rather than the number of items added.
            for (int count = 0; count < maximumItems; count++)
            {
                EventRecord? record = reader.ReadEvent();
                // A null record means the log has no more matching events.
                if (record is null) return;
                using (record)
                {
                    // An event without a creation time is placed at the collection time.
                    DateTime time = record.TimeCreated ?? CollectedAt;
                    string provider = record.ProviderName ?? "Unknown provider";
                    string description = ReadEventDescription(record);
                    string? category = ClassifyEvent(logName, provider, record.Id, description);
                    // Events that match no category are left out of the timeline entirely.
                    if (category is null) continue;
                    AddItem(new CorrelationTimelineItem(
                        time,
                        category,
                        LevelToSeverity(record.Level),
                        category + ": " + provider + " event " + record.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        Trim(description, 460),
                        provider,
                        logName + " log, event " + record.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        ""));
                }
            }
        }
    }

    private void AddUpdateHistoryItems()
    {
        WinUpdates.UpdateHistoryReader reader = new WinUpdates.UpdateHistoryReader();
        foreach (WinUpdates.UpdateHistoryEntry entry in reader.GetRecent(120))
        {
            // "Failed" or "Aborted" anywhere in the result makes the entry Critical. A result
            // containing "errors", such as "Succeeded with errors", makes it Warning. Everything
            // else is Info.
            string severity = entry.Result.Contains("Failed", StringComparison.OrdinalIgnoreCase) ||
                              entry.Result.Contains("Aborted", StringComparison.OrdinalIgnoreCase)
                ? "Critical"
                : entry.Result.Contains("errors", StringComparison.OrdinalIgnoreCase)
                    ? "Warning"
                    : "Info";
            AddItem(new CorrelationTimelineItem(
                entry.Date,
                "Windows Update",
                severity,
                "Windows Update " + entry.Operation.ToLowerInvariant() + ": " + entry.Title,
                "Result: " + entry.Result + ". " + Trim(entry.Description, 360),
                "Windows Update Agent",
                "HRESULT 0x" + entry.HResult.ToString("X8") + ", client " + entry.ClientApplicationId,
                entry.SupportUrl));
        }
    }

    private void AddCrashDumpItems()
    {
        // Dumps are only parsed here; false turns off debugger analysis for them.
        DumpLogs.DumpLogs dumps = new DumpLogs.DumpLogs(false);
        foreach (DumpLogs.CrashDumpFile dump in dumps.Dumps)
        {
            // The time recorded inside the dump is preferred, and the file write time is the
            // fallback.
            DateTime time = dump.DumpTime ?? dump.LastWriteTime;
            AddItem(new CorrelationTimelineItem(
                time,
                "Crash dump",
                "Critical",
                "Crash dump: " + dump.FileName,
                dump.Analysis.Summary + " Likely cause: " + dump.Analysis.LikelyCause + ". Faulting module: " + dump.Analysis.FaultingModule + ".",
                "Dump parser",
                dump.CrashCodeText + ", " + dump.DumpFormat + ", " + dump.ParserStatus,
                dump.FilePath));
        }
    }

    private void AddPcieDeviceIssueItems()
    {
        Hardware.PcieInfo devices = new Hardware.PcieInfo();
        foreach (var group in devices.PcieDevices)
        {
            // Only groups other than "Healthy" are reported, and the group key becomes the item's
            // severity.
            if (group.Key == "Healthy") continue;
            foreach (Hardware.PCIe device in group.Value)
            {
                DateTime time = TryParseDate(device.DriverInstallDate) ?? CollectedAt;
                // The evidence says whether the time came from the driver install date or from the
                // scan itself.
                string source = time == CollectedAt ? "Observed during this scan." : "Driver install date.";
                AddItem(new CorrelationTimelineItem(
                    time,
                    "Device Manager",
                    group.Key,
                    "Device issue: " + device.DeviceName,
                    device.Code + " Status: " + device.Status + ". Link: " + device.CurrentLink + " / " + device.MaximumLink + ".",
                    device.Service,
                    source + " ConfigManagerErrorCode " + device.ConfigCode.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    device.DeviceId));
            }
        }
    }

    private void BuildInsights()
    {
        // Sorting oldest first lets the builders below search around each item in time order. The
        // order of the builder calls matters, because AddInsight stops at 18 insights and earlier
        // builders fill the slots first.
        List<CorrelationTimelineItem> ordered = items.OrderBy(item => item.Time).ToList();
        BuildCrashInsights(ordered);
        BuildServiceClusterInsights(ordered);
        BuildUpdateFailureInsights(ordered);
        BuildStorageRiskInsights(ordered);
        // With no pattern found, one Info insight is still produced, so the insight list is never
        // empty.
        if (insights.Count == 0)
        {
            insights.Add(new CorrelationInsight(
                CollectedAt,
                "Info",
                "No strong relationship detected yet",
                "SysDiag collected timeline evidence, but no clear update-crash, device-crash, storage-crash, or service-failure cluster was found in this pass.",
                "This does not mean the machine is healthy. It means the current evidence did not form a high-confidence pattern.",
                "Open Event logs, Crash dumps, Device manager, Windows Update, and Storage for deeper raw details."));
        }
    }

    private void BuildCrashInsights(List<CorrelationTimelineItem> ordered)
    {
        // Each crash-type item is checked for three triggers on its own, so one crash can produce
        // up to three insights.
        foreach (CorrelationTimelineItem crash in ordered.Where(item => item.Category == "Crash dump" || item.Category == "Crash / unexpected shutdown" || item.Category == "Application crash"))
        {
            // This finds the latest update at or before the crash within 24 hours. For example,
            // for a crash at 10:00 with updates at 09:00 and at 11:00 the previous day, the 09:00
            // update is chosen and reported as 1 hours before.
            CorrelationTimelineItem? update = FindPrior(ordered, crash, item => item.Category == "Windows Update", TimeSpan.FromHours(24));
            if (update is not null)
            {
                AddInsight(new CorrelationInsight(
                    crash.Time,
                    crash.Category == "Application crash" ? "Warning" : "Critical",
                    "Crash followed a Windows Update event",
                    crash.Title + " happened " + FormatAge(crash.Time - update.Time) + " after " + update.Title + ".",
                    update.Evidence + " | " + crash.Evidence,
                    "If the crash started after this update, compare the update title, driver changes, and crash module before uninstalling anything."));
            }

            CorrelationTimelineItem? device = FindPrior(ordered, crash, item => item.Category == "Device / driver" || item.Category == "Device Manager", TimeSpan.FromHours(12));
            if (device is not null)
            {
                AddInsight(new CorrelationInsight(
                    crash.Time,
                    crash.Category == "Application crash" ? "Warning" : "Critical",
                    "Device or driver event happened before a crash",
                    crash.Title + " happened " + FormatAge(crash.Time - device.Time) + " after " + device.Title + ".",
                    device.Evidence + " | " + crash.Evidence,
                    "Check the affected device, driver version, and rollback/install date before blaming unrelated hardware."));
            }

            // Unlike the two checks above, storage events may come before or after the crash. The
            // closest one within 2 hours on either side is used.
            CorrelationTimelineItem? storage = FindNearby(ordered, crash, item => item.Category == "Storage", TimeSpan.FromHours(2));
            if (storage is not null)
            {
                AddInsight(new CorrelationInsight(
                    crash.Time,
                    "Critical",
                    "Storage event near crash time",
                    storage.Title + " was logged within " + FormatAge((crash.Time - storage.Time).Duration()) + " of " + crash.Title + ".",
                    storage.Evidence + " | " + crash.Evidence,
                    "Prioritize disk health, controller errors, file-system errors, and recent storage-driver changes."));
            }
        }
    }

    private void BuildServiceClusterInsights(List<CorrelationTimelineItem> ordered)
    {
        List<CorrelationTimelineItem> serviceEvents = ordered.Where(item => item.Category == "Service failure").ToList();
        foreach (CorrelationTimelineItem serviceFailure in serviceEvents)
        {
            // The window counts the failure itself and spans 30 minutes on either side. For
            // example, failures at 10:00, 10:10 and 10:25 give three for the 10:00 failure, which
            // makes that the insight's reference time.
            List<CorrelationTimelineItem> nearby = serviceEvents
                .Where(item => (item.Time - serviceFailure.Time).Duration() <= TimeSpan.FromMinutes(30))
                .ToList();
            if (nearby.Count >= 3)
            {
                AddInsight(new CorrelationInsight(
                    serviceFailure.Time,
                    "Warning",
                    "Service failures are clustered",
                    nearby.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + " service failures were logged within 30 minutes. This often points to a shared dependency, account problem, update, or broken component.",
                    string.Join(" | ", nearby.Take(4).Select(item => item.Evidence)),
                    "Open Services and Event logs. Check whether the failing services share the same executable path, account, dependency, or recent update."));
                // Only the first cluster found produces an insight, so overlapping clusters do not
                // repeat it.
                break;
            }
        }
    }

    private void BuildUpdateFailureInsights(List<CorrelationTimelineItem> ordered)
    {
        // The list is oldest first, so these are the six oldest failed or partial updates.
        foreach (CorrelationTimelineItem update in ordered
            .Where(item => item.Category == "Windows Update" && (item.Severity == "Critical" || item.Severity == "Warning"))
            .Take(6))
        {
            AddInsight(new CorrelationInsight(
                update.Time,
                update.Severity,
                "Windows Update reported a failed or partial result",
                update.Title + " reported " + update.Detail,
                update.Evidence,
                "Use the Windows Update page to verify services, retry the scan, inspect the HRESULT, or reset update components if failures repeat."));
        }
    }

    private void BuildStorageRiskInsights(List<CorrelationTimelineItem> ordered)
    {
        List<CorrelationTimelineItem> storage = ordered.Where(item => item.Category == "Storage").ToList();
        // A single storage event produces no insight here. Two or more produce one insight, dated
        // at the newest event, whose evidence comes from the last four events.
        if (storage.Count < 2) return;
        AddInsight(new CorrelationInsight(
            storage[^1].Time,
            "Critical",
            "Repeated storage warnings or errors detected",
            storage.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + " disk, NTFS, volume shadow copy, or storage-controller events were found in the collected event window.",
            string.Join(" | ", storage.TakeLast(4).Select(item => item.Evidence)),
            "Check Storage first. Back up important data before running destructive repair actions."));
    }

    private void AddInsight(CorrelationInsight insight)
    {
        string key = insight.Title + "|" + insight.ReferenceTime.ToString("O", System.Globalization.CultureInfo.InvariantCulture);
        // The key is recorded before the cap check, so an insight dropped by the cap still blocks
        // a later identical one.
        if (!insightKeys.Add(key)) return;
        if (insights.Count >= 18) return;
        insights.Add(insight);
    }

    private void AddItem(CorrelationTimelineItem item)
    {
        // Detail, Source and Reference are ignored, so items that differ only in those fields
        // count as duplicates. The check scans every stored item on each add.
        if (items.Any(existing => existing.Time == item.Time &&
            existing.Category == item.Category &&
            existing.Title == item.Title &&
            existing.Evidence == item.Evidence))
        {
            return;
        }
        items.Add(item);
    }

    private static CorrelationTimelineItem? FindPrior(List<CorrelationTimelineItem> ordered, CorrelationTimelineItem target, Func<CorrelationTimelineItem, bool> predicate, TimeSpan window)
    {
        // The target is excluded by reference, so another item at the same time still qualifies.
        // Among the matches, the one nearest before the target is chosen.
        return ordered
            .Where(item => !ReferenceEquals(item, target) && predicate(item) && item.Time <= target.Time && target.Time - item.Time <= window)
            .OrderByDescending(item => item.Time)
            .FirstOrDefault();
    }

    private static CorrelationTimelineItem? FindNearby(List<CorrelationTimelineItem> ordered, CorrelationTimelineItem target, Func<CorrelationTimelineItem, bool> predicate, TimeSpan window)
    {
        // The match may lie on either side of the target, and the one with the smallest absolute
        // gap wins.
        return ordered
            .Where(item => !ReferenceEquals(item, target) && predicate(item) && (target.Time - item.Time).Duration() <= window)
            .OrderBy(item => (target.Time - item.Time).Duration())
            .FirstOrDefault();
    }

    internal static string? ClassifyEvent(string logName, string provider, int eventId, string message)
    {
        // The text searched below includes the provider, the log name and the message, so a
        // keyword in any of them matches.
        string text = provider + " " + logName + " " + message;
        // Checks run in order and the first match wins. For example, an Application Error event
        // whose message mentions a disk is classified as Storage, not as an application crash.
        if (provider.Contains("Service Control Manager", StringComparison.OrdinalIgnoreCase) &&
            ((eventId >= 7000 && eventId <= 7099) || eventId == 7023 || eventId == 7024 || eventId == 7031 || eventId == 7034 || eventId == 7038))
        {
            return "Service failure";
        }
        // Event IDs 41 and 6008 match from any provider or log.
        if (eventId == 41 || eventId == 6008 || provider.Contains("Kernel-Power", StringComparison.OrdinalIgnoreCase) || provider.Contains("BugCheck", StringComparison.OrdinalIgnoreCase))
        {
            return "Crash / unexpected shutdown";
        }
        if (ContainsAny(text, "disk", "ntfs", "storahci", "stornvme", "iaStor", "volsnap", "bad block", "controller error"))
        {
            return "Storage";
        }
        if (provider.Contains("Application Error", StringComparison.OrdinalIgnoreCase) ||
            provider.Contains("Windows Error Reporting", StringComparison.OrdinalIgnoreCase) ||
            (logName.Equals("Application", StringComparison.OrdinalIgnoreCase) && (eventId == 1000 || eventId == 1001 || eventId == 1026)))
        {
            return "Application crash";
        }
        // Every classified event from the Setup log that reached this point falls here.
        if (provider.Contains("WindowsUpdateClient", StringComparison.OrdinalIgnoreCase) || logName.Equals("Setup", StringComparison.OrdinalIgnoreCase))
        {
            return "Windows Update";
        }
        // "driver" matches the provider, the log name or the message, so this check catches many
        // events that the checks above did not.
        if (ContainsAny(text, "Kernel-PnP", "UserPnp", "DriverFrameworks", "driver", "device install", "device configured", "device started", "device deleted"))
        {
            return "Device / driver";
        }
        return null;
    }

    private static string ReadEventDescription(EventRecord record)
    {
        try
        {
            // A null description or a description read error both become the same placeholder
            // text.
            return record.FormatDescription() ?? "No description available";
        }
        catch (EventLogException)
        {
            return "No description available";
        }
    }

    private static string LevelToSeverity(byte? level)
    {
        // Any level other than 1, 2 or 3, including null, maps to Info.
        return level switch
        {
            1 => "Critical",
            2 => "Error",
            3 => "Warning",
            _ => "Info"
        };
    }

    private static int SeverityRank(string? severity)
    {
        // Unrecognized or null severities rank 4, after Info.
        return severity switch
        {
            "Critical" => 0,
            "Error" => 1,
            "Warning" => 2,
            "Info" => 3,
            _ => 4
        };
    }

    private static bool ContainsAny(string value, params string[] needles)
    {
        return needles.Any(needle => value.Contains(needle, StringComparison.OrdinalIgnoreCase));
    }

    private static string Trim(string value, int maximumLength)
    {
        // A null separator splits on any whitespace, so runs of spaces and line breaks collapse to
        // single spaces before the length check.
        string clean = string.Join(" ", (value ?? string.Empty).Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
        if (clean.Length <= maximumLength) return clean;
        // The cut keeps room for the ellipsis. For example, with a limit of 460 a longer text
        // keeps 457 characters plus "...".
        return clean.Substring(0, Math.Max(0, maximumLength - 3)) + "...";
    }

    private static DateTime? TryParseDate(string value)
    {
        // Empty text or the literal "Unknown" counts as no date, and the caller then falls back to
        // the collection time.
        if (string.IsNullOrWhiteSpace(value) || value.Equals("Unknown", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        // The text is parsed with the current culture and read as local time.
        if (DateTime.TryParse(value, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AssumeLocal, out DateTime parsed))
        {
            return parsed;
        }

        return null;
    }

    private static string FormatAge(TimeSpan value)
    {
        // The gap's sign is dropped, so an item after the target reads the same as one before it.
        value = value.Duration();
        if (value.TotalDays >= 1)
        {
            // For example, 36 hours gives TotalDays 1.5, shown as "1.5 days". 90 minutes gives
            // "1.5 hours".
            return value.TotalDays.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + " days";
        }
        if (value.TotalHours >= 1)
        {
            return value.TotalHours.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + " hours";
        }
        // Gaps under an hour are rounded to whole minutes with a minimum of 1, so 20 seconds shows
        // as "1 minutes".
        return Math.Max(1, (int)Math.Round(value.TotalMinutes)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " minutes";
    }
}

/// <summary>
/// An immutable record of one timeline event. Category and Severity are the strings the insight
/// builders match on exactly.
/// </summary>
public sealed class CorrelationTimelineItem
{
    public DateTime Time { get; private set; }
    public string Category { get; private set; }
    public string Severity { get; private set; }
    public string Title { get; private set; }
    public string Detail { get; private set; }
    public string Source { get; private set; }
    public string Evidence { get; private set; }
    public string Reference { get; private set; }

    public CorrelationTimelineItem(DateTime time, string category, string severity, string title, string detail, string source, string evidence, string reference)
    {
        Time = time;
        Category = category;
        Severity = severity;
        Title = title;
        Detail = detail;
        Source = source;
        Evidence = evidence;
        Reference = reference;
    }
}

/// <summary>
/// An immutable finding. ReferenceTime and Title together form its deduplication key.
/// </summary>
public sealed class CorrelationInsight
{
    public DateTime ReferenceTime { get; private set; }
    public string Severity { get; private set; }
    public string Title { get; private set; }
    public string Detail { get; private set; }
    public string Evidence { get; private set; }
    public string Recommendation { get; private set; }

    public CorrelationInsight(DateTime referenceTime, string severity, string title, string detail, string evidence, string recommendation)
    {
        ReferenceTime = referenceTime;
        Severity = severity;
        Title = title;
        Detail = detail;
        Evidence = evidence;
        Recommendation = recommendation;
    }
}
