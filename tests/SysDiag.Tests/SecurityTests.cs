/*
 * Covers security posture: the live scan, the action runner, the rules that turn a SecurityChecks
 * snapshot into findings, Security Center product-state decoding, and the security page's filters.
 * Healthy is a snapshot that yields no findings. Most tests derive from it with `with`, changing a
 * few checks so each finding can be traced to its cause.
 */
using System.Xml.Linq;
using SecurityPosture;
using SysDiagWinUI3Preview;

namespace SysDiag.Tests;

public class SecurityTests
{
    /// <summary>
    /// Baseline for the rule tests; each later test changes only some of these fields.
    /// </summary>
    private static readonly SecurityChecks Healthy = new()
    {
        SecureBoot = true,
        Tpm = new TpmState(true, true, true, "2.0, 0, 1.38"),
        BitLockerVolumes = [new BitLockerVolume("C:", "Operating system", true, "Fully encrypted")],
        Defender = new DefenderState(true, true, true, 0, DateTime.Today, "Normal"),
        FirewallProfiles = [new("Domain", true), new("Private", true), new("Public", true)],
        Uac = new UacState(true, 5, true),
        LocalAdministrators = ["PC\\Administrator", "PC\\Owner"],
        RemoteAccess = new RemoteAccessState(false, true, false),
        Shares = [],
        Smb1Enabled = false,
        Vbs = new VbsState(2, true, false),
        SmartAppControl = 1,
        PendingRestartReasons = [],
    };

    [Fact]
    public void Scan_runs_every_check_and_a_failing_check_leaves_its_reason()
    {
        // This is a live scan of the current machine. It only asserts that Tpm is null exactly
        // when an error starting "TPM: " was recorded.
        SecurityChecks checks = new SecurityPostureInfo().Checks;

        Assert.Equal(checks.Tpm is null, checks.Errors.Any(error => error.StartsWith("TPM: ")));
    }

    [Fact]
    public async Task An_action_stops_at_its_first_failing_command_and_needs_elevation_where_marked()
    {
        // Both commands name an executable that cannot start, and the action needs elevation, as
        // the refused run shows.
        var action = new SecurityAction("test", "Test", "Firewall", "Low", "", true, [new("sysdiag-missing-tool.exe", "a"), new("sysdiag-missing-tool.exe", "b")]);

        // Without elevation nothing runs, so Output stays empty.
        SecurityActionResult refused = await SecurityActionRunner.RunAsync(action, isAdministrator: false);
        SecurityActionResult failed = await SecurityActionRunner.RunAsync(action, isAdministrator: true);

        Assert.False(refused.Success);
        Assert.Equal("", refused.Output);
        Assert.False(failed.Success);
        // The first command fails with exit code -1 and its command line is in the output. The
        // second is never started.
        Assert.StartsWith("Exit code -1", failed.Summary);
        Assert.Contains("sysdiag-missing-tool.exe a", failed.Output);
        Assert.DoesNotContain("sysdiag-missing-tool.exe b", failed.Output);
    }

    [Fact]
    public void A_healthy_machine_gives_no_findings_and_unread_checks_give_none_either()
    {
        Assert.Empty(SecurityRules.Evaluate(Healthy));
        // A snapshot with only a TPM read error gives no findings, so checks that could not be
        // read are not treated as failing.
        Assert.Empty(SecurityRules.Evaluate(new SecurityChecks { Errors = ["TPM: Access denied"] }));
        Assert.Equal("No problems found", new SecurityPostureInfo(Healthy).OverallStatus);
    }

    [Fact]
    public void Exposures_are_reported_with_critical_findings_first()
    {
        // Five changes from Healthy, each expected to produce one finding.
        var checks = Healthy with
        {
            FirewallProfiles = [new("Domain", true), new("Private", true), new("Public", false)],
            RemoteAccess = new RemoteAccessState(true, false, false),
            Defender = new DefenderState(true, true, true, 10, null, "Normal"),
            PendingRestartReasons = ["Windows Update"],
            LocalAdministrators = ["a", "b", "c"],
        };

        var info = new SecurityPostureInfo(checks);

        // The two critical findings, firewall off for Public and RDP without NLA, come before the
        // three warnings.
        Assert.Equal(
            ["Firewall off for Public", "Remote Desktop is on without Network Level Authentication", "Defender signatures are 10 days old", "3 local administrators", "A restart is pending"],
            info.Findings.Select(finding => finding.Title));
        // Any critical finding makes the overall status "At risk".
        Assert.Equal((2, 3, "At risk"), (info.CriticalCount, info.WarningCount, info.OverallStatus));
    }

    [Fact]
    public void Antivirus_is_missing_only_when_neither_defender_nor_another_product_protects()
    {
        // Defender off in passive mode with no other product gives a Critical Antivirus finding.
        // Another product with both flags true clears all findings.
        var defenderOff = Healthy with { Defender = new DefenderState(false, false, true, 0, null, "Passive Mode") };

        Assert.Contains(SecurityRules.Evaluate(defenderOff), finding => finding.Severity == SecuritySeverity.Critical && finding.Area == "Antivirus");
        Assert.Empty(SecurityRules.Evaluate(defenderOff with { AntivirusProducts = [new("Other AV", true, true)] }));
    }

    [Fact]
    public void BitLocker_tells_a_suspended_drive_from_an_unencrypted_one()
    {
        // C: has protection off but is fully encrypted, so it reads as suspended. D: is a
        // decrypted fixed drive, so it is not encrypted. E: is a decrypted removable drive and
        // gives no finding.
        var checks = Healthy with
        {
            BitLockerVolumes = [new("C:", "Operating system", false, "Fully encrypted"), new("D:", "Fixed data", false, "Fully decrypted"), new("E:", "Removable data", false, "Fully decrypted")],
        };

        Assert.Equal(
            ["BitLocker protection is suspended on C:", "D: is not encrypted"],
            SecurityRules.Evaluate(checks).Select(finding => finding.Title));
    }

    [Theory]
    [InlineData(0x60100u, false, true)]
    [InlineData(0x61110u, true, false)]
    public void Security_center_product_state_decodes_to_on_and_current(uint state, bool enabled, bool upToDate)
    {
        Assert.Equal((enabled, upToDate), SecurityPostureReader.DecodeProductState(state));
    }

    [Fact]
    public void Every_action_category_and_risk_has_a_filter_entry()
    {
        // Reuses RepairTests' XAML helpers on the SecurityPage element.
        XElement page = RepairTests.ViewPage("SecurityPage");

        Assert.All(SecurityActionCatalog.Actions, action => Assert.Contains(action.Category, RepairTests.FilterEntries(page, "SecurityActionCategoryFilter")));
        Assert.All(SecurityActionCatalog.Actions, action => Assert.Contains(action.Risk, RepairTests.FilterEntries(page, "SecurityActionRiskFilter")));
    }

    [Fact]
    public void Action_filter_keeps_the_rows_of_the_chosen_category_and_risk_that_hold_the_search_text()
    {
        var rows = SecurityActionCatalog.Actions.Select(action => new MainWindow.SecurityActionRow(action.Name, action.Category, action.Risk, action.Description, action.Details, action.Id)).ToList();

        var byCategory = new MainWindow.SecurityActionFilter { category = "Remote access", risk = "All risks", search = "" };
        var byRiskAndText = new MainWindow.SecurityActionFilter { category = "All categories", risk = "Low", search = "MANAGE-BDE" };

        // "Remote access" yields exactly the two RDP actions in catalogue order. Upper-case
        // "MANAGE-BDE" finds two Low-risk BitLocker actions, so the search ignores case.
        Assert.Equal(["rdp-require-nla", "rdp-off"], rows.Where(byCategory.Matches).Select(row => row.Id));
        Assert.Equal(["bitlocker-status", "bitlocker-resume"], rows.Where(byRiskAndText.Matches).Select(row => row.Id));
    }
}
