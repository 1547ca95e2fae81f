namespace WinUpdates;

/// <summary>
/// Plain-language explanations of the Windows Update Agent and Windows error codes that update
/// operations most often end with.
/// </summary>
public static class UpdateIssueCatalog
{
    private static readonly Dictionary<uint, string> Issues = new()
    {
        [0x80070005] = "Access denied. Run SysDiag as administrator.",
        [0x80070422] = "The Windows Update service is disabled. Repair the update services.",
        [0x8024002E] = "Access to Windows Update is turned off by policy.",
        [0x80240016] = "Another installation is running or a restart is pending. Restart and try again.",
        [0x80240017] = "The update does not apply to this computer.",
        [0x80240022] = "Every update in the operation failed.",
        [0x8024001E] = "The operation stopped because the Windows Update service stopped.",
        [0x8024200D] = "The update has to be downloaded again.",
        [0x8024402C] = "The update server name could not be resolved. Check DNS and the proxy.",
        [0x80244022] = "The update server is temporarily unavailable.",
        [0x80072EE2] = "The connection to the update server timed out.",
        [0x80072EFD] = "The update server could not be reached.",
        [0x80070643] = "The update's installer reported a fatal error.",
        [0x800F0922] = "Windows could not finish servicing; check free space on the system reserved partition.",
    };

    /// <summary>
    /// The explanation of a known code, or null for 0 and for codes the catalog does not hold.
    /// </summary>
    public static string? Describe(int hresult) =>
        Issues.TryGetValue(unchecked((uint)hresult), out string? text) ? text : null;

    /// <summary>
    /// " (0x80070005: explanation)" for a known code, " (0x8024FFFF)" for an unknown non-zero one,
    /// and an empty string for 0, ready to append to a message.
    /// </summary>
    public static string Explain(int hresult)
    {
        if (hresult == 0)
        {
            return string.Empty;
        }

        string? text = Describe(hresult);
        return text is null ? $" (0x{hresult:X8})" : $" (0x{hresult:X8}: {text})";
    }
}
