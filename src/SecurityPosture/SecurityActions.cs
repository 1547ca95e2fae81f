/*
 * Builds the fixed list of Security page actions and runs one on request.
 * SecurityActionRunner.RunAsync first refuses an action that needs elevation when the caller says
 * the process has none. It then either opens the action's OpenUri through the shell or runs its
 * ToolCommands one after another, turning their exit codes and transcript into a
 * SecurityActionResult.
 */
using System.Diagnostics;
using SystemServices.Repair;

namespace SecurityPosture;

/// <summary>
/// One program call of an action; Details shows it as FileName, a space, then Arguments.
/// </summary>
public sealed record ToolCommand(string FileName, string Arguments);

/// <summary>
/// One action of the Security page: the commands it runs in order, or the Windows page it opens
/// (OpenUri) when it has no commands.
/// </summary>
public sealed record SecurityAction(
    string Id,
    string Name,
    string Category,
    string Risk,
    string Description,
    bool NeedsAdministrator,
    IReadOnlyList<ToolCommand> Commands,
    string OpenUri = "")
{
    /// <summary>
    /// The command lines (or the page opened), then "needs administrator" where it applies.
    /// </summary>
    public string Details => string.Join(" · ", Commands.Select(command => command.FileName + " " + command.Arguments)
        .DefaultIfEmpty("Opens " + OpenUri)
        .Append(NeedsAdministrator ? "needs administrator" : "")
        .Where(part => part.Length > 0));
}

/// <summary>
/// Summary is the short outcome line and Output the transcript of every command that ran, empty for
/// refused or opened actions; Finished comes from DateTime.Now, so it is local time.
/// </summary>
public sealed record SecurityActionResult(string ActionId, string ActionName, bool Success, string Summary, string Output, DateTime Finished);

public static class SecurityActionCatalog
{
    /// <summary>
    /// Wrapped in double quotes so reg.exe receives the key path as one argument; all three
    /// uac-default commands write under this key.
    /// </summary>
    private const string PolicySystem = "\"HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System\"";
    private const string MpCmdRun = "%ProgramFiles%\\Windows Defender\\MpCmdRun.exe";

    /// <summary>
    /// All Ids are distinct, so Find matches at most one action; open-windows-security is the only
    /// entry without commands and the only one that does not need administrator.
    /// </summary>
    public static IReadOnlyList<SecurityAction> Actions { get; } =
    [
        new("defender-signatures", "Update Defender signatures", "Defender", "Low", "Downloads the latest Microsoft Defender security intelligence.", true, [new(MpCmdRun, "-SignatureUpdate")]),
        new("defender-quick-scan", "Run a Defender quick scan", "Defender", "Low", "Scans the places malware usually hides; takes a few minutes.", true, [new(MpCmdRun, "-Scan -ScanType 1")]),
        new("firewall-on", "Turn on all firewall profiles", "Firewall", "Low", "Turns the Windows Firewall on for domain, private and public networks.", true, [new("netsh.exe", "advfirewall set allprofiles state on")]),
        new("uac-default", "Restore default UAC settings", "UAC", "Medium", "Turns UAC on with the default prompt on the secure desktop; turning UAC on takes effect after a restart.", true,
        [
            new("reg.exe", $"add {PolicySystem} /v EnableLUA /t REG_DWORD /d 1 /f"),
            new("reg.exe", $"add {PolicySystem} /v ConsentPromptBehaviorAdmin /t REG_DWORD /d 5 /f"),
            new("reg.exe", $"add {PolicySystem} /v PromptOnSecureDesktop /t REG_DWORD /d 1 /f"),
        ]),
        new("bitlocker-status", "Show BitLocker status", "BitLocker", "Low", "Lists encryption and protection of every volume; changes nothing.", true, [new("manage-bde.exe", "-status")]),
        new("bitlocker-resume", "Resume BitLocker on the system drive", "BitLocker", "Low", "Re-enables the key protectors after a suspension (firmware or BIOS update).", true, [new("manage-bde.exe", "-protectors -enable %SystemDrive%")]),
        new("rdp-require-nla", "Require Network Level Authentication", "Remote access", "Low", "Remote Desktop asks for credentials before a session starts.", true,
            [new("reg.exe", "add \"HKLM\\SYSTEM\\CurrentControlSet\\Control\\Terminal Server\\WinStations\\RDP-Tcp\" /v UserAuthentication /t REG_DWORD /d 1 /f")]),
        new("rdp-off", "Turn off Remote Desktop", "Remote access", "High", "Refuses new Remote Desktop connections; anyone working remotely is locked out.", true,
            [new("reg.exe", "add \"HKLM\\SYSTEM\\CurrentControlSet\\Control\\Terminal Server\" /v fDenyTSConnections /t REG_DWORD /d 1 /f")]),
        new("smb1-off", "Turn off the SMB1 server", "SMB", "Medium", "Old devices that only speak SMB1 can no longer reach this computer's shares.", true,
            [new("powershell.exe", "-NoProfile -NonInteractive -Command \"Set-SmbServerConfiguration -EnableSMB1Protocol $false -Force -ErrorAction Stop\"")]),
        new("open-windows-security", "Open Windows Security", "Settings", "Low", "Opens Windows Security for settings SysDiag does not change itself.", false, [], "windowsdefender:"),
    ];

    public static SecurityAction? Find(string? id) => Actions.FirstOrDefault(action => action.Id == id);
}

public static class SecurityActionRunner
{
    /// <summary>
    /// Runs the commands in order and stops at the first that fails; nothing runs when the
    /// action needs elevation and the process has none.
    /// </summary>
    public static async Task<SecurityActionResult> RunAsync(SecurityAction action, bool isAdministrator)
    {
        // Elevation is checked before the command count, so an action without commands that is
        // marked NeedsAdministrator would be refused here without opening anything.
        if (action.NeedsAdministrator && !isAdministrator)
        {
            return new SecurityActionResult(action.Id, action.Name, false, "Needs administrator rights: restart SysDiag as administrator.", "", DateTime.Now);
        }

        if (action.Commands.Count == 0)
        {
            return Open(action);
        }

        List<string> output = [];
        foreach (ToolCommand command in action.Commands)
        {
            // ToolProcess.Run goes through Task.Run so the caller's thread stays free, but each
            // command is awaited before the next starts, so they never overlap.
            ToolRunResult run = await Task.Run(() => ToolProcess.Run(command.FileName, command.Arguments));
            // Each transcript entry is "> " plus the command text ToolProcess reports, a newline,
            // then that command's output.
            output.Add("> " + run.Command + Environment.NewLine + run.Output);
            // A nonzero exit ends the action: later commands never run and earlier ones are not
            // undone, so if the second uac-default command fails, the EnableLUA value is already
            // written.
            if (run.ExitCode != 0)
            {
                return new SecurityActionResult(action.Id, action.Name, false, $"Exit code {run.ExitCode}: {RepairActionRunner.Summarize(run.Output)}", string.Join(Environment.NewLine, output), DateTime.Now);
            }
        }

        // The success summary uses only the last command's entry; output[^1] cannot fail because
        // actions without commands returned earlier and each command adds one entry.
        return new SecurityActionResult(action.Id, action.Name, true, RepairActionRunner.Summarize(output[^1]), string.Join(Environment.NewLine, output), DateTime.Now);
    }

    /// <summary>
    /// UseShellExecute lets the shell pass a URI such as windowsdefender: to its registered
    /// handler; Process.Start may return null when it starts no new process, and that still counts
    /// as success.
    /// </summary>
    private static SecurityActionResult Open(SecurityAction action)
    {
        try
        {
            using Process? process = Process.Start(new ProcessStartInfo(action.OpenUri) { UseShellExecute = true });
            return new SecurityActionResult(action.Id, action.Name, true, "Opened " + action.OpenUri, "", DateTime.Now);
        }
        catch (Exception exception)
        {
            // Any exception from starting the URI becomes a failed result with the exception
            // message as its summary.
            return new SecurityActionResult(action.Id, action.Name, false, exception.Message, "", DateTime.Now);
        }
    }
}
