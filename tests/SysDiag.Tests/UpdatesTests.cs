using System.Dynamic;
using SysDiagWinUI3Preview;
using WinUpdates;

namespace SysDiag.Tests;

public class UpdatesTests
{
    /// <summary>
    /// Agent state without a usable session; operations that need one must fail with a result.
    /// </summary>
    private static readonly UpdateAgentState NoSession = new(new object(), false, null, null);

    /// <summary>
    /// FakeUpdate has the members the controllers set through dynamic access. Locked makes IsHidden
    /// throw, as an update refusing the change would.
    /// </summary>
    public sealed class FakeUpdate
    {
        private bool isHidden;
        public string Title { get; set; } = "KB1";
        public bool Locked { get; set; }

        public bool IsHidden
        {
            get => isHidden;
            set => isHidden = Locked ? throw new UnauthorizedAccessException("locked") : value;
        }
    }

    [Fact]
    public void Scan_reads_an_agent_update_into_an_item()
    {
        dynamic identity = new ExpandoObject(), category = new ExpandoObject(), behavior = new ExpandoObject(), update = new ExpandoObject();
        (identity.UpdateID, category.Name, behavior.RebootBehavior) = ("u1", "Drivers", 2);
        (update.Identity, update.KBArticleIDs, update.Categories, update.InstallationBehavior) = (identity, new object[] { "5031356" }, new object[] { category }, behavior);
        (update.Title, update.Description, update.SupportUrl, update.Type, update.MaxDownloadSize) = ("Realtek audio", null, null, 2, 1024m);
        (update.IsDownloaded, update.BrowseOnly, update.IsHidden, update.IsInstalled, update.IsUninstallable) = (false, true, false, false, false);

        // KB numbers get a "KB" prefix and are joined to categories with " · ". Type 2 reads as
        // "Driver", a null description becomes empty, and reboot behaviour 2 reads as "May request
        // a restart".
        Assert.Equal(new UpdateItem("u1", "Realtek audio", "", "KB5031356 · Drivers", "Driver", 1024, false, true, false, false, false, "May request a restart", ""),
            (UpdateItem)UpdateItem.FromAgent(update));
    }

    [Fact]
    public void Download_install_and_uninstall_of_updates_missing_from_the_search_fail_and_are_logged()
    {
        // One list collects the errors of all three calls; each missing id adds one entry.
        List<string> errors = [];
        Dictionary<string, object> empty = [];
        Assert.False(new DownloadUpdates().Download(empty, ["a"], NoSession, errors).Success);
        Assert.False(new InstallUpdates().Install(empty, ["a"], NoSession, errors).Success);
        Assert.False(new UninstallUpdates().Uninstall(empty, ["a"], NoSession, errors).Success);
        Assert.Equal(3, errors.Count);
        Assert.Contains("Search again", errors[2]);
    }

    [Fact]
    public void Download_through_an_unusable_session_fails_as_a_result()
    {
        List<string> errors = [];
        // The update is found, but the unusable session makes the download fail as a result with
        // one logged error, not an exception.
        UpdateOperationResult result = new DownloadUpdates().Download(new Dictionary<string, object> { ["a"] = new FakeUpdate() }, ["a"], NoSession, errors);
        Assert.False(result.Success);
        Assert.StartsWith("Download failed: ", result.Result);
        Assert.Single(errors);
    }

    [Fact]
    public void Hide_changes_each_found_update_and_counts_the_failures()
    {
        FakeUpdate update = new();
        FakeUpdate locked = new() { Title = "KB2", Locked = true };
        UpdateOperationResult result = new UpdateVisibilityController().SetHidden(
            new Dictionary<string, object> { ["a"] = update, ["b"] = locked }, ["a", "b", "gone"], true);
        Assert.True(update.IsHidden);
        Assert.False(result.Success);
        Assert.Contains("Hid 1 update(s); 2 could not be changed.", result.Result);
        Assert.Contains("KB2 failed: locked", result.Result);
        Assert.Contains("gone is no longer available", result.Result);
    }

    [Fact]
    public void Unhide_shows_the_update_again()
    {
        FakeUpdate update = new() { IsHidden = true };
        UpdateOperationResult result = new UpdateVisibilityController().SetHidden(new Dictionary<string, object> { ["a"] = update }, ["a"], false);
        Assert.True(result.Success);
        Assert.False(update.IsHidden);
        Assert.StartsWith("Unhid 1 update(s).", result.Result);
    }

    [Fact]
    public void Batch_summary_lists_failed_updates_and_the_restart()
    {
        UpdateOperationResult failed = UpdateBatch.Summarize("Install", 3, 0, true,
            [new("KB1", 2, 0), new("KB2", 4, unchecked((int)0x80070005))], 0);
        Assert.False(failed.Success);
        Assert.Equal(string.Join(Environment.NewLine,
            "Install: Succeeded with errors.",
            "KB2: Failed (0x80070005: Access denied. Run SysDiag as administrator.)",
            "Restart the computer to finish."), failed.Result);

        // One update no longer in the search result makes the batch unsuccessful even though the
        // download itself succeeded.
        UpdateOperationResult succeeded = UpdateBatch.Summarize("Download", 2, 0, false, [new("KB1", 2, 0)], 1);
        Assert.False(succeeded.Success);
        Assert.StartsWith("Download succeeded for 1 update(s).", succeeded.Result);
        Assert.EndsWith("1 selected update(s) are no longer in the last search result. Search again.", succeeded.Result);
    }

    [Theory]
    [InlineData(true, false, false, UpdateListKind.Installed)]
    [InlineData(false, true, true, UpdateListKind.Hidden)]
    [InlineData(false, false, true, UpdateListKind.Optional)]
    [InlineData(false, false, false, UpdateListKind.Available)]
    public void Update_list_prefers_installed_then_hidden_then_optional(bool installed, bool hidden, bool optional, UpdateListKind expected)
    {
        // Installed wins over hidden, and hidden over optional. Everything else is available.
        Assert.Equal(expected, Item(installed: installed, hidden: hidden, optional: optional).List);
    }

    [Fact]
    public void State_line_counts_available_downloaded_and_optional_updates()
    {
        Assert.Equal("No updates available.", WindowsUpdateInfo.DescribeState([Item(installed: true)]));
        // Installed and hidden updates are not counted. Optional ones are counted apart, and
        // downloaded ones count within the available ones.
        Assert.Equal("2 updates available, 1 downloaded; 1 optional.",
            WindowsUpdateInfo.DescribeState([Item(downloaded: true), Item(), Item(optional: true), Item(hidden: true)]));
        // Empty categories are skipped when the summary is joined.
        Assert.Equal("KB5031356 · Security Updates", UpdateItem.BuildSummary(["KB5031356"], ["", "Security Updates"]));
    }

    [Fact]
    public void Overview_counts_only_the_available_updates()
    {
        // Null means no scan has run, which differs from an empty result.
        Assert.Equal(("-", "Not scanned yet: open Updates to check."), WindowsUpdateInfo.DescribeOverview(null));
        Assert.Equal("1", WindowsUpdateInfo.DescribeOverview(
            [Item(), Item(optional: true), Item(hidden: true), Item(installed: true), Item(installed: true), Item(installed: true)]).Count);
    }

    [Fact]
    public void History_severity_follows_the_agent_result_code()
    {
        Assert.Equal(["Critical", "Warning", "Healthy"], new[] { 5, 3, 2 }.Select(code => UpdateHistoryReader.ResultSeverity(UpdateOperationResult.ResultCodeText(code))));
        Assert.Equal("Uninstallation", UpdateHistoryReader.OperationText(2));
    }

    [Fact]
    public void Restart_delay_must_lie_between_now_and_ten_years()
    {
        DateTime now = new(2024, 5, 1, 12, 0, 0);
        // The delay is in seconds. A time in the past or more than ten years ahead gives null, and
        // scheduling such a time returns a failed result.
        Assert.Equal(3600, UpdateRestartController.RestartDelaySeconds(now, now.AddHours(1)));
        Assert.Null(UpdateRestartController.RestartDelaySeconds(now, now.AddMinutes(-1)));
        Assert.Null(UpdateRestartController.RestartDelaySeconds(now, now.AddYears(11)));
        Assert.StartsWith("Schedule restart: ", new UpdateRestartController().ScheduleRestart(DateTime.Now.AddDays(-1)).Result);
    }

    [Fact]
    public void Shutdown_exit_codes_become_results()
    {
        Assert.True(UpdateRestartController.FromExitCode("Cancel restart", "Cancelled.", 0, "").Success);
        // Exit code 1116 gets its own message. Other codes show the code and the trimmed error
        // output.
        Assert.Equal("Cancel restart: No restart is scheduled.", UpdateRestartController.FromExitCode("Cancel restart", "Cancelled.", 1116, "").Result);
        Assert.Equal("Restart: shutdown.exe exited with 5. Access is denied.", UpdateRestartController.FromExitCode("Restart", "", 5, "Access is denied.\r\n").Result);
    }

    [Fact]
    public void Service_health_follows_state_and_importance()
    {
        // A running service is healthy, a required one that is disabled is critical, and an
        // unavailable recommended one is a warning. A required manual service that is stopped
        // counts as idle.
        Assert.Equal("Healthy", UpdateServices.Health(new("bits", "BITS", "Required", "", "Manual", "Running")));
        Assert.Equal("Critical", UpdateServices.Health(new("bits", "BITS", "Required", "", "Disabled", "Stopped")));
        Assert.Equal("Warning", UpdateServices.Health(new("DoSvc", "DO", "Recommended", "", "Unknown", "Unavailable")));
        Assert.Equal("Idle", UpdateServices.Health(new("wuauserv", "WU", "Required", "", "Manual", "Stopped")));
    }

    [Fact]
    public void Cache_folder_is_renamed_to_its_timestamped_backup()
    {
        // The backup suffix is the given time formatted as yyyyMMddHHmmss.
        string folder = Directory.CreateTempSubdirectory().FullName;
        DateTime now = new(2024, 5, 1, 13, 45, 10);
        (bool renamed, string message) = UpdateComponentRepair.RenameFolder(folder, now);
        Assert.True(renamed, message);
        Assert.True(Directory.Exists(folder + ".bak-20240501134510"));
        // Once the folder is gone a second call still reports success, so repeating the repair
        // does not fail.
        Assert.True(UpdateComponentRepair.RenameFolder(folder, now).Renamed);
        Directory.Delete(folder + ".bak-20240501134510");
    }

    [Fact]
    public void Sources_summary_finds_microsoft_update_by_its_service_id()
    {
        // Microsoft Update is recognised by its service id, not its name; the summary counts all
        // registered services.
        UpdateSourceStatus windowsUpdate = new("Windows Update", "9482f4b4-e343-43b6-b170-9a65bc822c77", true, false, true);
        Assert.Equal("Microsoft Update is on; 2 update service(s) registered.",
            UpdateSourceManager.Summarize([windowsUpdate, new("Microsoft Update", "7971F918-A847-4430-9279-4A52D1EFE18D", false, false, true)]));
        Assert.Equal("Microsoft Update is off; 1 update service(s) registered.", UpdateSourceManager.Summarize([windowsUpdate]));
    }

    [Fact]
    public void Issue_catalog_and_result_text_explain_error_codes()
    {
        // Code 0 adds nothing. A code not in the catalog adds only its hex form in parentheses.
        Assert.Equal("", UpdateIssueCatalog.Explain(0));
        Assert.Equal(" (0x8024FFFF)", UpdateIssueCatalog.Explain(unchecked((int)0x8024FFFF)));
        // The message comes first, then the restart line, then the error code with its
        // explanation.
        Assert.Equal(string.Join(Environment.NewLine, "Install failed.", "Restart the computer to finish.", "Error code 0x80072EE2: The connection to the update server timed out."),
            ComponentStatusText.FormatOperationResult(new UpdateOperationResult(false, "Install failed.", true, unchecked((int)0x80072EE2), 4)));
    }

    /// <summary>
    /// Builds a zero-size software update with only the list flags set.
    /// </summary>
    private static UpdateItem Item(bool installed = false, bool hidden = false, bool optional = false, bool downloaded = false) =>
        new("id", "Title", "", "", "Software", 0, downloaded, optional, hidden, installed, false, "", "");
}
