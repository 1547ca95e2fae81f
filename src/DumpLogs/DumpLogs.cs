/*
 * Finds crash dump files in the usual Windows dump locations, parses each with CrashDumpParser,
 * and exposes them newest first. The constructor runs the whole flow. It resolves the debugger
 * path first, because both the analysis check and DebuggerAvailable read it, and then it
 * discovers, parses, optionally analyzes and sorts the dumps.
 */
namespace DumpLogs;

public class DumpLogs
{
    public string DebuggerPath { get; private set; }

    public bool DebuggerAvailable => !string.IsNullOrWhiteSpace(DebuggerPath);

    public DumpLogs()
        : this(false)
    {
    }

    public List<CrashDumpFile> Dumps { get; private set; } = new List<CrashDumpFile>();

    public DumpLogs(bool runDebuggerAnalysis)
    {
        // A null lookup result is stored as an empty string, so DebuggerAvailable is then false.
        DebuggerPath = CrashDumpDebugger.FindDebuggerPath() ?? "";
        foreach (string dumpFile in DiscoverDumpFiles())
        {
            CrashDumpFile dump = CrashDumpParser.Parse(dumpFile);
            // Debugger analysis runs only when the caller asks for it and a debugger path exists.
            if (runDebuggerAnalysis && DebuggerAvailable)
            {
                dump = dump.WithDebuggerAnalysis(CrashDumpDebugger.Analyze(DebuggerPath, dumpFile));
            }

            Dumps.Add(dump);
        }
        // Sorting replaces the list, so discovery order is lost and Dumps ends newest first by
        // write time.
        Dumps = Dumps.OrderByDescending(dump => dump.LastWriteTime).ToList();
    }

    private static IEnumerable<string> DiscoverDumpFiles()
    {
        string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        List<string> files = new List<string>();
        AddFileIfExists(files, System.IO.Path.Combine(windows, "MEMORY.DMP"));
        AddDirectoryFiles(files, System.IO.Path.Combine(windows, "Minidump"), false);
        AddDirectoryFiles(files, System.IO.Path.Combine(windows, "LiveKernelReports"), true);
        // Paths are compared ignoring case, so one file reached twice is parsed only once.
        return files.Distinct(StringComparer.OrdinalIgnoreCase);
    }

    private static void AddFileIfExists(List<string> files, string filePath)
    {
        try
        {
            // Exceptions are swallowed, so an unreadable location adds no file instead of failing
            // the scan.
            if (System.IO.File.Exists(filePath)) files.Add(filePath);
        }
        catch
        {
        }
    }

    private static void AddDirectoryFiles(List<string> files, string directory, bool recursive)
    {
        try
        {
            if (!System.IO.Directory.Exists(directory)) return;
            // Subfolders are searched only when recursive is true. Inaccessible entries are
            // skipped, and the pattern matches .dmp in any casing.
            System.IO.EnumerationOptions options = new System.IO.EnumerationOptions
            {
                RecurseSubdirectories = recursive,
                IgnoreInaccessible = true,
                MatchCasing = System.IO.MatchCasing.CaseInsensitive
            };
            files.AddRange(System.IO.Directory.EnumerateFiles(directory, "*.dmp", options));
        }
        catch
        {
        }
    }
}
