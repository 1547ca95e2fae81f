/*
 * Holds the file details and the parsed header fields of one crash dump, along with a
 * CrashDumpAnalysis for it. The constructor stores every value as given and then fills Analysis,
 * either from the argument or by passing the nearly complete instance to CrashDumpAnalyzer.Create.
 * Setters are private, so a new debugger summary is applied through WithDebuggerAnalysis, which
 * returns a new instance instead of changing this one. The copy shares the same Modules list
 * object.
 */
namespace DumpLogs;

/// <summary>
/// Stores metadata for a Windows crash dump and a best-effort parse of its common headers.
/// </summary>
public sealed class CrashDumpFile
{
    public string FilePath { get; private set; }
    public string FileName { get; private set; }
    public string DirectoryPath { get; private set; }
    public long SizeBytes { get; private set; }
    public DateTime LastWriteTime { get; private set; }

    public string DumpFormat { get; private set; }
    public bool IsMinidump { get; private set; }
    public bool IsKernelDump { get; private set; }
    public DateTime? DumpTime { get; private set; }

    public string ProcessorArchitecture { get; private set; }
    public int ProcessorCount { get; private set; }
    public string OperatingSystem { get; private set; }

    /// <summary>
    /// Null when the parsed streams held no exception record; CrashCodeText falls back to this only
    /// when BugCheckCode is also null.
    /// </summary>
    public uint? ExceptionCode { get; private set; }
    public ulong? ExceptionAddress { get; private set; }
    public uint? ExceptionThreadId { get; private set; }

    /// <summary>
    /// When set, this takes priority over ExceptionCode in CrashCodeText, even if both are present.
    /// </summary>
    public uint? BugCheckCode { get; private set; }
    public ulong? BugCheckParameter1 { get; private set; }
    public ulong? BugCheckParameter2 { get; private set; }
    public ulong? BugCheckParameter3 { get; private set; }
    public ulong? BugCheckParameter4 { get; private set; }

    /// <summary>
    /// Nothing ties ModuleCount to Modules.Count; both are stored exactly as passed.
    /// </summary>
    public int ModuleCount { get; private set; }
    public List<string> Modules { get; private set; }
    public string ParserStatus { get; private set; }
    public string DebuggerSummary { get; private set; }

    /// <summary>
    /// Gets the analysis for the current dump metadata.
    /// </summary>
    public CrashDumpAnalysis Analysis { get; private set; }

    /// <summary>
    /// Creates dump metadata, including a best-effort header parser result and a debugger summary.
    /// </summary>
    public CrashDumpFile(
        string filePath,
        string fileName,
        string directoryPath,
        long sizeBytes,
        DateTime lastWriteTime,
        string dumpFormat,
        bool isMinidump,
        bool isKernelDump,
        DateTime? dumpTime,
        string processorArchitecture,
        int processorCount,
        string operatingSystem,
        uint? exceptionCode,
        ulong? exceptionAddress,
        uint? exceptionThreadId,
        uint? bugCheckCode,
        ulong? bugCheckParameter1,
        ulong? bugCheckParameter2,
        ulong? bugCheckParameter3,
        ulong? bugCheckParameter4,
        int moduleCount,
        List<string> modules,
        string parserStatus,
        string debuggerSummary,
        CrashDumpAnalysis? analysis = null)
    {
        FilePath = filePath;
        FileName = fileName;
        DirectoryPath = directoryPath;
        SizeBytes = sizeBytes;
        LastWriteTime = lastWriteTime;

        DumpFormat = dumpFormat;
        IsMinidump = isMinidump;
        IsKernelDump = isKernelDump;
        DumpTime = dumpTime;

        ProcessorArchitecture = processorArchitecture;
        ProcessorCount = processorCount;
        OperatingSystem = operatingSystem;

        ExceptionCode = exceptionCode;
        ExceptionAddress = exceptionAddress;
        ExceptionThreadId = exceptionThreadId;

        BugCheckCode = bugCheckCode;
        BugCheckParameter1 = bugCheckParameter1;
        BugCheckParameter2 = bugCheckParameter2;
        BugCheckParameter3 = bugCheckParameter3;
        BugCheckParameter4 = bugCheckParameter4;

        ModuleCount = moduleCount;
        Modules = modules;
        ParserStatus = parserStatus;
        DebuggerSummary = debuggerSummary;
        // Every other property is assigned above this line, so the analyzer gets an instance that
        // already holds all fields except Analysis. A supplied analysis skips the analyzer call
        // entirely.
        Analysis = analysis ?? CrashDumpAnalyzer.Create(this, debuggerSummary);
    }

    /// <summary>
    /// Bugcheck codes are printed in hex without padding, so 26 gives "Bugcheck 0x1A". Exception
    /// codes are padded to eight digits, so 5 gives "Exception 0x00000005".
    /// </summary>
    public string CrashCodeText =>
        BugCheckCode is not null
            ? $"Bugcheck 0x{BugCheckCode.Value:X}"
            : ExceptionCode is not null
                ? $"Exception 0x{ExceptionCode.Value:X8}"
                : "No crash code in parsed streams";

    /// <summary>
    /// The address is printed in hex without padding, so 4096 gives "0x1000".
    /// </summary>
    public string CrashLocationText => ExceptionAddress is null ? "Not reported" : $"0x{ExceptionAddress.Value:X}";

    /// <summary>
    /// Creates a copy of this metadata with a debugger summary and regenerated analysis.
    /// </summary>
    public CrashDumpFile WithDebuggerAnalysis(string debuggerSummary)
    {
        // The analysis runs on this instance, which still holds the old DebuggerSummary, together
        // with the new summary argument. Passing the result to the constructor keeps it from
        // calling the analyzer a second time.
        CrashDumpAnalysis analysis = CrashDumpAnalyzer.Create(this, debuggerSummary);
        return new CrashDumpFile(
            FilePath,
            FileName,
            DirectoryPath,
            SizeBytes,
            LastWriteTime,
            DumpFormat,
            IsMinidump,
            IsKernelDump,
            DumpTime,
            ProcessorArchitecture,
            ProcessorCount,
            OperatingSystem,
            ExceptionCode,
            ExceptionAddress,
            ExceptionThreadId,
            BugCheckCode,
            BugCheckParameter1,
            BugCheckParameter2,
            BugCheckParameter3,
            BugCheckParameter4,
            ModuleCount,
            Modules,
            ParserStatus,
            debuggerSummary,
            analysis);
    }
}
