namespace WinUpdates;

/// <summary>
/// The Windows Update Agent's automatic updates (IAutomaticUpdates, Microsoft.Update.AutoUpdate).
/// </summary>
public sealed class AutomaticUpdateConfiguration
{
    /// <summary>Pauses automatic updates (needs administrator rights); failures come back as results.</summary>
    public UpdateOperationResult Pause() =>
        Run("Pause updates", "Automatic updates are paused.", automaticUpdates => automaticUpdates.Pause());

    /// <summary>Resumes paused automatic updates; failures come back as results.</summary>
    public UpdateOperationResult Resume() =>
        Run("Resume updates", "Automatic updates are resumed.", automaticUpdates => automaticUpdates.Resume());

    private static UpdateOperationResult Run(string operation, string successText, Action<dynamic> action)
    {
        try
        {
            action(WindowsUpdateAgent.Create("Microsoft.Update.AutoUpdate"));
            return new UpdateOperationResult(true, successText, false, 0, 0);
        }
        catch (Exception error)
        {
            return UpdateOperationResult.FromException(operation, error);
        }
    }
}
