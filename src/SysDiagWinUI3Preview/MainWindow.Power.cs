/*
 * Fills the Power page from one PowerDiagnosticsInfo scan, toggles Fast Startup and hibernation,
 * and writes a battery report. ApplyPowerDiagnostics stores the scan in latestPowerDiagnostics.
 * The toggle handlers read their current state from it, and UpdatePowerActionButtons reads it for
 * enablement and button text. Each toggle asks for confirmation and then goes through
 * RunPowerActionAsync, which runs the change off the UI thread, shows the command result and calls
 * RefreshPowerPage to scan again. While isLoadingPower is true, the toggles and the battery report
 * button stay off.
 */
using System.Diagnostics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using SystemServices.Power;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Read by UpdatePowerActionButtons and by the battery report's finally block to keep actions
    /// off while a scan is in progress.
    /// </summary>
    private bool isLoadingPower;
    private bool hasLoadedPower;

    /// <summary>
    /// The last power scan; the Fast Startup and hibernate buttons act on its state.
    /// </summary>
    private PowerDiagnosticsInfo? latestPowerDiagnostics;

    private async void RefreshPowerButton_Click(object sender, RoutedEventArgs e)
    {
        await RefreshPowerPage();
    }

    /// <summary>
    /// Turns Fast Startup (HiberbootEnabled) to the opposite of the scanned state after a
    /// confirmation, reports the result and scans again.
    /// </summary>
    private async void ToggleFastStartupButton_Click(object sender, RoutedEventArgs e)
    {
        // The pattern is false both when no scan exists and when the scan could not read the
        // state, so nothing happens then.
        if (latestPowerDiagnostics?.FastStartupEnabled is not bool enabled)
        {
            return;
        }

        // The note appears only when turning Fast Startup on while hibernation is known to be off;
        // an unknown hibernation state (null) gives no note, since null == false is false.
        string note = !enabled && latestPowerDiagnostics.HibernateEnabled == false
            ? " Fast Startup also needs hibernation, which is off."
            : "";
        ConfirmDialogResult confirm = await ShowConfirmDialogAsync(
            enabled ? "Turn off Fast Startup" : "Turn on Fast Startup",
            (enabled
                ? "Shut down will then close the Windows session fully, so drivers and updates start fresh."
                : "Shut down will then hibernate the Windows kernel session for a quicker start.") + note + " Administrator rights are needed.",
            enabled ? "Turn off" : "Turn on");
        if (!confirm.Confirmed)
        {
            return;
        }

        // The lambda captures the opposite of the scanned state; for example, scanned true calls
        // SetFastStartup(false).
        await RunPowerActionAsync("Fast Startup", () => PowerActions.SetFastStartup(!enabled));
    }

    /// <summary>
    /// Runs powercfg /hibernate with the opposite of the scanned state after a confirmation,
    /// reports the result and scans again.
    /// </summary>
    private async void ToggleHibernateButton_Click(object sender, RoutedEventArgs e)
    {
        // Same guard as Fast Startup: no scan or an unknown hibernation state ends the click.
        if (latestPowerDiagnostics?.HibernateEnabled is not bool enabled)
        {
            return;
        }

        ConfirmDialogResult confirm = await ShowConfirmDialogAsync(
            enabled ? "Turn off hibernation" : "Turn on hibernation",
            enabled
                ? "This deletes hiberfil.sys and also turns off Fast Startup. Administrator rights are needed."
                : "This creates hiberfil.sys (a share of the RAM size) on the system drive. Administrator rights are needed.",
            enabled ? "Turn off" : "Turn on");
        if (!confirm.Confirmed)
        {
            return;
        }

        // For example, scanned false calls SetHibernate(true), which the message says creates
        // hiberfil.sys.
        await RunPowerActionAsync("Hibernation", () => PowerActions.SetHibernate(!enabled));
    }

    /// <summary>
    /// Writes the powercfg battery report to the Documents folder and opens it in the default
    /// browser; a failure shows the command output.
    /// </summary>
    private async void BatteryReportButton_Click(object sender, RoutedEventArgs e)
    {
        BatteryReportButton.IsEnabled = false;
        PowerProgress.IsActive = true;
        PowerProgress.Visibility = Visibility.Visible;
        try
        {
            // GetFolderPath yields an empty string when the folder is unavailable; the temp folder
            // is used then.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The second-resolution timestamp gives each report made in a different second its own
            // file.
            string path = Path.Combine(folder.Length > 0 ? folder : Path.GetTempPath(), $"battery-report-{DateTime.Now:yyyyMMdd-HHmmss}.html");
            CommandResult result = await Task.Run(() => PowerActions.CreateBatteryReport(path));
            // Returning here still runs the finally block, so the spinner and button are restored
            // after the dialog closes.
            if (result.ExitCode != 0)
            {
                await ShowSimpleDialogAsync("Battery report failed", result.Output);
                return;
            }

            PowerWarningText.Text = $"Battery report saved to {path}";
            // Shell execute opens the HTML with its associated handler; the returned Process may
            // be null and is disposed at once, without waiting.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
        }
        catch (Exception ex)
        {
            await ShowSimpleDialogAsync("Battery report failed", ex.Message);
        }
        finally
        {
            PowerProgress.IsActive = false;
            PowerProgress.Visibility = Visibility.Collapsed;
            // The button stays off if a scan started meanwhile.
            BatteryReportButton.IsEnabled = !isLoadingPower;
        }
    }

    /// <summary>
    /// Runs one power change off the UI thread with the action buttons off, shows its result in a
    /// dialog and then scans the page again.
    /// </summary>
    private async Task RunPowerActionAsync(string title, Func<CommandResult> action)
    {
        // Both toggles go off before the change, so a second click cannot queue another change
        // while this one is pending.
        ToggleFastStartupButton.IsEnabled = false;
        ToggleHibernateButton.IsEnabled = false;
        CommandResult result = await Task.Run(action);
        await ShowSimpleDialogAsync(
            result.ExitCode == 0 ? $"{title} changed" : $"{title} not changed",
            string.IsNullOrWhiteSpace(result.Output) ? $"powercfg exit code {result.ExitCode}." : result.Output);
        // The page is scanned again instead of assuming the change worked, so cards and button
        // texts show the real new state.
        await RefreshPowerPage();
    }

    /// <summary>
    /// Fills every element of the Power page from one scan.
    /// </summary>
    private void ApplyPowerDiagnostics(PowerDiagnosticsInfo info)
    {
        // Stored first, so the toggle handlers act on exactly the state this fill shows.
        latestPowerDiagnostics = info;

        PowerPlanText.Text = info.ActivePlan.Name;
        // The plan GUID is shown only when the query exited with 0; otherwise the meta line names
        // the failed command.
        PowerPlanMetaText.Text = info.ActivePlan.ExitCode == 0 ? info.ActivePlan.Guid : "powercfg /getactivescheme failed";

        if (info.Batteries.Count == 0)
        {
            PowerBatteryText.Text = "No battery";
            PowerBatteryMetaText.Text = "No battery reported by Win32_Battery.";
        }
        else
        {
            PowerBatteryInfo first = info.Batteries[0];
            // The card uses only the first battery; health appears only when known, with no
            // decimals, so 87.6 becomes "health 88 %".
            PowerBatteryText.Text = $"{first.ChargePercent} %" + (first.HealthPercent is double health ? $", health {health:0} %" : "");
            PowerBatteryMetaText.Text = $"{info.Batteries.Count} battery(ies) · {first.BatteryStatus} · {first.Chemistry}";
        }

        PowerSleepText.Text = info.SleepStates.Summary;
        PowerSleepMetaText.Text = $"Modern Standby: {FormatYesNo(info.SleepStates.SupportsModernStandby)} · S3: {FormatYesNo(info.SleepStates.SupportsS3)} · Hybrid sleep: {FormatYesNo(info.SleepStates.SupportsHybridSleep)}";

        PowerWakeTimerText.Text = info.WakeTimers.Count == 0 ? "None" : $"{info.WakeTimers.Count} active";
        // With several timers, the meta line shows only the first timer's detail; the count is on
        // the card.
        PowerWakeTimerMetaText.Text = info.WakeTimers.Count == 0 ? "No wake timer is armed." : info.WakeTimers[0].Detail;

        // A request-reading error takes precedence over the blocker count, and the meta line shows
        // the error text.
        PowerBlockerText.Text = info.Requests.Error is not null ? "Unavailable" : info.Requests.Blockers.Count == 0 ? "None" : $"{info.Requests.Blockers.Count} request(s)";
        PowerBlockerMetaText.Text = info.Requests.Error ?? (info.Requests.Blockers.Count == 0
            ? "Nothing keeps the PC or display awake."
            : string.Join(", ", info.Requests.Blockers.Select(blocker => blocker.Category).Distinct()));

        PowerLastWakeText.Text = info.LastWake;
        PowerFastStartupText.Text = $"Fast Startup: {FormatPowerState(info.FastStartupEnabled)} · Hibernate: {FormatPowerState(info.HibernateEnabled)}";

        // Severities are matched as exact strings; other values count only in the total. For
        // example, 1 Critical, 2 Warning and 1 Info give "4 finding(s): 1 critical, 2 warning(s)"
        // and "Needs attention".
        int critical = info.Findings.Count(finding => finding.Severity == "Critical");
        int warnings = info.Findings.Count(finding => finding.Severity == "Warning");
        PowerOverallText.Text = critical > 0 ? "Needs attention" : warnings > 0 ? "Check warnings" : "Healthy";
        PowerOverallText.Foreground = critical > 0 ? CriticalBrush : warnings > 0 ? WarningBrush : HealthyBrush;
        PowerFindingCountText.Text = $"{info.Findings.Count} finding(s): {critical} critical, {warnings} warning(s)";
        PowerWarningText.Text = info.Warnings.Count == 0 ? "" : string.Join(Environment.NewLine, info.Warnings);

        PowerBatteryList.ItemsSource = info.Batteries.Select(battery =>
        {
            string severity = PowerDiagnosticsInfo.BatteryHealthSeverity(battery.HealthPercent);
            return new PowerBatteryRow(
                battery.Name,
                $"{battery.ChargePercent} % · {battery.BatteryStatus}" + (battery.EstimatedRuntimeMinutes > 0 ? $" · {battery.EstimatedRuntimeMinutes} min left" : ""),
                battery.HealthPercent is double health ? $"Health {health:0} % ({battery.FullChargeCapacity:N0} of {battery.DesignCapacity:N0} mWh)" : "Health unknown",
                $"{battery.Chemistry} · {battery.WmiStatus} · {battery.DeviceId}",
                ProblemSeverityBrush(severity));
        }).ToList();
        PowerBlockerList.ItemsSource = info.Requests.Blockers
            .Select(blocker => new PowerBlockerRow(blocker.Category, blocker.Detail, blocker.Category is "DISPLAY" or "SYSTEM" or "AWAYMODE" ? WarningBrush : MutedBrush))
            .ToList();
        PowerWakeTimerList.ItemsSource = info.WakeTimers
            .Select(timer => new PowerWakeTimerRow("Info", timer.Detail, MutedBrush))
            .ToList();
        PowerEventList.ItemsSource = info.Events
            .Select(powerEvent => new PowerEventRow(
                FormatDateTime(powerEvent.Time),
                powerEvent.EventId.ToString(System.Globalization.CultureInfo.InvariantCulture),
                powerEvent.Provider,
                powerEvent.Title,
                powerEvent.Detail,
                ProblemSeverityBrush(powerEvent.Severity)))
            .ToList();
        PowerFindingList.ItemsSource = info.Findings
            .Select(finding => new PowerFindingRow(finding.Area, finding.Severity, finding.Title, finding.Detail, finding.Recommendation, ProblemSeverityBrush(finding.Severity)))
            .ToList();

        // Deliberately not awaited, so filling the page returns without waiting for the battery
        // action check.
        _ = RefreshBatteryUrgentActionStateAsync();
    }

    /// <summary>
    /// The toggle buttons work only when no scan runs and their state is known; their text names
    /// the change they make.
    /// </summary>
    private void UpdatePowerActionButtons()
    {
        bool? fastStartup = latestPowerDiagnostics?.FastStartupEnabled;
        bool? hibernate = latestPowerDiagnostics?.HibernateEnabled;
        // A toggle works only when no scan runs and its state is known.
        ToggleFastStartupButton.IsEnabled = !isLoadingPower && fastStartup.HasValue;
        ToggleHibernateButton.IsEnabled = !isLoadingPower && hibernate.HasValue;
        // An unknown state shows "Turn on" text, but the button is disabled then.
        ToggleFastStartupButtonText.Text = fastStartup == true ? "Turn off Fast Startup" : "Turn on Fast Startup";
        ToggleHibernateButtonText.Text = hibernate == true ? "Turn off hibernation" : "Turn on hibernation";
    }

    /// <summary>
    /// Maps a nullable state to On, Off or Unknown for the summary line.
    /// </summary>
    private static string FormatPowerState(bool? enabled) => enabled switch
    {
        true => "On",
        false => "Off",
        null => "Unknown"
    };
}
