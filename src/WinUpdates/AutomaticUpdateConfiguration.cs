namespace WinUpdates;

/// <summary>
/// The agent's automatic update settings. NotificationLevel: 1 disabled, 2 notify before download,
/// 3 notify before install, 4 scheduled install. ReadOnly when policy manages them.
/// </summary>
public sealed record AutomaticUpdateSettings(
    int NotificationLevel,
    bool IncludeRecommendedUpdates,
    bool FeaturedUpdatesEnabled,
    bool NonAdministratorsElevated,
    bool ReadOnly)
{
    /// <summary>e.g. "Level 3, recommended updates included; managed by policy (read-only)".</summary>
    public string StateText => $"Level {NotificationLevel}, recommended updates {(IncludeRecommendedUpdates ? "included" : "excluded")}" +
        (ReadOnly ? "; managed by policy (read-only)" : "; editable");
}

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

    /// <summary>Throws when the agent is missing.</summary>
    public AutomaticUpdateSettings ReadSettings()
    {
        dynamic settings = WindowsUpdateAgent.Create("Microsoft.Update.AutoUpdate").Settings;
        return new AutomaticUpdateSettings((int)settings.NotificationLevel, (bool)settings.IncludeRecommendedUpdates,
            (bool)settings.FeaturedUpdatesEnabled, (bool)settings.NonAdministratorsElevated, (bool)settings.ReadOnly);
    }

    /// <summary>
    /// Saves the settings through IAutomaticUpdatesSettings.Save (administrator rights; refused
    /// while policy manages them); failures come back as results.
    /// </summary>
    public UpdateOperationResult ApplySettings(AutomaticUpdateSettings requested) =>
        Run("Save automatic update settings", "Automatic update settings are saved.", automaticUpdates =>
        {
            dynamic settings = automaticUpdates.Settings;
            settings.NotificationLevel = requested.NotificationLevel;
            settings.IncludeRecommendedUpdates = requested.IncludeRecommendedUpdates;
            settings.FeaturedUpdatesEnabled = requested.FeaturedUpdatesEnabled;
            settings.NonAdministratorsElevated = requested.NonAdministratorsElevated;
            settings.Save();
        });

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
