using System.Globalization;
using System.Text.RegularExpressions;

namespace DumpLogs;

/// <summary>
/// Turns a parsed dump and optional `!analyze -v` output into a CrashDumpAnalysis. It receives a
/// CrashDumpFile whose Analysis is not set yet and reads only its other properties. Debugger fields
/// (BUGCHECK_CODE, PROCESS_NAME, IMAGE_NAME/MODULE_NAME, FAILURE_BUCKET_ID, KEY_VALUES_STRING) win
/// over the header; the bug check or exception code picks the name, likely cause and action.
/// </summary>
public static class CrashDumpAnalyzer
{
    private const string DriverAction = "Update or roll back the named driver (often graphics, network, storage or security software), then watch for new dumps.";
    private const string MemoryAction = "Run Windows Memory Diagnostic or MemTest86, remove memory overclocks (XMP/EXPO), then update drivers.";
    private const string StorageAction = "Check the disk with chkdsk and SMART data, update storage drivers and firmware, and check cables.";
    private const string GpuAction = "Update or cleanly reinstall the graphics driver, remove GPU overclocks, and check GPU power and cooling.";
    private const string HardwareAction = "Check temperatures, power supply and BIOS updates, and remove CPU or memory overclocks.";
    private const string SystemFileAction = "Run sfc /scannow and DISM /Online /Cleanup-Image /RestoreHealth, then check the disk.";

    private static readonly Dictionary<uint, (string Name, string Cause, string Action)> BugChecks = new()
    {
        [0x0A] = ("IRQL_NOT_LESS_OR_EQUAL", "A driver touched pageable or invalid memory at a raised IRQL.", DriverAction),
        [0x19] = ("BAD_POOL_HEADER", "Kernel pool memory was corrupted, usually by a driver.", DriverAction),
        [0x1A] = ("MEMORY_MANAGEMENT", "Memory management found corruption: faulty RAM or a driver.", MemoryAction),
        [0x1E] = ("KMODE_EXCEPTION_NOT_HANDLED", "A kernel-mode driver raised an exception nobody handled.", DriverAction),
        [0x24] = ("NTFS_FILE_SYSTEM", "The NTFS driver hit a problem, often disk or file system corruption.", StorageAction),
        [0x3B] = ("SYSTEM_SERVICE_EXCEPTION", "An exception happened while a system call ran, often in a driver.", DriverAction),
        [0x50] = ("PAGE_FAULT_IN_NONPAGED_AREA", "Invalid memory was referenced: a driver bug or faulty RAM.", MemoryAction),
        [0x7A] = ("KERNEL_DATA_INPAGE_ERROR", "Kernel data could not be read back from the page file or disk.", StorageAction),
        [0x7B] = ("INACCESSIBLE_BOOT_DEVICE", "Windows lost access to the boot disk during startup.", StorageAction),
        [0x7E] = ("SYSTEM_THREAD_EXCEPTION_NOT_HANDLED", "A system thread raised an exception nobody handled, usually in a driver.", DriverAction),
        [0x7F] = ("UNEXPECTED_KERNEL_MODE_TRAP", "The CPU raised a trap the kernel could not handle: hardware or a driver.", HardwareAction),
        [0x9C] = ("MACHINE_CHECK_EXCEPTION", "The CPU reported a hardware error.", HardwareAction),
        [0x9F] = ("DRIVER_POWER_STATE_FAILURE", "A driver did not finish a power (sleep, wake or device power) request in time.", DriverAction),
        [0xA0] = ("INTERNAL_POWER_ERROR", "The power policy manager hit a fatal error.", DriverAction),
        [0xBE] = ("ATTEMPTED_WRITE_TO_READONLY_MEMORY", "A driver wrote to read-only memory.", DriverAction),
        [0xC2] = ("BAD_POOL_CALLER", "A driver made an invalid pool memory request.", DriverAction),
        [0xC5] = ("DRIVER_CORRUPTED_EXPOOL", "A driver corrupted the kernel pool.", DriverAction),
        [0xD1] = ("DRIVER_IRQL_NOT_LESS_OR_EQUAL", "A driver accessed pageable or invalid memory at a raised IRQL.", DriverAction),
        [0xEA] = ("THREAD_STUCK_IN_DEVICE_DRIVER", "A device driver, usually graphics, spun in an endless loop.", GpuAction),
        [0xED] = ("UNMOUNTABLE_BOOT_VOLUME", "The boot volume could not be mounted.", StorageAction),
        [0xEF] = ("CRITICAL_PROCESS_DIED", "A critical system process ended unexpectedly.", SystemFileAction),
        [0xF4] = ("CRITICAL_OBJECT_TERMINATION", "A critical process or thread ended, often after disk I/O errors.", StorageAction),
        [0xFC] = ("ATTEMPTED_EXECUTE_OF_NOEXECUTE_MEMORY", "Code ran from non-executable memory, usually a driver bug.", DriverAction),
        [0x101] = ("CLOCK_WATCHDOG_TIMEOUT", "A processor stopped answering clock interrupts.", HardwareAction),
        [0x116] = ("VIDEO_TDR_FAILURE", "The graphics driver did not recover after a timeout.", GpuAction),
        [0x117] = ("VIDEO_TDR_TIMEOUT_DETECTED", "The graphics driver stopped responding and was reset.", GpuAction),
        [0x119] = ("VIDEO_SCHEDULER_INTERNAL_ERROR", "The graphics scheduler found a fatal error.", GpuAction),
        [0x124] = ("WHEA_UNCORRECTABLE_ERROR", "The hardware reported an uncorrectable error (CPU, memory, PCIe).", HardwareAction),
        [0x133] = ("DPC_WATCHDOG_VIOLATION", "A driver ran too long at DPC level, often storage or network.", DriverAction),
        [0x139] = ("KERNEL_SECURITY_CHECK_FAILURE", "The kernel found corrupted data structures.", DriverAction),
        [0x141] = ("VIDEO_ENGINE_TIMEOUT_DETECTED", "A graphics engine stopped responding and was reset.", GpuAction),
        [0x154] = ("UNEXPECTED_STORE_EXCEPTION", "The memory store hit an exception, often a disk problem.", StorageAction),
        [0xC000021A] = ("WINLOGON_FATAL_ERROR", "A critical user-mode subsystem (Winlogon or CSRSS) failed.", SystemFileAction),
    };

    private static readonly Dictionary<uint, (string Name, string Cause)> Exceptions = new()
    {
        [0x80000003] = ("BREAKPOINT", "The program hit a breakpoint or a deliberate crash."),
        [0xC0000005] = ("ACCESS_VIOLATION", "The program read or wrote memory it does not own."),
        [0xC000001D] = ("ILLEGAL_INSTRUCTION", "The program ran an instruction the CPU does not support."),
        [0xC0000094] = ("INTEGER_DIVIDE_BY_ZERO", "The program divided by zero."),
        [0xC00000FD] = ("STACK_OVERFLOW", "The program used up its stack, often by endless recursion."),
        [0xC0000374] = ("HEAP_CORRUPTION", "The program damaged its heap memory."),
        [0xC0000409] = ("STACK_BUFFER_OVERRUN", "The program stopped itself after a security check (fail fast)."),
        [0xE0434352] = ("CLR_EXCEPTION", "A .NET exception was not handled."),
        [0xE06D7363] = ("CPP_EXCEPTION", "A C++ exception was not handled."),
        [0xCFFFFFFF] = ("APPLICATION_HANG", "Windows recorded the program as not responding."),
    };

    /// <summary>
    /// A field is an unindented line: a name of two or more upper-case letters, digits or
    /// underscores, a colon, then a one-line value. Spaces after the colon and trailing white
    /// space, including a CR, are dropped.
    /// </summary>
    private static readonly Regex FieldPattern = new(@"^([A-Z][A-Z0-9_]+):[ \t]*(.*?)\s*$", RegexOptions.Multiline);

    public static CrashDumpAnalysis Create(CrashDumpFile dump, string debuggerSummary)
    {
        // A null summary gives no fields, so everything then comes from the dump header.
        Dictionary<string, string> fields = ParseDebuggerFields(debuggerSummary ?? "");
        // A marker field counts even when its value is empty, so the source can read as the
        // debugger while the module stays unknown.
        bool fromDebugger = fields.ContainsKey("FAILURE_BUCKET_ID") || fields.ContainsKey("BUGCHECK_CODE") || fields.ContainsKey("IMAGE_NAME");
        // The header's bug check code is used when present; BUGCHECK_CODE only fills in when the
        // header has none.
        uint? bugCheck = dump.BugCheckCode ?? ParseHex(Field(fields, "BUGCHECK_CODE"));
        // The exception code is looked at only when there is no bug check, so a dump holding both
        // is reported by its bug check.
        uint? exception = bugCheck is null ? dump.ExceptionCode ?? ParseHex(Field(fields, "EXCEPTION_CODE_STR")) : null;

        string name, cause, action, code;
        if (bugCheck is uint stop)
        {
            // The "_M" variants (0x1000007E for 0x7E) share the meaning of the base code.
            bool known = BugChecks.TryGetValue(stop, out var entry) || BugChecks.TryGetValue(stop & ~0x10000000u, out entry);
            (name, cause, action) = known ? entry : ("Unknown bug check", "Windows stopped to protect itself; the code is not in SysDiag's table.", "Run deep analysis with a debugger to name the driver involved.");
            // The stop code has no padding ("Bugcheck 0x7E"), while exception codes below are
            // padded to eight digits ("Exception 0xC0000005").
            code = $"Bugcheck 0x{stop:X}";
        }
        else if (exception is uint exceptionCode)
        {
            bool known = Exceptions.TryGetValue(exceptionCode, out var entry);
            (name, cause) = known ? entry : ("Unknown exception", "The program stopped on an exception SysDiag does not name.");
            // Every exception gets this action, known or not.
            action = "Update or reinstall the program, check its add-ons, and send the dump to its vendor if it repeats.";
            code = $"Exception 0x{exceptionCode:X8}";
        }
        else
        {
            (name, cause, action, code) = ("No crash code", "The dump header holds no bug check or exception code.", "Run deep analysis with a debugger, or check the System event log around the dump time.", "No crash code");
        }

        // Field turns empty values into null, so an empty IMAGE_NAME falls through to MODULE_NAME.
        string module = Field(fields, "IMAGE_NAME") ?? Field(fields, "MODULE_NAME") ?? "";
        // Without PROCESS_NAME, a user-mode dump uses the file name of its first listed module;
        // kernel dumps never fall back.
        string process = Field(fields, "PROCESS_NAME")
            ?? (!dump.IsKernelDump && dump.Modules.Count > 0 ? LastPathPart(dump.Modules[0]) : "");
        string bucket = Field(fields, "FAILURE_BUCKET_ID") ?? Field(fields, "DEFAULT_BUCKET_ID") ?? "";
        // High needs a debugger marker and a module. Medium needs a code found in a table (bug
        // checks after clearing bit 0x10000000). Otherwise the result is Low. && binds tighter
        // than ||, so each code test stands alone.
        string confidence = fromDebugger && module.Length > 0 ? "High"
            : bugCheck is not null && BugChecks.ContainsKey(bugCheck.Value & ~0x10000000u) || exception is not null && Exceptions.ContainsKey(exception.Value) ? "Medium"
            : "Low";

        // E.g. "Bugcheck 0xD1 DRIVER_IRQL_NOT_LESS_OR_EQUAL in x.sys (process System)."; the
        // module and process parts drop out when they are empty.
        string summary = $"{code} {name}" + (module.Length > 0 ? $" in {module}" : "") + (process.Length > 0 ? $" (process {process})" : "") + ".";
        return new CrashDumpAnalysis(
            summary,
            name,
            cause,
            module.Length > 0 ? module : "Unknown (run deep analysis)",
            process.Length > 0 ? process : "Unknown",
            bucket,
            action,
            confidence,
            fromDebugger ? "Debugger (!analyze -v)" : "Dump header",
            ParseKeyValues(debuggerSummary ?? ""));
    }

    /// <summary>
    /// The first "NAME: value" line of each upper-case field name in the debugger output.
    /// </summary>
    internal static Dictionary<string, string> ParseDebuggerFields(string text)
    {
        // Field names are matched case-sensitively.
        Dictionary<string, string> fields = new(StringComparer.Ordinal);
        foreach (Match match in FieldPattern.Matches(text))
            fields.TryAdd(match.Groups[1].Value, match.Groups[2].Value);
        return fields;
    }

    /// <summary>
    /// The KEY_VALUES_STRING block ("Key  : name" / "Value: value" pairs) as "name = value" joined
    /// by "; "; empty when the block is missing.
    /// </summary>
    internal static string ParseKeyValues(string text)
    {
        List<string> pairs = new();
        string? key = null;
        bool inBlock = false;
        foreach (string rawLine in text.Split('\n'))
        {
            // Splitting on LF and trimming CR handles both LF and CRLF output.
            string line = rawLine.TrimEnd('\r');
            // Text after the colon on the header line is not read; pairs come only from the lines
            // below it.
            if (line.StartsWith("KEY_VALUES_STRING:", StringComparison.Ordinal)) { inBlock = true; continue; }
            if (!inBlock) continue;
            // The block ends at the first non-empty line that does not start with white space;
            // blank lines stay inside it. Only the first block is read, because the loop stops
            // here.
            if (line.Length > 0 && !char.IsWhiteSpace(line[0])) break;
            string trimmed = line.Trim();
            // The value is everything after the first colon. A Key with no Value is replaced by
            // the next Key, and a Value with no Key is dropped.
            if (trimmed.StartsWith("Key", StringComparison.Ordinal) && trimmed.Contains(':'))
                key = trimmed[(trimmed.IndexOf(':') + 1)..].Trim();
            else if (trimmed.StartsWith("Value", StringComparison.Ordinal) && trimmed.Contains(':') && key is not null)
            {
                // E.g. "    Key  : A.B" followed by "    Value: 12" gives "A.B = 12".
                pairs.Add($"{key} = {trimmed[(trimmed.IndexOf(':') + 1)..].Trim()}");
                key = null;
            }
        }

        return string.Join("; ", pairs);
    }

    /// <summary>
    /// An empty value counts as missing, so callers can chain fallbacks with ??.
    /// </summary>
    private static string? Field(Dictionary<string, string> fields, string name) =>
        fields.TryGetValue(name, out string? value) && value.Length > 0 ? value : null;

    private static uint? ParseHex(string? text)
    {
        if (text is null) return null;
        // Only the first word counts: "0xd1 (text)" gives "0xd1". The text must hold a non-space
        // character, which values from Field always do.
        string digits = text.Split(' ', StringSplitOptions.RemoveEmptyEntries)[0];
        if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) digits = digits[2..];
        // Backticks split 64-bit debugger numbers. After they are removed, a value above 32 bits
        // fails TryParse and gives null, as does any non-hex text.
        return uint.TryParse(digits.Replace("`", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value) ? value : null;
    }

    /// <summary>
    /// A path with no separator is returned whole.
    /// </summary>
    private static string LastPathPart(string path) => path[(path.LastIndexOfAny(['\\', '/']) + 1)..];
}
