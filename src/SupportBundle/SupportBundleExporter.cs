using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SupportBundle;

/// <summary>
/// What the support bundle masks (the five Redact options) and which optional sections it adds
/// (crash dump summaries, tails of the Windows setup and servicing logs).
/// </summary>
public sealed class SupportBundlePrivacyOptions
{
    public bool RedactUserName { get; init; }
    public bool RedactMachineName { get; init; }
    public bool RedactSerialNumbers { get; init; }
    public bool RedactIpAddresses { get; init; }
    public bool RedactFilePaths { get; init; }
    public bool IncludeCrashDumpSummaries { get; init; }
    public bool IncludeRawLogs { get; init; }
}

public sealed record SupportBundleEntry(string Name, long SizeBytes);

/// <summary>
/// The files written to the ZIP and one warning per section that could not be collected.
/// </summary>
public sealed record SupportBundleResult(IReadOnlyList<SupportBundleEntry> Entries, IReadOnlyList<string> Warnings);

/// <summary>
/// One file of the bundle and the collector that fills it: a string is written as it is, any
/// other value as indented JSON.
/// </summary>
internal sealed record SupportBundleSection(string FileName, Func<object> Collect);

public sealed class SupportBundleExporter
{
    private const int RawLogTailBytes = 512 * 1024;

    private static readonly string[] RawLogs = ["inf/setupapi.dev.log", "Logs/CBS/CBS.log", "Logs/DISM/dism.log"];

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        ReferenceHandler = ReferenceHandler.IgnoreCycles,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// The sections for the chosen options; the collectors of SysDiag unless a test sets its own.
    /// </summary>
    internal Func<SupportBundlePrivacyOptions, IEnumerable<SupportBundleSection>> Sections { get; init; } = DefaultSections;

    /// <summary>
    /// Writes the ZIP at path, replacing a file there. Each section runs in turn; one that throws
    /// is written as "file.error.txt" holding the error and the others still run. Every text is
    /// redacted as the options say, and collection-warnings.txt lists the failed sections.
    /// </summary>
    public SupportBundleResult Create(string path, SupportBundlePrivacyOptions options)
    {
        SupportBundleRedactor redactor = new(options, Environment.UserName, Environment.MachineName);
        List<SupportBundleEntry> entries = [];
        List<string> warnings = [];
        using FileStream stream = new(path, FileMode.Create);
        using ZipArchive zip = new(stream, ZipArchiveMode.Create);

        void Write(string name, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(redactor.Redact(text));
            using (Stream entry = zip.CreateEntry(name).Open())
                entry.Write(bytes);
            entries.Add(new(name, bytes.Length));
        }

        foreach (SupportBundleSection section in Sections(options))
        {
            string text;
            string name = section.FileName;
            try
            {
                object value = section.Collect();
                text = value as string ?? JsonSerializer.Serialize(value, value.GetType(), JsonOptions);
            }
            catch (Exception exception)
            {
                name += ".error.txt";
                text = $"{section.FileName} could not be collected: {exception.GetType().Name}: {exception.Message}";
                warnings.Add(text);
            }

            Write(name, text);
        }

        Write("collection-warnings.txt", warnings.Count == 0 ? "No collection warnings." : string.Join(Environment.NewLine, warnings));
        return new(entries, warnings);
    }

    private static IEnumerable<SupportBundleSection> DefaultSections(SupportBundlePrivacyOptions options)
    {
        yield return new("system.txt", SystemSummary);
        yield return new("hardware.json", () => new Hardware.HardwareInfo());
        yield return new("devices.json", () => new Hardware.PcieInfo());
        yield return new("storage.json", () => new Hardware.StorageInfo());
        yield return new("services.json", () => new Services.ServiceInventory(Services.ServiceTarget.Local).Services);
        yield return new("power.json", () => new SystemServices.Power.PowerDiagnosticsInfo());
        yield return new("network.json", () => new NetworkDiagnostics.NetworkDiagnosticsInfo());
        yield return new("timeline.json", () => new SystemServices.Correlation.ProblemCorrelationTimeline());
        yield return new("startup.json", () => new SystemServices.Startup.StartupAutostartInfo());
        yield return new("security.json", () => new SecurityPosture.SecurityPostureInfo());
        if (options.IncludeCrashDumpSummaries)
            yield return new("crash-dumps.json", () => new DumpLogs.DumpLogs().Dumps);
        if (options.IncludeRawLogs)
        {
            string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            foreach (string log in RawLogs)
                yield return new("logs/" + Path.GetFileName(log), () => ReadTail(Path.Combine(windows, log), RawLogTailBytes));
        }
    }

    private static string SystemSummary() => string.Join(Environment.NewLine,
        $"Created: {DateTime.Now:O}",
        $"Computer: {Environment.MachineName}",
        $"User: {Environment.UserName}",
        $"OS: {RuntimeInformation.OSDescription} ({Environment.OSVersion.Version}, {RuntimeInformation.OSArchitecture})",
        $"Processors: {Environment.ProcessorCount}",
        $"Up time: {TimeSpan.FromMilliseconds(Environment.TickCount64):d\\.hh\\:mm}",
        $"SysDiag: {typeof(SupportBundleExporter).Assembly.GetName().Version?.ToString(3)}");

    /// <summary>
    /// The last maxBytes of a log, read while Windows may still be writing it.
    /// </summary>
    internal static string ReadTail(string path, int maxBytes)
    {
        using FileStream stream = new(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        stream.Seek(Math.Max(0, stream.Length - maxBytes), SeekOrigin.Begin);
        using StreamReader reader = new(stream);
        return reader.ReadToEnd();
    }
}
