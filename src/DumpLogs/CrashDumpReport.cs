using System.Globalization;
using System.Text;

namespace DumpLogs;

/// <summary>
/// Plain-text reports of parsed dumps, used for the clipboard and for the export file.
/// </summary>
public static class CrashDumpReport
{
    /// <summary>
    /// One dump: file facts, header fields, the analysis, and the debugger output when there is one.
    /// </summary>
    public static string Build(CrashDumpFile dump)
    {
        StringBuilder text = new();
        // Analysis is read throughout, so it must be set before Build is called.
        CrashDumpAnalysis analysis = dump.Analysis;
        text.AppendLine("Crash dump: " + dump.FileName);
        text.AppendLine("Path: " + dump.FilePath);
        // Invariant culture gives comma grouping, e.g. "1,234,567 bytes".
        text.AppendLine(string.Create(CultureInfo.InvariantCulture, $"Size: {dump.SizeBytes:N0} bytes"));
        // Times carry no zone; the parser gives them in local time.
        text.AppendLine("Written: " + dump.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        text.AppendLine("Crash time: " + (dump.DumpTime?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) ?? "Not reported"));
        text.AppendLine("Format: " + dump.DumpFormat);
        text.AppendLine($"Crash code: {dump.CrashCodeText} {analysis.BugCheckName}");
        // Parameters appear only with a bug check; a missing one prints "?".
        if (dump.BugCheckCode is not null)
            text.AppendLine($"Parameters: {Hex(dump.BugCheckParameter1)}, {Hex(dump.BugCheckParameter2)}, {Hex(dump.BugCheckParameter3)}, {Hex(dump.BugCheckParameter4)}");
        text.AppendLine("Crash location: " + dump.CrashLocationText);
        if (dump.ExceptionThreadId is not null)
            text.AppendLine($"Thread: {dump.ExceptionThreadId}");
        text.AppendLine($"Processor: {dump.ProcessorArchitecture}, {dump.ProcessorCount} processors");
        text.AppendLine("Operating system: " + dump.OperatingSystem);
        // At most five names are listed, then ", ...". ModuleCount is the header's count and can
        // exceed the names read.
        text.AppendLine($"Modules: {dump.ModuleCount}" + (dump.Modules.Count > 0 ? " (" + string.Join(", ", dump.Modules.Take(5)) + (dump.Modules.Count > 5 ? ", ..." : "") + ")" : ""));
        text.AppendLine("Parser: " + dump.ParserStatus);
        text.AppendLine();
        text.AppendLine("Summary: " + analysis.Summary);
        text.AppendLine("Likely cause: " + analysis.LikelyCause);
        text.AppendLine("Faulting module: " + analysis.FaultingModule);
        text.AppendLine("Faulting process: " + analysis.FaultingProcess);
        if (analysis.FailureBucketId.Length > 0)
            text.AppendLine("Failure bucket: " + analysis.FailureBucketId);
        text.AppendLine("Suggested action: " + analysis.SuggestedAction);
        text.AppendLine($"Confidence: {analysis.Confidence} ({analysis.Source})");
        if (analysis.DebuggerKeyValues.Length > 0)
            text.AppendLine("Debugger key values: " + analysis.DebuggerKeyValues);
        if (dump.DebuggerSummary.Length > 0)
        {
            text.AppendLine();
            text.AppendLine("Debugger output:");
            text.AppendLine(dump.DebuggerSummary);
        }

        // Trimming the trailing newline lets BuildAll place the rule lines.
        return text.ToString().TrimEnd();
    }

    /// <summary>
    /// All dumps, newest first as given, separated by a rule line; a note when there are none.
    /// </summary>
    public static string BuildAll(IReadOnlyList<CrashDumpFile> dumps)
    {
        if (dumps.Count == 0) return "SysDiag found no crash dumps.";
        // A rule of 60 dashes with a line break on each side.
        string rule = Environment.NewLine + new string('-', 60) + Environment.NewLine;
        return $"SysDiag crash dump report, {dumps.Count} dump(s)" + rule + string.Join(rule, dumps.Select(Build)) + Environment.NewLine;
    }

    /// <summary>
    /// No padding: 0 prints as "0x0".
    /// </summary>
    private static string Hex(ulong? value) => value is null ? "?" : $"0x{value.Value:X}";
}
