/*
 * Covers the repair center. This includes the status cards read from the machine, and the runner
 * that starts a catalogue action, judges its output and saves it as the last result. It also
 * covers output cleaning for console tools, health parsing of DISM output and CBS log lines, and
 * the XAML page whose buttons and filters must agree with the action catalogue. ViewPage and
 * FilterEntries load MainWindow.xaml from the source tree and are reused by the security tests.
 */
using System.Xml.Linq;
using SysDiagWinUI3Preview;
using SystemServices.Repair;

namespace SysDiag.Tests;

public class RepairTests
{
    /// <summary>
    /// The file name is one that cannot be started. The exit-code theory reuses this action through
    /// `with` to swap in real tool names without running anything.
    /// </summary>
    private static readonly RepairAction MissingTool = new("test", "Test tool", "Storage", "Low", "", "sysdiag-missing-tool.exe", "/x", true, false, false, false);

    [Fact]
    public void Status_reads_every_card_and_checks_the_component_store_only_when_elevated()
    {
        // Constructing RepairCenterInfo reads the cards from the current machine, so only
        // machine-independent parts are asserted.
        var info = new RepairCenterInfo();

        Assert.NotEmpty(info.Cbs.Status);
        // Unelevated, the DISM card must say "Needs administrator". Elevated runs assert nothing
        // more, since the real store state decides the card then.
        if (!info.IsAdministrator)
        {
            Assert.Equal("Needs administrator", info.Dism.Status);
        }
    }

    [Fact]
    public async Task An_action_needing_elevation_does_not_run_without_it_and_saves_nothing()
    {
        // A unique result-store path keeps tests from reading each other's saved results.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        // With isAdministrator false, the sfc action is refused before any process starts. Load
        // returning null shows nothing was written.
        RepairRunResult result = await RepairActionRunner.RunAsync(RepairActionCatalog.Find("sfc")!, false, isAdministrator: false, path);

        Assert.False(result.Success);
        Assert.Contains("administrator", result.Summary);
        Assert.Null(RepairResultStore.Load(path));
    }

    [Fact]
    public async Task A_tool_that_cannot_start_fails_with_its_reason_and_becomes_the_last_result()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        // Elevated, the runner does try to start the missing executable. The failure comes back as
        // a result with exit code -1 rather than an exception, and that result is saved.
        RepairRunResult result = await RepairActionRunner.RunAsync(MissingTool, false, isAdministrator: true, path);

        Assert.False(result.Success);
        Assert.Equal(-1, result.ExitCode);
        // Command is the file name and arguments joined by one space.
        Assert.Equal("sysdiag-missing-tool.exe /x", result.Command);
        // The loaded result equals the returned one, so every field survives the save and load.
        Assert.Equal(result, RepairResultStore.Load(path));
        File.Delete(path);
    }

    /// <summary>
    /// Exit code alone doesn't decide. sfc exits 0 in both sfc rows and the message picks the
    /// outcome. DISM 3010 is success that needs a restart. chkdsk 1 counts as success and 3 as
    /// failure.
    /// </summary>
    [Theory]
    [InlineData("sfc.exe", 0, "Windows Resource Protection did not find any integrity violations.", true, false)]
    [InlineData("sfc.exe", 0, "Windows Resource Protection found corrupt files but was unable to fix some of them.", false, false)]
    [InlineData("DISM.exe", 3010, "The operation completed successfully.", true, true)]
    [InlineData("chkdsk.exe", 1, "Windows has made corrections to the file system.", true, false)]
    [InlineData("chkdsk.exe", 3, "Errors found.", false, false)]
    public void Exit_code_and_output_decide_success_and_restart(string tool, int exitCode, string output, bool success, bool restart)
    {
        // Interpret is called directly with a made-up ToolRunResult, so no process starts.
        RepairRunResult result = RepairActionRunner.Interpret(MissingTool with { FileName = tool }, new ToolRunResult(exitCode, output, tool), "", DateTime.Now, DateTime.Now);

        Assert.Equal(success, result.Success);
        Assert.Equal(restart, result.RestartRequired);
    }

    [Fact]
    public void Summary_is_the_last_line_naming_an_outcome()
    {
        // The last line only points at CBS.log, so Summarize picks the earlier line that states
        // the outcome.
        string output = "Beginning verification phase.\nWindows Resource Protection found corrupt files and successfully repaired them.\nFor online repairs, details are in CBS.log";

        Assert.Equal("Windows Resource Protection found corrupt files and successfully repaired them.", RepairActionRunner.Summarize(output));
        // Text with no outcome line is returned as it stands, and empty output gets a fixed
        // message.
        Assert.Equal("just text", RepairActionRunner.Summarize("just text"));
        Assert.Equal("The tool printed nothing.", RepairActionRunner.Summarize(""));
    }

    [Fact]
    public void Output_loses_utf16_nuls_blank_lines_and_progress_states()
    {
        // NULs between characters are removed, the blank line is dropped, and of the CR-separated
        // progress redraws only the last survives. Replace normalises Environment.NewLine so the
        // comparison holds on any OS.
        Assert.Equal("OK\r\n[=====100%=====]", ToolProcess.CleanOutput("O\0K\0\r\n\r\n[==10%  ]\r[=====100%=====]\r\n").Replace(Environment.NewLine, "\r\n"));
    }

    [Fact]
    public void A_tool_run_keeps_only_the_last_progress_state_of_its_output()
    {
        // A CR-only progress redraw followed by CRLF lines, printed through a real process, shows
        // that Run applies the same cleaning as CleanOutput.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "[==10%  ]\r[=====100%=====]\r\nDone\r\n");

        // cmd's type on Windows and cat elsewhere, so the check runs on both.
        ToolRunResult run = OperatingSystem.IsWindows() ? ToolProcess.Run("cmd.exe", $"/c type \"{path}\"") : ToolProcess.Run("cat", path);

        // The file is deleted before asserting, so a failed assertion does not leave it behind.
        File.Delete(path);
        Assert.Equal("[=====100%=====]" + Environment.NewLine + "Done", run.Output);
    }

    /// <summary>
    /// Exit code 740 with an elevation message gives Unknown instead of a health level. In the
    /// other rows the exit code is 0 and the text alone decides.
    /// </summary>
    [Theory]
    [InlineData("No component store corruption detected.\nThe operation completed successfully.", 0, RepairHealthLevel.Healthy)]
    [InlineData("The component store is repairable.", 0, RepairHealthLevel.Warning)]
    [InlineData("The component store cannot be repaired.", 0, RepairHealthLevel.Critical)]
    [InlineData("Error: 740\nElevated permissions are required.", 740, RepairHealthLevel.Unknown)]
    public void Dism_check_output_gives_the_component_store_health(string output, int exitCode, RepairHealthLevel level)
    {
        Assert.Equal(level, RepairCenterInfo.ParseDismHealth(new ToolRunResult(exitCode, output, "DISM.exe")).Level);
    }

    [Fact]
    public void Cbs_log_counts_the_files_sfc_could_not_repair_and_the_ones_it_did()
    {
        // A non-SR line, the start of an sfc verify, a repaired file, and a file that could not be
        // repaired.
        string[] log =
        [
            "2024-05-01 10:00:00, Info  CBS  Loaded servicing stack",
            "2024-05-01 10:01:00, Info  CSI  00000001 [SR] Verifying 100 components",
            "2024-05-01 10:02:00, Info  CSI  00000002 [SR] Repairing corrupted file \\??\\C:\\Windows\\a.dll",
            "2024-05-01 10:03:00, Info  CSI  00000003 [SR] Cannot repair member file [l:10]\"b.dll\"",
        ];

        RepairHealth health = RepairCenterInfo.ParseCbsLog(log);

        // The unrepaired file makes the log Critical. Cut before it, the repair alone gives
        // Warning. A verify with nothing after it gives Healthy, and no verify line at all gives
        // Unknown.
        Assert.Equal(RepairHealthLevel.Critical, health.Level);
        Assert.Equal("1 file(s) not repaired", health.Status);
        Assert.Equal(RepairHealthLevel.Warning, RepairCenterInfo.ParseCbsLog(log[..3]).Level);
        Assert.Equal(RepairHealthLevel.Healthy, RepairCenterInfo.ParseCbsLog(log[..2]).Level);
        Assert.Equal(RepairHealthLevel.Unknown, RepairCenterInfo.ParseCbsLog(log[..1]).Level);
    }

    [Fact]
    public void Cbs_log_counts_only_the_last_sfc_run()
    {
        string[] log =
        [
            "2024-05-01 10:01:00, Info  CSI  00000001 [SR] Verifying 100 components",
            "2024-05-01 10:03:00, Info  CSI  00000002 [SR] Cannot repair member file [l:10]\"b.dll\"",
            "2024-05-01 10:04:00, Info  CSI  00000003 [SR] Repair complete",
            "2024-05-02 09:00:00, Info  CSI  00000004 [SR] Verifying 100 components",
            "2024-05-02 09:01:00, Info  CSI  00000005 [SR] Cannot repair member file [l:10]\"c.dll\"",
            "2024-05-02 09:02:00, Info  CSI  00000006 [SR] Verifying 100 components",
            "2024-05-02 09:05:00, Info  CSI  00000007 [SR] Repair complete",
        ];

        // Without index 4, the only unrepaired file belongs to the run closed at index 2, and the
        // status is clean, so that earlier run is ignored. With index 4 back, its file counts even
        // though another Verifying line follows it.
        Assert.Equal("No corruption logged", RepairCenterInfo.ParseCbsLog(log.Where((_, index) => index != 4)).Status);
        Assert.Equal("1 file(s) not repaired", RepairCenterInfo.ParseCbsLog(log).Status);
    }

    [Fact]
    public void Every_fixed_button_names_a_catalogue_action_and_every_area_has_a_filter_entry()
    {
        XElement page = ViewPage("RepairPage");
        // Only buttons whose ConnectionId parses as an integer from 296 to 306 are collected; the
        // expected count of 11 is tied to that range.
        var tags = page.Descendants().Where(e => e.Name.LocalName == "Button" && int.TryParse(ConnectionId(e), out int id) && id is >= 296 and <= 306)
            .Select(e => (string?)e.Attribute("Tag")).ToList();
        var categories = FilterEntries(page, "RepairCategoryFilter");

        Assert.Equal(11, tags.Count);
        Assert.All(tags, tag => Assert.NotNull(RepairActionCatalog.Find(tag)));
        // Every catalogue area and risk must appear among the matching ComboBox items, so an
        // action with a new area or risk and no filter item fails here.
        Assert.All(RepairActionCatalog.Actions, action => Assert.Contains(action.Area, categories));
        Assert.All(RepairActionCatalog.Actions, action => Assert.Contains(action.Risk, FilterEntries(page, "RepairRiskFilter")));
    }

    [Fact]
    public void Action_filter_keeps_the_rows_of_the_chosen_area_and_risk_that_hold_the_search_text()
    {
        // Rows keep catalogue order, which the expected id lists below rely on.
        var rows = RepairActionCatalog.Actions.Select(action => new MainWindow.RepairActionRow(action.Name, action.Area, action.Risk, action.Description, action.Details, action.Id)).ToList();

        var byArea = new MainWindow.RepairActionFilter { category = "Component store", risk = "All risks", search = "" };
        // The search text is upper case yet matches, so the search ignores case.
        var byRiskAndText = new MainWindow.RepairActionFilter { category = "All categories", risk = "Low", search = "PNPUTIL" };

        Assert.Equal(["dism-check", "dism-scan", "dism-restore", "dism-cleanup"], rows.Where(byArea.Matches).Select(row => row.Id));
        Assert.Equal("pnp-scan", Assert.Single(rows, byRiskAndText.Matches).Id);
    }

    /// <summary>
    /// Climbs from the test output folder to the first folder holding SysDiag.sln, then loads the
    /// window XAML under src. Single requires exactly one element with that Name.
    /// </summary>
    internal static XElement ViewPage(string name)
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory.FullName, "SysDiag.sln")))
        {
            directory = directory.Parent!;
        }

        return XDocument.Load(Path.Combine(directory.FullName, "src", "SysDiagWinUI3Preview", "MainWindow.xaml")).Descendants()
            .Single(e => e.Attributes().Any(a => a.Name.LocalName == "Name" && a.Value == name));
    }

    /// <summary>
    /// Returns the Content attribute of each child of the named ComboBox, in document order.
    /// </summary>
    internal static List<string> FilterEntries(XElement page, string comboName)
        => page.Descendants().Single(e => e.Attributes().Any(a => a.Name.LocalName == "Name" && a.Value == comboName))
            .Elements().Select(item => (string)item.Attribute("Content")!).ToList();

    /// <summary>
    /// Matching on local name finds the attribute whatever namespace prefix it carries.
    /// </summary>
    private static string? ConnectionId(XElement element) => element.Attributes().FirstOrDefault(a => a.Name.LocalName == "ConnectionId")?.Value;
}
