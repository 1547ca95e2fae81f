namespace WinUpdates;

/// <summary>
/// The outcome of one update of a batch: its title, agent OperationResultCode and HResult.
/// </summary>
public sealed record UpdateItemOutcome(string Title, int ResultCode, int HResult);

/// <summary>
/// Runs download, install and uninstall batches through the session of the search that found the
/// updates, and sums their outcomes into one result.
/// </summary>
internal static class UpdateBatch
{
    /// <summary>
    /// Looks the identities up in the updates of the last search; identities that are not there
    /// come back in Missing.
    /// </summary>
    public static (List<object> Found, List<string> Missing) Resolve(IReadOnlyDictionary<string, object> pendingUpdates, IEnumerable<string> identities)
    {
        List<object> found = [];
        List<string> missing = [];
        foreach (string identity in identities)
        {
            if (pendingUpdates.TryGetValue(identity, out object? update))
            {
                found.Add(update);
            }
            else
            {
                missing.Add(identity);
            }
        }

        return (found, missing);
    }

    /// <summary>
    /// Resolves the identities, builds the agent's update collection, runs the operation and sums
    /// the per-update results. Every failure message is also added to updateErrors, the error list
    /// of the search the updates came from.
    /// </summary>
    public static UpdateOperationResult Run(
        string operation,
        IReadOnlyDictionary<string, object> pendingUpdates,
        IEnumerable<string> identities,
        List<string> updateErrors,
        Func<dynamic, dynamic> run)
    {
        (List<object> found, List<string> missing) = Resolve(pendingUpdates, identities);
        UpdateOperationResult result;
        if (found.Count == 0)
        {
            result = UpdateOperationResult.Failure(operation, "none of the selected updates is in the last search result. Search again.");
        }
        else
        {
            try
            {
                dynamic collection = WindowsUpdateAgent.Create("Microsoft.Update.UpdateColl");
                foreach (dynamic update in found)
                {
                    collection.Add(update);
                }

                dynamic agentResult = run(collection);
                List<UpdateItemOutcome> outcomes = [];
                for (int index = 0; index < found.Count; index++)
                {
                    dynamic itemResult = agentResult.GetUpdateResult(index);
                    outcomes.Add(new UpdateItemOutcome((string)((dynamic)found[index]).Title, (int)itemResult.ResultCode, (int)itemResult.HResult));
                }

                bool rebootRequired = false;
                try
                {
                    rebootRequired = (bool)agentResult.RebootRequired;
                }
                catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
                {
                    // A download result has no RebootRequired.
                }

                result = Summarize(operation, (int)agentResult.ResultCode, (int)agentResult.HResult, rebootRequired, outcomes, missing.Count);
            }
            catch (Exception error)
            {
                result = UpdateOperationResult.FromException(operation, error);
            }
        }

        if (!result.Success)
        {
            updateErrors.Add(result.Result);
        }

        return result;
    }

    /// <summary>
    /// One line for the batch ("Install succeeded for 2 update(s).", or "Install: Failed" with its
    /// code), then a line per update that did not succeed and one for selections missing from the
    /// search. Success needs the agent's "Succeeded" (2) and no missing selection.
    /// </summary>
    public static UpdateOperationResult Summarize(
        string operation,
        int resultCode,
        int hresult,
        bool rebootRequired,
        IReadOnlyList<UpdateItemOutcome> outcomes,
        int missingCount)
    {
        bool success = resultCode == 2 && missingCount == 0;
        List<string> lines =
        [
            resultCode == 2
                ? $"{operation} succeeded for {outcomes.Count} update(s)."
                : $"{operation}: {UpdateOperationResult.ResultCodeText(resultCode)}{UpdateIssueCatalog.Explain(hresult)}."
        ];
        lines.AddRange(outcomes
            .Where(outcome => outcome.ResultCode != 2)
            .Select(outcome => $"{outcome.Title}: {UpdateOperationResult.ResultCodeText(outcome.ResultCode)}{UpdateIssueCatalog.Explain(outcome.HResult)}"));
        if (missingCount > 0)
        {
            lines.Add($"{missingCount} selected update(s) are no longer in the last search result. Search again.");
        }

        if (rebootRequired)
        {
            lines.Add("Restart the computer to finish.");
        }

        return new UpdateOperationResult(success, string.Join(Environment.NewLine, lines), rebootRequired, hresult, resultCode);
    }
}

/// <summary>Downloads updates of the last search; license terms are accepted first.</summary>
public sealed class DownloadUpdates
{
    public UpdateOperationResult Download(IReadOnlyDictionary<string, object> pendingUpdates, IEnumerable<string> identities, UpdateAgentState updateState, List<string> updateErrors) =>
        UpdateBatch.Run("Download", pendingUpdates, identities, updateErrors, collection =>
        {
            AcceptLicenses(collection);
            dynamic downloader = ((dynamic)updateState.Session).CreateUpdateDownloader();
            downloader.Updates = collection;
            return downloader.Download();
        });

    internal static void AcceptLicenses(dynamic collection)
    {
        foreach (dynamic update in collection)
        {
            if (!(bool)update.EulaAccepted)
            {
                update.AcceptEula();
            }
        }
    }
}

/// <summary>Installs downloaded updates of the last search (needs administrator rights).</summary>
public sealed class InstallUpdates
{
    public UpdateOperationResult Install(IReadOnlyDictionary<string, object> pendingUpdates, IEnumerable<string> identities, UpdateAgentState updateState, List<string> updateErrors) =>
        UpdateBatch.Run("Install", pendingUpdates, identities, updateErrors, collection =>
        {
            DownloadUpdates.AcceptLicenses(collection);
            dynamic installer = ((dynamic)updateState.Session).CreateUpdateInstaller();
            installer.Updates = collection;
            return installer.Install();
        });
}

/// <summary>Uninstalls installed updates of the last search that the agent can remove.</summary>
public sealed class UninstallUpdates
{
    public UpdateOperationResult Uninstall(IReadOnlyDictionary<string, object> pendingUpdates, IEnumerable<string> identities, UpdateAgentState updateState, List<string> updateErrors) =>
        UpdateBatch.Run("Uninstall", pendingUpdates, identities, updateErrors, collection =>
        {
            dynamic installer = ((dynamic)updateState.Session).CreateUpdateInstaller();
            installer.Updates = collection;
            return installer.Uninstall();
        });
}

/// <summary>Hides or shows updates of the last search (the agent's IUpdate.IsHidden).</summary>
public sealed class UpdateVisibilityController
{
    /// <summary>
    /// Each update is changed on its own, so one failure does not stop the rest. An identity
    /// missing from the search is a failure. Success only when every update changed; otherwise
    /// the text counts the changed and failed ones (3 selected with 1 failure: "Hid 2 update(s);
    /// 1 could not be changed.").
    /// </summary>
    public UpdateOperationResult SetHidden(IReadOnlyDictionary<string, object> pendingUpdates, IEnumerable<string> identities, bool hidden)
    {
        const string Operation = "Windows Update SetHidden";
        string verb = hidden ? "Hid" : "Unhid";
        int changed = 0;
        List<string> failures = [];
        foreach (string identity in identities)
        {
            if (!pendingUpdates.TryGetValue(identity, out object? update))
            {
                failures.Add($"{identity} is no longer available in the saved Windows Update search result. Search again before changing visibility.");
                continue;
            }

            try
            {
                ((dynamic)update).IsHidden = hidden;
                changed++;
            }
            catch (Exception error)
            {
                failures.Add(UpdateOperationResult.FromException((string)((dynamic)update).Title, error).Result);
            }
        }

        return failures.Count == 0
            ? new UpdateOperationResult(true, $"{verb} {changed} update(s). Refresh Updates to confirm visibility.", false, 0, 0)
            : UpdateOperationResult.Failure(Operation, $"{verb} {changed} update(s); {failures.Count} could not be changed.{Environment.NewLine}{string.Join(Environment.NewLine, failures)}");
    }
}
