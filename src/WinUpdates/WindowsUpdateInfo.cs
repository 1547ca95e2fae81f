namespace WinUpdates;

/// <summary>The list of the Updates page an update belongs in.</summary>
public enum UpdateListKind
{
    Available,
    Optional,
    Hidden,
    Installed
}

/// <summary>
/// The agent session of one search, kept so that download, install and uninstall act through the
/// session that found the updates, and what the agent reported about restarts and its last runs.
/// </summary>
public sealed record UpdateAgentState(
    object Session,
    bool RebootRequired,
    DateTime? LastSearchSuccessDate,
    DateTime? LastInstallationSuccessDate);

/// <summary>
/// One update found by a search, as plain values. Optional updates are the agent's browse-only
/// updates (offered, never installed automatically).
/// </summary>
public sealed record UpdateItem(
    string Identity,
    string Title,
    string Description,
    string Summary,
    string UpdateType,
    ulong MaximumDownloadSize,
    bool IsDownloaded,
    bool IsOptional,
    bool IsHidden,
    bool IsInstalled,
    bool IsUninstallable,
    string RebootBehavior,
    string SupportUrl)
{
    /// <summary>Installed wins over hidden, and hidden over optional.</summary>
    public UpdateListKind List =>
        IsInstalled ? UpdateListKind.Installed
        : IsHidden ? UpdateListKind.Hidden
        : IsOptional ? UpdateListKind.Optional
        : UpdateListKind.Available;

    internal static UpdateItem FromAgent(dynamic update)
    {
        List<string> articles = [];
        foreach (object article in update.KBArticleIDs)
        {
            articles.Add("KB" + article);
        }

        List<string> categories = [];
        foreach (dynamic category in update.Categories)
        {
            categories.Add((string)category.Name);
        }

        return new UpdateItem(
            WindowsUpdateAgent.IdentityOf(update),
            (string?)update.Title ?? string.Empty,
            (string?)update.Description ?? string.Empty,
            BuildSummary(articles, categories),
            UpdateTypeText((int)update.Type),
            Convert.ToUInt64((object)update.MaxDownloadSize),
            (bool)update.IsDownloaded,
            (bool)update.BrowseOnly,
            (bool)update.IsHidden,
            (bool)update.IsInstalled,
            (bool)update.IsUninstallable,
            RebootBehaviorText((int)update.InstallationBehavior.RebootBehavior),
            (string?)update.SupportUrl ?? string.Empty);
    }

    /// <summary>The KB articles, then the categories, joined by " · "; "" when there are none.</summary>
    public static string BuildSummary(IEnumerable<string> articles, IEnumerable<string> categories) =>
        string.Join(" · ", articles.Concat(categories).Where(part => !string.IsNullOrWhiteSpace(part)));

    /// <summary>Agent UpdateType: 1 software, 2 driver.</summary>
    public static string UpdateTypeText(int type) => type switch
    {
        1 => "Software",
        2 => "Driver",
        _ => $"Other ({type})"
    };

    /// <summary>Agent InstallationBehavior.RebootBehavior: 0 never, 1 always, 2 can request.</summary>
    public static string RebootBehaviorText(int behavior) => behavior switch
    {
        0 => "Never requires a restart",
        1 => "Always requires a restart",
        2 => "May request a restart",
        _ => $"Unknown ({behavior})"
    };
}

/// <summary>
/// Collects the Windows Update state when constructed: one agent search for updates that are not
/// installed (hidden or not) and installed ones, the recent history, the update services, the
/// pending restart and the last successful search and installation. A missing agent throws; a part
/// that fails adds its message to Errors and leaves the others in place.
/// </summary>
public sealed class WindowsUpdateInfo
{
    public const string SearchCriteria = "IsInstalled=0 and IsHidden=0 or IsInstalled=0 and IsHidden=1 or IsInstalled=1";
    private const int HistoryCount = 100;

    public WindowsUpdateInfo()
    {
        dynamic session = WindowsUpdateAgent.CreateSession();
        try
        {
            dynamic result = session.CreateUpdateSearcher().Search(SearchCriteria);
            int resultCode = (int)result.ResultCode;
            if (resultCode != 2)
            {
                Errors.Add($"Search: {UpdateOperationResult.ResultCodeText(resultCode)}.");
            }

            foreach (dynamic update in result.Updates)
            {
                UpdateItem item = UpdateItem.FromAgent(update);
                Updates[item.Identity] = update;
                Items.Add(item);
            }
        }
        catch (Exception error)
        {
            Errors.Add(UpdateOperationResult.FromException("Search", error).Result);
        }

        History = Collect("History", () => new UpdateHistoryReader().GetRecent(HistoryCount), []);
        Services = Collect("Services", () =>
        {
            UpdateServices services = new();
            services.CheckStatus();
            return services.Services;
        }, []);
        bool rebootRequired = Collect("Restart state", () => (bool)WindowsUpdateAgent.Create("Microsoft.Update.SystemInfo").RebootRequired, false);
        (DateTime? LastSearch, DateTime? LastInstall) results = Collect<(DateTime?, DateTime?)>("Automatic Updates results", () =>
        {
            dynamic automaticUpdates = WindowsUpdateAgent.Create("Microsoft.Update.AutoUpdate");
            return (WindowsUpdateAgent.ToDate(automaticUpdates.Results.LastSearchSuccessDate),
                WindowsUpdateAgent.ToDate(automaticUpdates.Results.LastInstallationSuccessDate));
        }, (null, null));
        State = new UpdateAgentState(session, rebootRequired, results.LastSearch, results.LastInstall);
    }

    /// <summary>The COM updates of the search by identity; download, install, hide and uninstall look them up here.</summary>
    public Dictionary<string, object> Updates { get; } = new(StringComparer.OrdinalIgnoreCase);
    public List<UpdateItem> Items { get; } = [];
    public IReadOnlyList<UpdateHistoryEntry> History { get; }
    public IReadOnlyList<UpdateServiceStatus> Services { get; }
    public UpdateAgentState State { get; }
    public List<string> Errors { get; } = [];

    /// <summary>
    /// The state line of the page, e.g. "3 updates available, 1 downloaded; 1 optional." or
    /// "No updates available." with ", 2 optional" when only optional updates are offered.
    /// </summary>
    public static string DescribeState(IReadOnlyCollection<UpdateItem> items)
    {
        int available = items.Count(item => item.List == UpdateListKind.Available);
        int downloaded = items.Count(item => item.List == UpdateListKind.Available && item.IsDownloaded);
        int optional = items.Count(item => item.List == UpdateListKind.Optional);
        string text = available == 0
            ? "No updates available"
            : $"{available} {(available == 1 ? "update" : "updates")} available, {downloaded} downloaded";
        return optional == 0 ? text + "." : $"{text}; {optional} optional.";
    }

    /// <summary>
    /// The Overview card: the count of updates in the Available list, as the Updates page counts
    /// them, and its line; "-" and "Not scanned yet" while the Updates page has not searched (null).
    /// </summary>
    public static (string Count, string State) DescribeOverview(IReadOnlyCollection<UpdateItem>? items)
    {
        int? available = items?.Count(item => item.List == UpdateListKind.Available);
        return (available?.ToString() ?? "-", available switch
        {
            null => "Not scanned yet: open Updates to check.",
            0 => "Up to date.",
            _ => $"{available} updates ready to install."
        });
    }

    private T Collect<T>(string part, Func<T> read, T fallback)
    {
        try
        {
            return read();
        }
        catch (Exception error)
        {
            Errors.Add(UpdateOperationResult.FromException(part, error).Result);
            return fallback;
        }
    }
}
