namespace DumpLogs;

/// <summary>
/// Normalized result shown by the crash-analysis UI.
/// </summary>
public sealed record CrashDumpAnalysis(
    string Summary,
    string BugCheckName,
    string LikelyCause,
    string FaultingModule,
    string FaultingProcess,
    string FailureBucketId,
    string SuggestedAction,
    string Confidence,
    string Source,
    string DebuggerKeyValues);
