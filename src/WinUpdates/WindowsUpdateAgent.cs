namespace WinUpdates;

/// <summary>
/// Late-bound access to the Windows Update Agent COM automation objects (no interop assembly):
/// each object is created from its ProgID and used through dynamic. Where the agent is missing
/// (or the system is not Windows) creation fails with an InvalidOperationException naming the
/// ProgID.
/// </summary>
internal static class WindowsUpdateAgent
{
    public const string MicrosoftUpdateServiceId = "7971f918-a847-4430-9279-4a52d1efe18d";
    private const string ClientApplicationId = "SysDiag";

    public static dynamic Create(string progId)
    {
        Type? type = null;
        try
        {
            type = Type.GetTypeFromProgID(progId);
        }
        catch (PlatformNotSupportedException)
        {
        }

        return (type is null ? null : Activator.CreateInstance(type))
            ?? throw new InvalidOperationException($"The Windows Update Agent object {progId} is not available on this system.");
    }

    /// <summary>A new update session that names SysDiag as its client in the agent's history.</summary>
    public static dynamic CreateSession()
    {
        dynamic session = Create("Microsoft.Update.Session");
        session.ClientApplicationID = ClientApplicationId;
        return session;
    }

    public static dynamic CreateServiceManager()
    {
        dynamic manager = Create("Microsoft.Update.ServiceManager");
        manager.ClientApplicationID = ClientApplicationId;
        return manager;
    }

    /// <summary>The agent's UpdateID of an update, the key of the pending updates of a search.</summary>
    public static string IdentityOf(dynamic update) => (string)update.Identity.UpdateID;

    /// <summary>A VARIANT date as a DateTime, null when the agent reports none (VT_EMPTY).</summary>
    public static DateTime? ToDate(object? value) => value is DateTime date && date.Year > 1601 ? date : null;
}
