namespace SystemServices.Startup;

/// <summary>
/// One autostart entry found by the scan. Category is "Registry", "Startup folder",
/// "Scheduled task", "Boot driver" or "Service"; Source names the exact place (e.g. "HKCU Run").
/// Broken means the file it starts is an absolute path that does not exist. ControlKind says how
/// SysDiag switches the entry: "StartupApproved" (ControlKey is the StartupApproved registry key
/// with its hive prefix, ControlValue the value name), "ScheduledTask" (ControlKey is the task path),
/// or "" when SysDiag does not switch it (RunOnce, services, drivers).
/// </summary>
public sealed record StartupEntryInfo(
    string Category,
    string Source,
    string Name,
    string Command,
    string ExecutablePath,
    string Location,
    string Publisher,
    string Detail,
    bool Enabled,
    bool FileExists,
    bool Broken,
    string Impact,
    string ControlKind,
    string ControlKey,
    string ControlValue)
{
    public bool CanToggle => ControlKind.Length > 0;
}

/// <summary>
/// A finding of the startup rules. Severity is "Critical", "Warning", "Info" or "Healthy".
/// </summary>
public sealed record StartupFindingInfo(
    string Severity,
    string Title,
    string Detail,
    string Recommendation,
    string Evidence);

/// <summary>
/// Outcome of enabling or disabling one entry; Operation names what was done, Message the detail.
/// </summary>
public sealed record StartupEntryControlResult(bool Success, string Operation, string Message);
