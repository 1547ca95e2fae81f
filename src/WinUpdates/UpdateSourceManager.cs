namespace WinUpdates;

/// <summary>One update service registered with the Windows Update Agent (Windows Update, Microsoft Update, WSUS, ...).</summary>
public sealed record UpdateSourceStatus(
    string Name,
    string ServiceId,
    bool IsDefaultAutomaticUpdatesService,
    bool IsManaged,
    bool IsRegisteredWithAutomaticUpdates)
{
    public bool IsMicrosoftUpdate => string.Equals(ServiceId, WindowsUpdateAgent.MicrosoftUpdateServiceId, StringComparison.OrdinalIgnoreCase);

    /// <summary>e.g. "Default for automatic updates · Managed (WSUS)" or "Registered".</summary>
    public string RegistrationText => string.Join(" · ", new[]
    {
        IsDefaultAutomaticUpdatesService ? "Default for automatic updates" : IsRegisteredWithAutomaticUpdates ? "Used by automatic updates" : "Registered",
        IsManaged ? "Managed (WSUS)" : ""
    }.Where(part => part.Length > 0));
}

/// <summary>
/// The update services of the agent (IUpdateServiceManager2): lists them, and registers or removes
/// Microsoft Update (7971f918-a847-4430-9279-4a52d1efe18d), which adds Office and other Microsoft
/// products to the searches.
/// </summary>
public sealed class UpdateSourceManager
{
    /// <summary>Throws when the agent is missing.</summary>
    public IReadOnlyList<UpdateSourceStatus> ReadSources()
    {
        List<UpdateSourceStatus> sources = [];
        foreach (dynamic service in WindowsUpdateAgent.CreateServiceManager().Services)
        {
            sources.Add(new UpdateSourceStatus(
                (string?)service.Name ?? string.Empty,
                (string)service.ServiceID,
                (bool)service.IsDefaultAUService,
                (bool)service.IsManaged,
                (bool)service.IsRegisteredWithAU));
        }

        return sources;
    }

    /// <summary>
    /// Enabling registers Microsoft Update with automatic updates (AddService2, flags 7: allow
    /// pending and online registration, register with AU); disabling removes it.
    /// </summary>
    public UpdateOperationResult SetMicrosoftUpdateEnabled(bool enabled)
    {
        const string Operation = "Microsoft Update";
        try
        {
            dynamic manager = WindowsUpdateAgent.CreateServiceManager();
            if (enabled)
            {
                manager.AddService2(WindowsUpdateAgent.MicrosoftUpdateServiceId, 7, string.Empty);
            }
            else
            {
                manager.RemoveService(WindowsUpdateAgent.MicrosoftUpdateServiceId);
            }

            return new UpdateOperationResult(true, enabled ? "Microsoft Update is enabled." : "Microsoft Update is disabled.", false, 0, 0);
        }
        catch (Exception error)
        {
            return UpdateOperationResult.FromException(Operation, error);
        }
    }

    /// <summary>"Microsoft Update is on; 3 update services registered." or "... is off; ...".</summary>
    public static string Summarize(IReadOnlyCollection<UpdateSourceStatus> sources) =>
        $"Microsoft Update is {(sources.Any(source => source.IsMicrosoftUpdate) ? "on" : "off")}; {sources.Count} update service(s) registered.";
}
