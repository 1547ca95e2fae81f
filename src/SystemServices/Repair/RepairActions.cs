using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.Json;
using System.Threading.Tasks;

namespace SystemServices.Repair
{
    /// <summary>
    /// One repair the page offers: the tool it runs and what running it may do to the machine.
    /// </summary>
    public sealed record RepairAction(
        string Id,
        string Name,
        string Area,
        string Risk,
        string Description,
        string FileName,
        string Arguments,
        bool NeedsAdministrator,
        bool MayRestartServices,
        bool MayNeedRestart,
        bool OffersRestorePoint)
    {
        /// <summary>
        /// The command line followed by the effects, e.g. "sfc.exe /scannow · needs administrator
        /// · may need a restart".
        /// </summary>
        public string Details => string.Join(" · ", new[]
        {
            FileName.Length == 0 ? "System Restore (WMI)" : (FileName + " " + Arguments).Trim(),
            NeedsAdministrator ? "needs administrator" : "",
            MayRestartServices ? "restarts services" : "",
            MayNeedRestart ? "may need a restart" : "",
            OffersRestorePoint ? "offers a restore point first" : "",
        }.Where(part => part.Length > 0));
    }

    /// <summary>
    /// The repairs of the Repair page, in the order of its fixed buttons.
    /// </summary>
    public static class RepairActionCatalog
    {
        public const string CreateRestorePointId = "restore-point";

        public static IReadOnlyList<RepairAction> Actions { get; } =
        [
            new("sfc", "Scan and repair system files", "System files", "Medium", "System File Checker verifies protected Windows files and replaces damaged ones from the component store.", "sfc.exe", "/scannow", true, false, true, false),
            new("dism-check", "Quick component store check", "Component store", "Low", "Reports whether corruption was already flagged; changes nothing.", "DISM.exe", "/Online /Cleanup-Image /CheckHealth", true, false, false, false),
            new("dism-scan", "Scan the component store", "Component store", "Low", "Scans the component store for corruption (several minutes); changes nothing.", "DISM.exe", "/Online /Cleanup-Image /ScanHealth", true, false, false, false),
            new("dism-restore", "Repair the component store", "Component store", "Medium", "Repairs component store corruption from Windows Update; run System File Checker afterwards.", "DISM.exe", "/Online /Cleanup-Image /RestoreHealth", true, false, true, true),
            new("dism-cleanup", "Clean up superseded components", "Component store", "Medium", "Removes superseded component versions to free space.", "DISM.exe", "/Online /Cleanup-Image /StartComponentCleanup", true, false, false, false),
            new("update-services", "Restart Windows Update services", "Updates", "Medium", "Restarts the Windows Update, BITS and Cryptographic services, which unsticks most stalled scans and downloads.", "powershell.exe", "-NoProfile -NonInteractive -Command \"Restart-Service -Name wuauserv,bits,cryptsvc -Force -ErrorAction Stop\"", true, true, false, false),
            new("winsock-reset", "Reset the Winsock catalogue", "Networking", "High", "Restores the network socket catalogue to its default; layered network software may need reinstalling.", "netsh.exe", "winsock reset", true, false, true, true),
            new("pnp-scan", "Rescan devices", "Drivers", "Low", "Asks Plug and Play to detect hardware changes and reinstall missing device nodes.", "pnputil.exe", "/scan-devices", true, false, false, false),
            new("chkdsk-scan", "Scan the system drive", "Storage", "Low", "Online file system scan of the system drive; problems found are queued for repair.", "chkdsk.exe", "%SystemDrive% /scan", true, false, false, false),
            new("optimize-drive", "Optimize the system drive", "Storage", "Low", "Runs the right optimization for the drive type: TRIM on SSDs, defragmentation on hard disks.", "defrag.exe", "%SystemDrive% /O", true, false, false, false),
            new(CreateRestorePointId, "Create a restore point", "Restore points", "Low", "Creates a System Restore point of the system drive.", "", "", true, false, false, false),
        ];

        public static RepairAction? Find(string? id) => Actions.FirstOrDefault(action => action.Id == id);
    }

    /// <summary>
    /// The outcome of one repair run; Summary is the line of the output that tells the result.
    /// </summary>
    public sealed record RepairRunResult(
        string ActionId,
        string ActionName,
        bool Success,
        bool RestartRequired,
        int ExitCode,
        string Summary,
        string Output,
        string Command,
        string RestorePointNote,
        DateTime Finished,
        TimeSpan Duration);

    /// <summary>
    /// Runs a catalogue action: the elevation check, an optional restore point, the tool, then
    /// the result is interpreted and kept as the last result.
    /// </summary>
    public static class RepairActionRunner
    {
        private static readonly string[] OutcomePhrases =
            ["Windows Resource Protection", "component store", "completed successfully", "found no problems", "must restart", "success", "error", "failed", "cannot"];

        /// <summary>
        /// Nothing runs when the action needs elevation and the process has none, or when a
        /// requested restore point cannot be made. A result of a tool that ran is saved as the
        /// last result.
        /// </summary>
        public static async Task<RepairRunResult> RunAsync(RepairAction action, bool createRestorePoint, bool isAdministrator, string? resultPath = null)
        {
            DateTime started = DateTime.Now;
            if (action.NeedsAdministrator && !isAdministrator)
            {
                return NotRun(action, "Needs administrator rights: restart SysDiag as administrator to run this repair.");
            }

            string restoreNote = "";
            if (createRestorePoint || action.Id == RepairActionCatalog.CreateRestorePointId)
            {
                (bool created, string note) = await Task.Run(() => CreateRestorePoint("SysDiag: before " + action.Name));
                if (action.Id == RepairActionCatalog.CreateRestorePointId)
                {
                    return Save(new RepairRunResult(action.Id, action.Name, created, false, created ? 0 : -1, note, note, "SystemRestore.CreateRestorePoint", "", DateTime.Now, DateTime.Now - started), resultPath);
                }

                if (!created)
                {
                    return NotRun(action, note + " The repair did not run.");
                }

                restoreNote = note;
            }

            ToolRunResult run = await Task.Run(() => ToolProcess.Run(action.FileName, action.Arguments));
            return Save(Interpret(action, run, restoreNote, started, DateTime.Now), resultPath);
        }

        /// <summary>
        /// Exit codes 0 and 3010 (restart required) are success, and for chkdsk also 1 and 2
        /// (errors fixed, clean-up done). System File Checker ends with 0 even when it could not
        /// fix files, so its "unable to fix" output counts as failure.
        /// </summary>
        internal static RepairRunResult Interpret(RepairAction action, ToolRunResult run, string restoreNote, DateTime started, DateTime finished)
        {
            bool success = run.ExitCode is 0 or 3010 || (action.FileName == "chkdsk.exe" && run.ExitCode is 1 or 2);
            if (run.Output.Contains("unable to fix", StringComparison.OrdinalIgnoreCase))
            {
                success = false;
            }

            bool restart = run.ExitCode == 3010 || (action.MayNeedRestart && run.Output.Contains("restart", StringComparison.OrdinalIgnoreCase));
            return new RepairRunResult(action.Id, action.Name, success, restart, run.ExitCode, Summarize(run.Output), run.Output, run.Command, restoreNote, finished, finished - started);
        }

        /// <summary>
        /// The last output line that names an outcome ("... completed successfully", "Error: 87"),
        /// otherwise the last line.
        /// </summary>
        internal static string Summarize(string output)
        {
            string[] lines = output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return lines.LastOrDefault(line => OutcomePhrases.Any(phrase => line.Contains(phrase, StringComparison.OrdinalIgnoreCase)))
                ?? lines.LastOrDefault()
                ?? "The tool printed nothing.";
        }

        private static RepairRunResult NotRun(RepairAction action, string reason)
            => new(action.Id, action.Name, false, false, -1, reason, "", "", "", DateTime.Now, TimeSpan.Zero);

        private static RepairRunResult Save(RepairRunResult result, string? path)
        {
            RepairResultStore.Save(result, path);
            return result;
        }

        /// <summary>
        /// Asks System Restore for a restore point of type MODIFY_SETTINGS. Windows returns
        /// success but skips the point when another was made in the last 24 hours.
        /// </summary>
        private static (bool Created, string Note) CreateRestorePoint(string description)
        {
            try
            {
                using ManagementClass restore = new(new ManagementScope(@"\\.\root\default"), new ManagementPath("SystemRestore"), null);
                using ManagementBaseObject input = restore.GetMethodParameters("CreateRestorePoint");
                input["Description"] = description;
                input["RestorePointType"] = 12u;
                input["EventType"] = 100u;
                using ManagementBaseObject output = restore.InvokeMethod("CreateRestorePoint", input, null);
                uint code = Convert.ToUInt32(output["ReturnValue"]);
                return code == 0
                    ? (true, "Restore point requested (Windows skips it when one was made in the last 24 hours).")
                    : (false, $"Restore point failed with code 0x{code:X8}.");
            }
            catch (Exception exception)
            {
                return (false, "Restore point failed: " + exception.Message);
            }
        }
    }

    /// <summary>
    /// Keeps the last repair result in a JSON file under the user's local application data.
    /// </summary>
    public static class RepairResultStore
    {
        public static string DefaultPath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SysDiag", "repair-last-result.json");

        /// <summary>
        /// A file that cannot be written is skipped: the result on screen matters more.
        /// </summary>
        public static void Save(RepairRunResult result, string? path = null)
        {
            try
            {
                path ??= DefaultPath;
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.WriteAllText(path, JsonSerializer.Serialize(result));
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Null when no result was saved or the file cannot be read as one.
        /// </summary>
        public static RepairRunResult? Load(string? path = null)
        {
            try
            {
                return JsonSerializer.Deserialize<RepairRunResult>(File.ReadAllText(path ?? DefaultPath));
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException)
            {
                return null;
            }
        }
    }
}
