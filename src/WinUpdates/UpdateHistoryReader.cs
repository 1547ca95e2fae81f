namespace WinUpdates;

/// <summary>
/// One entry of the Windows Update Agent history. HResult is the raw agent error code.
/// </summary>
public sealed record UpdateHistoryEntry(
    DateTime Date,
    string Title,
    string Description,
    string Operation,
    string Result,
    int HResult,
    string ClientApplicationId,
    string SupportUrl);

/// <summary>Reads the Windows Update Agent history (IUpdateSearcher.QueryHistory), newest first.</summary>
public sealed class UpdateHistoryReader
{
    /// <summary>
    /// At most count entries. The agent reports UTC; dates are returned in local time. Throws when
    /// the agent is missing.
    /// </summary>
    public IReadOnlyList<UpdateHistoryEntry> GetRecent(int count)
    {
        dynamic searcher = WindowsUpdateAgent.CreateSession().CreateUpdateSearcher();
        int total = (int)searcher.GetTotalHistoryCount();
        List<UpdateHistoryEntry> entries = [];
        if (total == 0 || count <= 0)
        {
            return entries;
        }

        foreach (dynamic entry in searcher.QueryHistory(0, Math.Min(count, total)))
        {
            entries.Add(new UpdateHistoryEntry(
                DateTime.SpecifyKind((DateTime)entry.Date, DateTimeKind.Utc).ToLocalTime(),
                (string?)entry.Title ?? string.Empty,
                (string?)entry.Description ?? string.Empty,
                OperationText((int)entry.Operation),
                UpdateOperationResult.ResultCodeText((int)entry.ResultCode),
                (int)entry.HResult,
                (string?)entry.ClientApplicationID ?? string.Empty,
                (string?)entry.SupportUrl ?? string.Empty));
        }

        return entries;
    }

    /// <summary>Agent UpdateOperation: 1 installation, 2 uninstallation.</summary>
    public static string OperationText(int operation) => operation switch
    {
        1 => "Installation",
        2 => "Uninstallation",
        _ => $"Operation {operation}"
    };

    /// <summary>
    /// "Critical" for a failed or aborted result, "Warning" for one that succeeded with errors,
    /// otherwise "Healthy".
    /// </summary>
    public static string ResultSeverity(string result) =>
        result is "Failed" or "Aborted" ? "Critical"
        : result == "Succeeded with errors" ? "Warning"
        : "Healthy";
}
