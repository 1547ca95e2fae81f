using System.IO.Compression;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SystemServices.Remote;

/// <summary>
/// One expected section of a SysDiag-remote bundle. Status is "Found", "Failed" (the collector
/// wrote "file.error.txt" instead; Note holds its first line) or "Missing".
/// </summary>
public sealed record RemoteBundleSection(string Name, string FileName, string Status, long SizeBytes, string Note);

/// <summary>
/// Severity is "Healthy", "Warning", "Critical" or "Unknown" (no health summary in the bundle).
/// </summary>
public sealed record RemoteBundleHealth(string Severity, string Title, string Details, string Action);

public sealed record RemoteBundleInspection(
    string FilePath,
    bool IsSysDiagRemote,
    string ComputerName,
    string CollectedAt,
    IReadOnlyList<RemoteBundleSection> Sections,
    RemoteBundleHealth Health)
{
    public IReadOnlyList<RemoteBundleSection> Missing => Sections.Where(section => section.Status != "Found").ToList();
}

/// <summary>
/// Reads a ZIP made by Collect-SysDiag.ps1 on another computer. Files are matched by name in any
/// folder of the ZIP, so a bundle that was unpacked and zipped again still reads.
/// </summary>
public static class RemoteBundleInspector
{
    /// <summary>
    /// The files Collect-SysDiag.ps1 writes, with the names the page shows.
    /// </summary>
    public static IReadOnlyList<(string Name, string FileName)> ExpectedSections { get; } =
    [
        ("Manifest", "manifest.json"),
        ("Health summary", "health-summary.txt"),
        ("System information", "system.txt"),
        ("Network", "network.txt"),
        ("Services", "services.csv"),
        ("Problem devices", "devices.txt"),
        ("Storage", "storage.txt"),
        ("Power", "power.txt"),
        ("System events", "events-system.txt"),
        ("Application events", "events-application.txt"),
        ("Installed updates", "updates.txt"),
        ("Crash dumps", "crash-dumps.txt"),
    ];

    public static RemoteBundleInspection Inspect(string zipPath)
    {
        using ZipArchive zip = ZipFile.OpenRead(zipPath);
        Dictionary<string, ZipArchiveEntry> files = zip.Entries
            .Where(entry => entry.Name.Length > 0)
            .GroupBy(entry => entry.Name, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);
        string Read(string name) => files.TryGetValue(name, out ZipArchiveEntry? entry) ? new StreamReader(entry.Open()).ReadToEnd() : "";

        List<RemoteBundleSection> sections = ExpectedSections.Select(expected =>
            files.TryGetValue(expected.FileName, out ZipArchiveEntry? found)
                ? new RemoteBundleSection(expected.Name, expected.FileName, "Found", found.Length, "")
                : files.ContainsKey(expected.FileName + ".error.txt")
                    ? new RemoteBundleSection(expected.Name, expected.FileName, "Failed", 0, Read(expected.FileName + ".error.txt").Trim().Split('\n')[0].Trim())
                    : new RemoteBundleSection(expected.Name, expected.FileName, "Missing", 0, "")).ToList();

        string? kind = null, computer = null, collected = null;
        try
        {
            using JsonDocument manifest = JsonDocument.Parse(Read("manifest.json"));
            string? Text(string property) => manifest.RootElement.TryGetProperty(property, out JsonElement value) ? value.ToString() : null;
            (kind, computer, collected) = (Text("kind"), Text("computer"), Text("collected"));
        }
        catch (Exception exception) when (exception is JsonException or InvalidOperationException)
        {
            // No manifest, or not a JSON object: not a SysDiag-remote bundle.
        }

        Dictionary<string, string> summary = ParseSummary(Read("health-summary.txt"));
        return new(
            zipPath,
            kind == "SysDiag-remote",
            computer ?? summary.GetValueOrDefault("Computer") ?? "Unknown",
            collected ?? "Unknown",
            sections,
            AssessHealth(summary, sections.Count(section => section.Status != "Found")));
    }

    /// <summary>
    /// "Key: Value" lines; the value keeps any further colons ("Lowest free disk: C: 12%").
    /// </summary>
    internal static Dictionary<string, string> ParseSummary(string text) => text
        .Split('\n')
        .Select(line => line.Trim().Split(": ", 2))
        .Where(parts => parts.Length == 2)
        .GroupBy(parts => parts[0], StringComparer.OrdinalIgnoreCase)
        .ToDictionary(group => group.Key, group => group.First()[1].Trim(), StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Unexpected shutdowns are critical; problem devices, less than 10 % free on a disk, more
    /// than 20 system errors in 7 days and missing or failed sections are warnings. The action is
    /// the one of the gravest finding.
    /// </summary>
    internal static RemoteBundleHealth AssessHealth(IReadOnlyDictionary<string, string> summary, int missingSections)
    {
        if (summary.Count == 0)
            return new("Unknown", "No health summary", "The bundle holds no readable health-summary.txt.", "Create a fresh collector package and run it again on the other PC.");

        List<(string Severity, string Finding, string Action)> findings = [];
        if (Number(summary, "Unexpected shutdowns (7 days)") is int shutdowns and > 0)
            findings.Add(("Critical", $"{shutdowns} unexpected shutdown(s) in 7 days.", "Check power, overheating and the Kernel-Power events in events-system.txt."));
        if (Number(summary, "Problem devices") is int devices and > 0)
            findings.Add(("Warning", $"{devices} device(s) report a problem.", "Open devices.txt and reinstall or update those drivers."));
        if (Number(summary, "Lowest free disk") is int free and < 10)
            findings.Add(("Warning", $"Low disk space: {summary["Lowest free disk"]} free.", "Free space on that drive."));
        if (Number(summary, "System errors (7 days)") is int errors and > 20)
            findings.Add(("Warning", $"{errors} system errors in 7 days.", "Review events-system.txt for repeating sources."));
        if (missingSections > 0)
            findings.Add(("Warning", $"{missingSections} section(s) missing or failed.", "Run a fresh collector package as administrator."));

        if (findings.Count == 0)
            return new("Healthy", "No problems in the remote health summary", string.Join(Environment.NewLine, summary.Select(pair => $"{pair.Key}: {pair.Value}")), "No action needed.");

        string severity = findings.Any(finding => finding.Severity == "Critical") ? "Critical" : "Warning";
        return new(
            severity,
            $"{findings.Count} finding(s) on {summary.GetValueOrDefault("Computer") ?? "the remote PC"}",
            string.Join(Environment.NewLine, findings.Select(finding => finding.Finding)),
            findings.First(finding => finding.Severity == severity).Action);
    }

    private static int? Number(IReadOnlyDictionary<string, string> summary, string key) =>
        summary.TryGetValue(key, out string? value) && Regex.Match(value, @"\d+") is { Success: true } match ? int.Parse(match.Value) : null;
}
