/*
 * Renders the Security page from a SecurityPostureInfo and runs the actions it lists.
 * ApplySecurityPosture turns the checks into one-line statuses, fills the findings and BitLocker
 * lists, and rebuilds securityActionRows. The filter handler then projects those rows into the
 * action list without a rescan. An action button's id is looked up in SecurityActionCatalog,
 * confirmed with the user and run through SecurityActionRunner with the current elevation state.
 * When the action has commands, the handler ends by reloading the posture through
 * LoadSecurityAsync. hasLoadedSecurity is the flag the shell's HasLoaded reads for the "Security"
 * tag.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using SecurityPosture;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The Security page: the posture summary, findings, BitLocker volumes and the action list with
/// its filters (each row button's Tag is the action id). LoadSecurityAsync is its loader.
/// </summary>
public sealed partial class MainWindow : Window
{
    /// <summary>
    /// A display copy of one catalog action. Id must be the catalog key, because
    /// SecurityActionButton_Click hands the button's Tag to SecurityActionCatalog.Find.
    /// </summary>
    public sealed record SecurityActionRow(
        string Name,
        string Category,
        string Risk,
        string Description,
        string Details,
        string Id);

    /// <summary>
    /// SeverityBrush is chosen in ApplySecurityPosture: CriticalBrush for Critical, WarningBrush
    /// for Warning and MutedBrush for any other severity.
    /// </summary>
    public sealed record SecurityFindingRow(string Severity, string Area, string Title, string Detail, string Recommendation, Brush SeverityBrush);

    public sealed record SecurityBitLockerRow(string Drive, string VolumeType, string Protection, string Conversion);

    /// <summary>
    /// The unfiltered action list from the latest posture. Filter changes only re-project it; it is
    /// replaced only when a new posture is applied.
    /// </summary>
    private List<SecurityActionRow> securityActionRows = [];
    private bool hasLoadedSecurity;
    private bool isLoadingSecurity;

    private async void RefreshSecurityButton_Click(object sender, RoutedEventArgs e) => await LoadSecurityAsync();

    private void SecurityActionFilter_Changed(object sender, object e) => ApplySecurityActionFilter();

    /// <summary>
    /// The filters can fire while the view loads, before every element is connected.
    /// </summary>
    private void ApplySecurityActionFilter()
    {
        if (SecurityActionList is null || SecurityActionSearchBox is null || SecurityActionCategoryFilter is null || SecurityActionRiskFilter is null)
        {
            return;
        }

        // The search text is trimmed, so surrounding spaces do not narrow the result. The second
        // argument of ReadFilterChoice is each box's match-everything entry.
        var filter = new SecurityActionFilter
        {
            category = ReadFilterChoice(SecurityActionCategoryFilter, "All categories"),
            risk = ReadFilterChoice(SecurityActionRiskFilter, "All risks"),
            search = SecurityActionSearchBox.Text.Trim()
        };
        // ToList hands the ListView a fixed snapshot, and every filter change builds a new one.
        SecurityActionList.ItemsSource = securityActionRows.Where(filter.Matches).ToList();
    }

    private void ApplySecurityPosture(SecurityPostureInfo info)
    {
        SecurityChecks checks = info.Checks;
        // Notes are the findings that are neither critical nor warning. For example, 7 findings
        // with 1 critical and 2 warnings give 4 notes.
        int notes = info.Findings.Count - info.CriticalCount - info.WarningCount;
        SecurityOverallStatusText.Text = info.OverallStatus;
        // The colour follows the worst severity present: any critical finding wins, then any
        // warning, and otherwise the status shows as healthy.
        SecurityOverallStatusText.Foreground = info.CriticalCount > 0 ? CriticalBrush : info.WarningCount > 0 ? WarningBrush : HealthyBrush;
        SecurityIssueCountText.Text = $"{info.CriticalCount} critical · {info.WarningCount} warning(s) · {notes} note(s)";
        SecurityWarningText.Text = checks.Errors.Count == 0 ? "Every check ran." : "Some checks could not run: " + string.Join("; ", checks.Errors);

        // SecureBoot is a nullable bool; null means the check could not decide, so it reads
        // "Unknown" rather than "Off".
        SecuritySecureBootText.Text = "Secure Boot: " + (checks.SecureBoot switch { true => "On", false => "Off or not supported", null => "Unknown" });
        // Ready requires both Enabled and Activated. SpecVersion is comma-separated and only its
        // first entry is shown, so "2.0, 0, 1.59" gives "spec 2.0".
        SecurityTpmText.Text = "TPM: " + checks.Tpm switch
        {
            null => "Unknown",
            { Present: false } => "Not found",
            var tpm => (tpm.Enabled && tpm.Activated ? "Ready" : "Not ready") + $" (spec {tpm.SpecVersion.Split(',')[0].Trim()})"
        };
        // Arm order matters: antivirus being off is reported before the real-time protection state
        // is considered.
        SecurityDefenderText.Text = "Defender: " + checks.Defender switch
        {
            null => "Unknown",
            { AntivirusEnabled: false } => "Off",
            { RealTimeProtection: false } => "On, real-time protection off",
            _ => "On, real-time protection on"
        };
        // products is empty when the list is null or empty, so the Where on the joined parts drops
        // it.
        string products = checks.AntivirusProducts is { Count: > 0 } registered
            ? "Registered antivirus: " + string.Join(", ", registered.Select(product => product.Name + (product.Enabled ? " (on)" : " (off)")))
            : "";
        // Empty parts are filtered out, so a missing Defender reading or an absent product list
        // leaves no stray " · " separator.
        SecurityDefenderMetaText.Text = string.Join(" · ", new[]
        {
            checks.Defender is { } defender
                ? $"Signatures {defender.SignatureAgeDays} day(s) old, updated {FormatDateTime(defender.SignatureUpdated)} · tamper protection {(defender.TamperProtected ? "on" : "off")} · {defender.RunningMode}"
                : "",
            products
        }.Where(part => part.Length > 0));
        SecurityFirewallText.Text = "Firewall: " + (checks.FirewallProfiles is { } profiles
            ? string.Join(" · ", profiles.Select(profile => profile.Name + (profile.Enabled ? " on" : " off")))
            : "Unknown");
        SecurityUacText.Text = "UAC: " + checks.Uac switch { null => "Unknown", { Enabled: false } => "Off", _ => "On" };
        SecurityUacMetaText.Text = checks.Uac is { } uac
            ? SecurityRules.DescribeConsent(uac.ConsentPromptBehaviorAdmin) + (uac.SecureDesktop ? ", on the secure desktop" : ", on the normal desktop")
            : "";
        SecurityBitLockerText.Text = "BitLocker: " + checks.BitLockerVolumes switch
        {
            null => "Unknown",
            { Count: 0 } => "No encryptable volumes",
            var volumes => $"{volumes.Count(volume => volume.ProtectionOn)} of {volumes.Count} volume(s) protected"
        };
        // Unlike the other lines, each text here carries its own label instead of taking a shared
        // prefix.
        SecurityUpdateText.Text = checks.PendingRestartReasons switch
        {
            null => "Update restart: unknown",
            { Count: 0 } => "No update restart pending",
            var reasons => "Restart pending: " + string.Join(", ", reasons)
        };
        // Status 2 is shown as running with its memory integrity and Credential Guard flags, 1 as
        // enabled but not running, and any other value as Off. Smart App Control maps 1, 2 and 0,
        // and anything else reads "Not available".
        SecurityDeviceGuardText.Text = "VBS: " + checks.Vbs switch
        {
            null => "Unknown",
            { Status: 2 } vbs => $"Running · memory integrity {(vbs.MemoryIntegrity ? "on" : "off")} · Credential Guard {(vbs.CredentialGuard ? "on" : "off")}",
            { Status: 1 } => "Enabled, not running",
            _ => "Off"
        } + " · Smart App Control: " + checks.SmartAppControl switch { 1 => "On", 2 => "Evaluation", 0 => "Off", _ => "Not available" };

        SecurityFindingList.ItemsSource = info.Findings.Select(finding => new SecurityFindingRow(
            finding.Severity.ToString(), finding.Area, finding.Title, finding.Detail, finding.Recommendation,
            finding.Severity switch { SecuritySeverity.Critical => CriticalBrush, SecuritySeverity.Warning => WarningBrush, _ => MutedBrush })).ToList();
        // A null volume list is treated as empty, so the BitLocker tab still gets a count (0) and
        // an empty list.
        List<SecurityBitLockerRow> volumeRows = (checks.BitLockerVolumes ?? []).Select(volume => new SecurityBitLockerRow(
            volume.Drive, volume.VolumeType, volume.ProtectionOn ? "Protection on" : "Protection off", volume.Conversion)).ToList();
        SecurityBitLockerList.ItemsSource = volumeRows;
        // The rows are rebuilt and the filter is reapplied at once, so the current search and
        // choices carry over to the new posture.
        securityActionRows = info.Actions.Select(action => new SecurityActionRow(action.Name, action.Category, action.Risk, action.Description, action.Details, action.Id)).ToList();
        ApplySecurityActionFilter();

        // Tab headers count every item, not just the rows the action filter leaves visible.
        SecurityFindingsTab.Header = $"Findings ({info.Findings.Count})";
        SecurityBitLockerTab.Header = $"BitLocker ({volumeRows.Count})";
        SecurityActionsTab.Header = $"Actions ({securityActionRows.Count})";
        // The placeholder is set only while the result title is empty. An outcome shown by
        // SecurityActionButton_Click therefore survives the rescan that follows it.
        if (SecurityActionResultTitle.Text.Length == 0)
        {
            SecurityActionResultTitle.Text = "No action run yet";
            SecurityActionResultText.Text = "Every action shows its risk and asks before changing anything.";
            SecurityActionResultMeta.Text = "";
        }
    }

    /// <summary>
    /// Confirms with the action's risk, runs it, shows the outcome and rescans when it changed
    /// something (an action that only opens Windows Security does not).
    /// </summary>
    private async void SecurityActionButton_Click(object sender, RoutedEventArgs e)
    {
        // A sender without a string Tag, or an id the catalog does not know, is ignored without
        // any message.
        if ((sender as FrameworkElement)?.Tag is not string id || SecurityActionCatalog.Find(id) is not { } action)
        {
            return;
        }

        // Only a Risk of exactly "High" sets the last flag of the confirmation dialog.
        ConfirmDialogResult answer = await ShowConfirmDialogAsync(
            $"{action.Name}?", $"{action.Description}\n\nRisk: {action.Risk}\n{action.Details}", "Run", null, action.Risk == "High");
        if (!answer.Confirmed)
        {
            return;
        }

        SecurityProgress.IsActive = true;
        SecurityProgress.Visibility = Visibility.Visible;
        SecurityActionResultTitle.Text = $"Running {action.Name}...";
        SecurityActionResultTitle.Foreground = WarningBrush;
        SetPageLoading(SecurityPage, "Security", true, $"Running {action.Name}...", action.Details, AssistantPoseThinking);
        SecurityActionResult result;
        try
        {
            // Elevation is read at click time, so the runner gets the process's current elevation
            // state.
            result = await SecurityActionRunner.RunAsync(action, SystemServices.Repair.RepairCenterInfo.IsProcessElevated());
        }
        finally
        {
            // These lines sit in finally, so the spinner and the page overlay are cleared even
            // when RunAsync throws.
            SecurityProgress.IsActive = false;
            SecurityProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(SecurityPage, "Security", false, "", "", AssistantPoseGentle);
        }

        SecurityActionResultTitle.Text = action.Name + (result.Success ? " done" : " failed");
        SecurityActionResultTitle.Foreground = result.Success ? HealthyBrush : CriticalBrush;
        // Command output is preferred; the summary fills in when there is none.
        SecurityActionResultText.Text = result.Output.Length > 0 ? result.Output : result.Summary;
        SecurityActionResultMeta.Text = $"{result.Summary} · {FormatDateTime(result.Finished)}";
        // A non-empty Commands list is the test for "changed something". The rescan refreshes the
        // posture while the result text stays, because its title is no longer empty.
        if (action.Commands.Count > 0)
        {
            await LoadSecurityAsync();
        }
    }
}
