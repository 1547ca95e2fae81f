namespace WinUpdates;

/// <summary>Asks the automatic-update service to look for updates now (IAutomaticUpdates.DetectNow).</summary>
public sealed class UpdateService
{
    /// <summary>
    /// Failures come back as a result rather than an exception. Success only means detection
    /// started, not that updates were found.
    /// </summary>
    public UpdateOperationResult Update()
    {
        try
        {
            WindowsUpdateAgent.Create("Microsoft.Update.AutoUpdate").DetectNow();
            return new UpdateOperationResult(true, "Windows Update started looking for updates.", false, 0, 0);
        }
        catch (Exception error)
        {
            return UpdateOperationResult.FromException("Update", error);
        }
    }
}
