using System.Buffers.Binary;
using Microsoft.Win32;

namespace SystemServices.Startup;

/// <summary>
/// Switches one startup entry on or off the way Task Manager does: registry Run values and Startup
/// folder files through their StartupApproved value (the entry itself is kept), scheduled tasks
/// through `schtasks /change /enable|/disable`. Services, drivers and RunOnce values are not
/// switched here. Never throws: failures come back with Success false.
/// </summary>
public static class StartupEntryController
{
    public static StartupEntryControlResult SetEnabled(StartupEntryInfo entry, bool enabled)
    {
        string operation = enabled ? "Startup entry enabled" : "Startup entry disabled";
        try
        {
            switch (entry.ControlKind)
            {
                case "StartupApproved":
                    int separator = entry.ControlKey.IndexOf('\\');
                    using (RegistryKey key = StartupAutostartInfo.OpenBaseKey(entry.ControlKey[..separator]).CreateSubKey(entry.ControlKey[(separator + 1)..], true))
                        key.SetValue(entry.ControlValue, BuildApprovedValue(enabled, DateTime.UtcNow), RegistryValueKind.Binary);
                    return new StartupEntryControlResult(true, operation,
                        $"{entry.Name} {(enabled ? "starts with Windows again" : "no longer starts with Windows; the entry itself is kept")}.");
                case "ScheduledTask":
                    (int exitCode, string output) = StartupAutostartInfo.RunCommand("schtasks.exe", ["/change", "/tn", entry.ControlKey, enabled ? "/enable" : "/disable"], 30_000);
                    return exitCode == 0
                        ? new StartupEntryControlResult(true, operation, $"Task {entry.ControlKey} is now {(enabled ? "enabled" : "disabled")}.")
                        : new StartupEntryControlResult(false, operation, $"schtasks exited with code {exitCode}: {output.Trim()}");
                default:
                    return new StartupEntryControlResult(false, operation, $"{entry.Name} ({entry.Source}) is not switched from the Startup page. " +
                        (entry.Category is "Service" or "Boot driver" ? "Change its startup type on the Services page." : "A RunOnce command runs once and is then removed by Windows."));
            }
        }
        catch (UnauthorizedAccessException ex)
        {
            return new StartupEntryControlResult(false, operation, ex.Message + " Entries for all users need SysDiag to run as administrator.");
        }
        catch (Exception ex)
        {
            return new StartupEntryControlResult(false, operation, ex.Message);
        }
    }

    /// <summary>
    /// StartupApproved data: an odd first byte (0x03, 0x07) means disabled, an even one (0x02, 0x06)
    /// enabled; no value at all means enabled.
    /// </summary>
    internal static bool IsApprovedEnabled(byte[]? data) => data is not { Length: > 0 } || (data[0] & 1) == 0;

    /// <summary>
    /// Twelve bytes: 0x02 and zeros to enable; 0x03, three zeros and the FILETIME of the change to
    /// disable.
    /// </summary>
    internal static byte[] BuildApprovedValue(bool enabled, DateTime utcNow)
    {
        byte[] data = new byte[12];
        data[0] = enabled ? (byte)0x02 : (byte)0x03;
        if (!enabled)
            BinaryPrimitives.WriteInt64LittleEndian(data.AsSpan(4), utcNow.ToFileTimeUtc());
        return data;
    }
}
