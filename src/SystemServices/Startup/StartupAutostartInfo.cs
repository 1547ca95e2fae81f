using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Win32;

namespace SystemServices.Startup;

/// <summary>
/// Reads the startup inventory when constructed: Run and RunOnce keys (HKCU, HKLM and the 32-bit
/// HKLM keys, with their StartupApproved state), the user and all-users Startup folders, scheduled
/// tasks with a logon or boot trigger outside \Microsoft\, and boot/system-start drivers and
/// automatic services that are not Microsoft's (Windows' own are listed only when broken). A source
/// that cannot be read adds a line to Warnings and the others still run. Findings are built last
/// from all entries.
/// </summary>
public sealed class StartupAutostartInfo
{
    private const string CurrentVersionPath = @"Software\Microsoft\Windows\CurrentVersion\";
    private const string ApprovedPath = CurrentVersionPath + @"Explorer\StartupApproved\";
    /// <summary>
    /// 20 MiB is 20,971,520 bytes, and the medium bound 2 MiB is 2,097,152 bytes.
    /// </summary>
    private const long HighImpactBytes = 20L * 1024 * 1024;
    private const long MediumImpactBytes = 2L * 1024 * 1024;
    private static readonly string[] ExecutableExtensions = [".exe", ".com", ".bat", ".cmd", ".dll", ".sys", ".lnk", ".vbs", ".js", ".ps1", ".scr", ".cpl", ".msc"];
    private static readonly XNamespace TaskNamespace = "http://schemas.microsoft.com/windows/2004/02/mit/task";

    public DateTime CollectedAt { get; } = DateTime.Now;
    public List<StartupEntryInfo> Entries { get; } = new();
    public List<StartupFindingInfo> Findings { get; }
    public List<string> Warnings { get; } = new();

    public int EnabledCount => Entries.Count(entry => entry.Enabled);
    public int DisabledCount => Entries.Count(entry => !entry.Enabled);
    public int BrokenCount => Entries.Count(entry => entry.Broken);
    public int HighImpactCount => Entries.Count(entry => entry.Enabled && entry.Impact == "High");

    /// <summary>
    /// "Critical" or "Needs attention" when a finding has that weight, else "Healthy".
    /// </summary>
    public string OverallStatus =>
        Findings.Any(finding => finding.Severity == "Critical") ? "Critical"
        : Findings.Any(finding => finding.Severity == "Warning") ? "Needs attention"
        : "Healthy";

    public StartupAutostartInfo()
    {
        // RunOnce keys have no StartupApproved key, so their entries get no approved location and
        // no control kind.
        foreach (var (hive, key, source, approved) in new[]
        {
            ("HKCU", CurrentVersionPath + "Run", "HKCU Run", "Run"),
            ("HKCU", CurrentVersionPath + "RunOnce", "HKCU RunOnce", ""),
            ("HKLM", CurrentVersionPath + "Run", "HKLM Run", "Run"),
            ("HKLM", CurrentVersionPath + "RunOnce", "HKLM RunOnce", ""),
            ("HKLM", @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Run", "HKLM Run (32-bit)", "Run32"),
            ("HKLM", @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\RunOnce", "HKLM RunOnce (32-bit)", ""),
        })
        {
            // Each source runs on its own, so one unreadable key only adds a warning.
            TryCollect(source, () => AddRunKey(hive, key, source, approved));
        }

        // Each Startup folder takes its approved state from the hive of its scope.
        TryCollect("Startup folder (user)", () => AddStartupFolder(Environment.SpecialFolder.Startup, "HKCU", "Startup folder (user)"));
        TryCollect("Startup folder (all users)", () => AddStartupFolder(Environment.SpecialFolder.CommonStartup, "HKLM", "Startup folder (all users)"));
        TryCollect("Scheduled tasks", AddScheduledTasks);
        TryCollect("Services and drivers", AddServicesAndDrivers);
        // Findings need every entry, so they are built after all sources have run.
        Findings = BuildFindings(Entries);
    }

    /// <summary>
    /// Builds the summary and findings over entries collected elsewhere.
    /// </summary>
    internal StartupAutostartInfo(IEnumerable<StartupEntryInfo> entries, IEnumerable<string> warnings)
    {
        Entries.AddRange(entries);
        Warnings.AddRange(warnings);
        Findings = BuildFindings(Entries);
    }

    private void TryCollect(string source, Action collect)
    {
        try
        {
            collect();
        }
        catch (Exception ex)
        {
            Warnings.Add($"{source}: {ex.Message}");
        }
    }

    private void AddRunKey(string hive, string path, string source, string approved)
    {
        using RegistryKey? key = OpenBaseKey(hive).OpenSubKey(path);
        // A missing key means no entries and no warning.
        if (key is null) return;
        using RegistryKey? approvedKey = approved.Length > 0 ? OpenBaseKey(hive).OpenSubKey(ApprovedPath + approved) : null;
        // The default value has an empty name and is skipped.
        foreach (string name in key.GetValueNames().Where(name => name.Length > 0))
        {
            // The approved state is looked up under the same value name.
            bool enabled = StartupEntryController.IsApprovedEnabled(approvedKey?.GetValue(name) as byte[]);
            Entries.Add(CreateEntry("Registry", source, name, key.GetValue(name)?.ToString() ?? "", $@"{hive}\{path}",
                approved.Length > 0 ? $"Registry value '{name}'." : $"Registry value '{name}'; runs once at the next sign-in, then Windows deletes it.",
                enabled, approved.Length > 0 ? "StartupApproved" : "", approved.Length > 0 ? $@"{hive}\{ApprovedPath}{approved}" : "", name));
        }
    }

    private void AddStartupFolder(Environment.SpecialFolder special, string hive, string source)
    {
        string folder = Environment.GetFolderPath(special);
        if (folder.Length == 0 || !Directory.Exists(folder)) return;
        using RegistryKey? approvedKey = OpenBaseKey(hive).OpenSubKey(ApprovedPath + "StartupFolder");
        foreach (string file in Directory.EnumerateFiles(folder))
        {
            string name = Path.GetFileName(file);
            if (name.Equals("desktop.ini", StringComparison.OrdinalIgnoreCase)) continue;
            // A shortcut that cannot be resolved is listed as the quoted shortcut file itself.
            string command = file.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase) ? ResolveShortcut(file) ?? $"\"{file}\"" : $"\"{file}\"";
            bool enabled = StartupEntryController.IsApprovedEnabled(approvedKey?.GetValue(name) as byte[]);
            // The entry shows the name without its extension, but the approved value is keyed by
            // the full file name.
            Entries.Add(CreateEntry("Startup folder", source, Path.GetFileNameWithoutExtension(name), command, file,
                $"File {name} in {folder}.", enabled, "StartupApproved", $@"{hive}\{ApprovedPath}StartupFolder", name));
        }
    }

    /// <summary>
    /// The shortcut's target and arguments through the WScript.Shell COM object; null when it
    /// cannot be resolved.
    /// </summary>
    private static string? ResolveShortcut(string path)
    {
        try
        {
            Type? shellType = Type.GetTypeFromProgID("WScript.Shell");
            if (shellType is null) return null;
            dynamic shell = Activator.CreateInstance(shellType)!;
            dynamic shortcut = shell.CreateShortcut(path);
            string target = shortcut.TargetPath;
            string arguments = shortcut.Arguments;
            // An empty target gives null, so the caller falls back to the shortcut path.
            return target.Length == 0 ? null : $"\"{target}\"" + (arguments.Length > 0 ? " " + arguments : "");
        }
        catch
        {
            return null;
        }
    }

    private void AddScheduledTasks()
    {
        (int exitCode, string output) = RunCommand("schtasks.exe", ["/query", "/xml", "ONE"], 60_000);
        if (exitCode != 0)
            throw new InvalidOperationException($"schtasks exited with code {exitCode}: {output.Trim()}");
        foreach (ScheduledStartupTask task in ParseScheduledTasks(output))
        {
            // The name is the last path segment, so "\Vendor\Updater" becomes "Updater".
            Entries.Add(CreateEntry("Scheduled task", $"Task ({task.Trigger})", task.Path[(task.Path.LastIndexOf('\\') + 1)..], task.Command,
                task.Path, $"Runs at {task.Trigger}.", task.Enabled, "ScheduledTask", task.Path, ""));
        }
    }

    internal sealed record ScheduledStartupTask(string Path, string Command, string Trigger, bool Enabled);

    /// <summary>
    /// Tasks of `schtasks /query /xml ONE` output that have an enabled logon or boot trigger and an
    /// Exec action, outside \Microsoft\ (Windows' own maintenance tasks). The task path is the comment
    /// before each Task element, else RegistrationInfo/URI.
    /// </summary>
    internal static List<ScheduledStartupTask> ParseScheduledTasks(string xml)
    {
        List<ScheduledStartupTask> tasks = new();
        // This holds the comment that precedes the next Task element. It is reset after each
        // element, so a task without its own comment falls back to its URI.
        string commentPath = "";
        foreach (XNode node in XDocument.Parse(xml).Root?.Nodes() ?? [])
        {
            if (node is XComment comment)
            {
                commentPath = comment.Value.Trim();
                continue;
            }

            if (node is not XElement task) continue;
            string path = commentPath.Length > 0 ? commentPath : task.Element(TaskNamespace + "RegistrationInfo")?.Element(TaskNamespace + "URI")?.Value ?? "";
            commentPath = "";
            if (path.StartsWith(@"\Microsoft\", StringComparison.OrdinalIgnoreCase)) continue;
            List<string> triggers = (task.Element(TaskNamespace + "Triggers")?.Elements() ?? [])
                .Where(trigger => trigger.Name.LocalName is "LogonTrigger" or "BootTrigger" && (string?)trigger.Element(TaskNamespace + "Enabled") != "false")
                .Select(trigger => trigger.Name.LocalName == "BootTrigger" ? "boot" : "logon")
                .Distinct()
                .ToList();
            XElement? exec = task.Element(TaskNamespace + "Actions")?.Element(TaskNamespace + "Exec");
            if (triggers.Count == 0 || exec is null) continue;
            string program = exec.Element(TaskNamespace + "Command")?.Value.Trim() ?? "";
            string arguments = exec.Element(TaskNamespace + "Arguments")?.Value.Trim() ?? "";
            // A program path with a space is quoted so GetExecutablePath takes the whole path. For
            // example, C:\Program Files\A\a.exe becomes "C:\Program Files\A\a.exe".
            string command = (program.Contains(' ') && !program.StartsWith('"') ? $"\"{program}\"" : program) + (arguments.Length > 0 ? " " + arguments : "");
            bool enabled = (string?)task.Element(TaskNamespace + "Settings")?.Element(TaskNamespace + "Enabled") != "false";
            tasks.Add(new ScheduledStartupTask(path, command, string.Join(" and ", triggers), enabled));
        }

        return tasks;
    }

    private void AddServicesAndDrivers()
    {
        using RegistryKey? services = OpenBaseKey("HKLM").OpenSubKey(@"SYSTEM\CurrentControlSet\Services");
        if (services is null) return;
        foreach (string name in services.GetSubKeyNames())
        {
            using RegistryKey? service = services.OpenSubKey(name);
            // Keys without a DWORD Start and Type are skipped.
            if (service?.GetValue("Start") is not int start || service.GetValue("Type") is not int type) continue;
            bool driver = (type & 0x3) != 0;
            // Drivers (type bits 0x1 and 0x2) are kept when they start at boot or system start (0
            // or 1). Own-process and shared-process services (0x10 and 0x20) are kept when they
            // start automatically (2).
            if (!(driver && start <= 1) && !((type & 0x30) != 0 && start == 2)) continue;

            // The path is left unexpanded here, so GetExecutablePath expands variables with its
            // own lookup.
            string image = service.GetValue("ImagePath", "", RegistryValueOptions.DoNotExpandEnvironmentNames)?.ToString() ?? "";
            if (image.Length == 0 && driver) image = $@"System32\drivers\{name}.sys";
            string display = service.GetValue("DisplayName")?.ToString() ?? "";
            // A display name starting with '@' is an indirect resource string, so the key name is
            // shown instead.
            if (display.Length == 0 || display.StartsWith('@')) display = name;
            bool delayed = service.GetValue("DelayedAutostart") is int delay && delay != 0;
            string source = driver ? (start == 0 ? "Boot start driver" : "System start driver") : delayed ? "Automatic (delayed) service" : "Automatic service";
            StartupEntryInfo entry = CreateEntry(driver ? "Boot driver" : "Service", source, display, image,
                $@"HKLM\SYSTEM\CurrentControlSet\Services\{name}", $"Service name {name}.", true, "", "", "");
            // Entries whose publisher starts with "Microsoft" are listed only when broken.
            if (entry.Broken || !entry.Publisher.StartsWith("Microsoft", StringComparison.OrdinalIgnoreCase))
                Entries.Add(entry);
        }
    }

    private static StartupEntryInfo CreateEntry(string category, string source, string name, string command, string location, string detail,
        bool enabled, string controlKind, string controlKey, string controlValue)
    {
        string path = ResolveOnSystemPath(GetExecutablePath(command, Environment.GetEnvironmentVariable));
        bool exists = path.Length > 0 && File.Exists(path);
        string publisher = "";
        long size = 0;
        if (exists)
        {
            try
            {
                publisher = FileVersionInfo.GetVersionInfo(path).CompanyName?.Trim() ?? "";
                size = new FileInfo(path).Length;
            }
            catch (Exception)
            {
                // An unreadable file keeps an empty publisher and counts as small.
            }
        }

        return new StartupEntryInfo(category, source, name, command, path, location, publisher, detail, enabled, exists,
            IsAbsoluteWindowsPath(path) && !exists, EstimateImpact(enabled, size), controlKind, controlKey, controlValue);
    }

    /// <summary>
    /// The file a command line starts: environment variables expanded with the given lookup, the
    /// \??\, \SystemRoot\ and bare System32\ forms of driver image paths made absolute, the quoted
    /// path or else the shortest unquoted prefix that ends in a program extension (so unquoted paths
    /// with spaces work), and for rundll32 the DLL it loads.
    /// </summary>
    internal static string GetExecutablePath(string command, Func<string, string?> environment)
    {
        // Unknown variables stay as %NAME%.
        string text = Regex.Replace(command.Trim(), "%([^%]+)%", match => environment(match.Groups[1].Value) ?? match.Value);
        string systemRoot = environment("SystemRoot") ?? @"C:\Windows";
        if (text.StartsWith(@"\??\", StringComparison.Ordinal)) text = text[4..];
        // "\SystemRoot" is 11 characters, so the backslash after it is kept:
        // "\SystemRoot\system32\x.sys" becomes "C:\Windows\system32\x.sys".
        if (text.StartsWith(@"\SystemRoot\", StringComparison.OrdinalIgnoreCase)) text = systemRoot + text[11..];
        else if (text.StartsWith(@"System32\", StringComparison.OrdinalIgnoreCase) || text.StartsWith(@"SysWOW64\", StringComparison.OrdinalIgnoreCase)) text = systemRoot + @"\" + text;

        string path, rest;
        if (text.StartsWith('"'))
        {
            int end = text.IndexOf('"', 1);
            // A quote with no closing quote takes the rest of the text as the path.
            path = end < 0 ? text[1..] : text[1..end];
            rest = end < 0 ? "" : text[(end + 1)..];
        }
        else
        {
            int space = text.IndexOf(' ');
            (path, rest) = space < 0 ? (text, "") : (text[..space], text[space..]);
            // Cuts are tried at each space and at the end, shortest first. For "C:\Program
            // Files\App\app.exe -run" the first cut that works is "C:\Program Files\App\app.exe".
            foreach (int cut in Enumerable.Range(1, text.Length).Where(cut => cut == text.Length || text[cut] == ' '))
            {
                if (ExecutableExtensions.Any(extension => text[..cut].EndsWith(extension, StringComparison.OrdinalIgnoreCase)))
                {
                    (path, rest) = (text[..cut], text[cut..]);
                    break;
                }
            }
        }

        string fileName = path[(path.LastIndexOf('\\') + 1)..];
        // For rundll32 the DLL argument before the comma is resolved instead. For example,
        // "rundll32.exe shell32.dll,Control_RunDLL" gives "shell32.dll".
        if (fileName.Equals("rundll32.exe", StringComparison.OrdinalIgnoreCase) || fileName.Equals("rundll32", StringComparison.OrdinalIgnoreCase))
        {
            string argument = rest.Trim();
            int comma = argument.IndexOf(',');
            if (argument.Length > 0) return GetExecutablePath(comma < 0 ? argument : argument[..comma], environment);
        }

        return path.Trim();
    }

    /// <summary>
    /// A bare file name (ctfmon.exe) is looked up in System32 and the Windows folder; anything else
    /// is returned unchanged.
    /// </summary>
    private static string ResolveOnSystemPath(string path)
    {
        // Only bare names are searched. ".exe" is added when missing, and System32 is tried before
        // the Windows folder.
        if (path.Length == 0 || path.Contains('\\')) return path;
        string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        if (windows.Length == 0) return path;
        string name = path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? path : path + ".exe";
        return new[] { Path.Combine(windows, "System32", name), Path.Combine(windows, name) }.FirstOrDefault(File.Exists) ?? path;
    }

    internal static bool IsAbsoluteWindowsPath(string path) =>
        path.Length >= 3 && char.IsLetter(path[0]) && path[1] == ':' && path[2] is '\\' or '/' || path.StartsWith(@"\\", StringComparison.Ordinal);

    /// <summary>
    /// Windows measures real startup impact only while it runs; SysDiag estimates it from the size of
    /// the program file: 20 MB or more is High, 2 MB or more Medium, else Low (also for a missing
    /// file), and None for a disabled entry.
    /// </summary>
    internal static string EstimateImpact(bool enabled, long fileSizeBytes) =>
        !enabled ? "None" : fileSizeBytes >= HighImpactBytes ? "High" : fileSizeBytes >= MediumImpactBytes ? "Medium" : "Low";

    /// <summary>
    /// Rules over the entries: each broken entry (Warning when enabled, else Info), high-impact
    /// entries (Warning from three on), more than 15 enabled sign-in entries, pending RunOnce
    /// commands and files without a publisher (Info); a Healthy line when nothing applies. Most
    /// severe first.
    /// </summary>
    internal static List<StartupFindingInfo> BuildFindings(IReadOnlyList<StartupEntryInfo> entries)
    {
        List<StartupFindingInfo> findings = new();
        foreach (StartupEntryInfo entry in entries.Where(entry => entry.Broken))
        {
            findings.Add(new StartupFindingInfo(entry.Enabled ? "Warning" : "Info", $"Broken startup entry: {entry.Name}",
                $"The file it starts is missing: {entry.ExecutablePath}",
                entry.CanToggle ? "Disable the entry, or reinstall the program that added it."
                : entry.Category is "Service" or "Boot driver" ? "Check the service on the Services page, or reinstall the program that installed it."
                : "Reinstall the program that added it, or remove the entry.",
                $"{entry.Source}: {entry.Location}"));
        }

        List<StartupEntryInfo> heavy = entries.Where(entry => entry.Enabled && entry.Impact == "High").ToList();
        if (heavy.Count > 0)
        {
            findings.Add(new StartupFindingInfo(heavy.Count >= 3 ? "Warning" : "Info", $"{heavy.Count} high-impact startup item(s)",
                "Large programs start with Windows: " + string.Join(", ", heavy.Select(entry => entry.Name)) + ".",
                "Disable the ones you do not need right after sign-in; they can still be started by hand.",
                "Impact is estimated from the size of each program file."));
        }

        // Services and drivers are not counted as sign-in entries.
        int signIn = entries.Count(entry => entry.Enabled && entry.Category is "Registry" or "Startup folder" or "Scheduled task");
        if (signIn > 15)
        {
            findings.Add(new StartupFindingInfo("Warning", "Many programs start at sign-in",
                $"{signIn} enabled registry, Startup folder and task entries run at sign-in or boot.",
                "Disable the programs you do not use every day to shorten sign-in.", $"{signIn} enabled sign-in entries."));
        }

        List<StartupEntryInfo> once = entries.Where(entry => entry.Source.Contains("RunOnce", StringComparison.Ordinal)).ToList();
        if (once.Count > 0)
        {
            findings.Add(new StartupFindingInfo("Info", "Commands wait to run once",
                $"{once.Count} RunOnce command(s) run at the next sign-in: " + string.Join(", ", once.Select(entry => entry.Name)) + ".",
                "Usually left by an installer or update; one that stays after several restarts may be failing.",
                string.Join("; ", once.Select(entry => entry.Location).Distinct())));
        }

        List<StartupEntryInfo> withoutPublisher = entries.Where(entry => entry.FileExists && entry.Publisher.Length == 0).ToList();
        if (withoutPublisher.Count > 0)
        {
            findings.Add(new StartupFindingInfo("Info", "Startup files without a publisher",
                $"{withoutPublisher.Count} file(s) name no company: " + string.Join(", ", withoutPublisher.Select(entry => entry.Name)) + ".",
                "Check that you know where these programs come from.", "File version information has no CompanyName."));
        }

        // The Healthy line appears only when no other finding was added.
        if (findings.Count == 0)
            findings.Add(new StartupFindingInfo("Healthy", "No startup problems found", $"{entries.Count} entries checked; none is broken or heavy.", "No action needed.", ""));

        // OrderBy is stable, so findings of the same severity keep the order they were added in.
        return findings.OrderBy(finding => Array.IndexOf(new[] { "Critical", "Warning", "Info", "Healthy" }, finding.Severity)).ToList();
    }

    internal static RegistryKey OpenBaseKey(string hive) =>
        RegistryKey.OpenBaseKey(hive == "HKLM" ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64);

    /// <summary>
    /// Runs a console command and returns its exit code with standard output and error. Both streams
    /// are read while it runs, so the timeout can fire; on timeout the process is killed and a
    /// TimeoutException is thrown.
    /// </summary>
    internal static (int ExitCode, string Output) RunCommand(string fileName, IEnumerable<string> arguments, int timeoutMilliseconds)
    {
        ProcessStartInfo start = new(fileName)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            CreateNoWindow = true
        };
        foreach (string argument in arguments)
            start.ArgumentList.Add(argument);

        using Process process = Process.Start(start) ?? throw new InvalidOperationException($"{fileName} did not start.");
        // Both streams are read before waiting, so a child that fills a pipe cannot block until
        // the timeout.
        Task<string> output = process.StandardOutput.ReadToEndAsync();
        Task<string> error = process.StandardError.ReadToEndAsync();
        if (!process.WaitForExit(timeoutMilliseconds))
        {
            // Kill(true) also ends the child processes.
            process.Kill(true);
            throw new TimeoutException($"{fileName} did not finish within {timeoutMilliseconds / 1000} seconds.");
        }

        return (process.ExitCode, output.Result + error.Result);
    }
}
