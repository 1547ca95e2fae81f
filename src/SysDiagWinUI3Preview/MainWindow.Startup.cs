/*
 * Fills the Startup page from a StartupAutostartInfo scan and drives its entry actions.
 * ApplyStartupAutostart turns each entry into a display row through CreateStartupEntryRow.
 * UpdateStartupActionButtons enables or disables the action buttons from the current selection and
 * the loading and editing flags. The click handlers then read the selected row again before they
 * act, to enable, disable, copy the command or open the file's folder in Explorer.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using SystemServices.Startup;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Read by UpdateStartupActionButtons; while it is true, every entry action button stays
    /// disabled.
    /// </summary>
    private bool isLoadingStartup;
    private bool isEditingStartup;
    private bool hasLoadedStartup;

    /// <summary>
    /// Fills the Startup page: summary counts, both lists (broken entries first, then by category and
    /// name), the tab headers with their counts, and the scan warnings.
    /// </summary>
    private void ApplyStartupAutostart(StartupAutostartInfo info)
    {
        // OrderByDescending on a bool puts true first, so broken entries lead the list.
        StartupEntryList.ItemsSource = info.Entries
            .OrderByDescending(entry => entry.Broken)
            .ThenBy(entry => entry.Category)
            .ThenBy(entry => entry.Name, StringComparer.OrdinalIgnoreCase)
            .Select(CreateStartupEntryRow)
            .ToList();
        StartupFindingList.ItemsSource = info.Findings
            .Select(finding => new StartupFindingRow(finding.Severity, finding.Title, finding.Detail, finding.Recommendation, finding.Evidence, ProblemSeverityBrush(finding.Severity)))
            .ToList();
        StartupFindingsTab.Header = $"Findings ({info.Findings.Count})";
        StartupEntriesTab.Header = $"Entries ({info.Entries.Count})";

        StartupOverallText.Text = $"{info.OverallStatus}: {info.Entries.Count} startup entries";
        // The "Needs attention" status has no brush of its own, so it is coloured as "Warning";
        // any other status goes to ProblemSeverityBrush as it is.
        StartupOverallText.Foreground = ProblemSeverityBrush(info.OverallStatus == "Needs attention" ? "Warning" : info.OverallStatus);
        StartupWarningText.Text = info.Warnings.Count == 0
            ? "All startup locations were read."
            : "Some locations could not be read: " + string.Join("; ", info.Warnings);
        StartupBrokenText.Text = $"{info.BrokenCount} broken";
        StartupHighImpactText.Text = $"{info.HighImpactCount} high impact";
        StartupDisabledText.Text = $"{info.DisabledCount} disabled";
        StartupEnabledText.Text = $"{info.EnabledCount} enabled";
    }

    private StartupEntryRow CreateStartupEntryRow(StartupEntryInfo entry)
    {
        // Broken wins over Enabled, so a broken entry that is also enabled shows as "Broken".
        string state = entry.Broken ? "Broken" : entry.Enabled ? "Enabled" : "Disabled";
        // Entries that cannot be toggled here get a hint. Services and boot drivers point to the
        // Services page, and every other untoggleable category is described as run-once.
        string actionHint = entry.CanToggle ? (entry.Enabled ? "Can be disabled here" : "Can be enabled here")
            : entry.Category is "Service" or "Boot driver" ? "Change on the Services page"
            : "Runs once; not switched here";
        // The last three brushes colour the state (broken, enabled, otherwise muted), the impact
        // ("High" only gets the warning brush) and the toggle ability.
        return new StartupEntryRow(
            entry,
            entry.Source,
            entry.Name,
            state,
            entry.Impact,
            entry.Publisher.Length > 0 ? entry.Publisher : "Unknown publisher",
            entry.Location,
            entry.Detail,
            entry.Command,
            entry.ExecutablePath,
            entry.CanToggle,
            entry.FileExists,
            actionHint,
            entry.Broken ? CriticalBrush : entry.Enabled ? HealthyBrush : MutedBrush,
            entry.Impact == "High" ? WarningBrush : MutedBrush,
            entry.CanToggle ? HealthyBrush : MutedBrush);
    }

    /// <summary>
    /// All off while the page loads or an edit runs. Enable only for a disabled entry that can be
    /// switched, Disable only for an enabled one, Copy when there is a command, Open when the file
    /// exists.
    /// </summary>
    private void UpdateStartupActionButtons()
    {
        bool idle = !isLoadingStartup && !isEditingStartup;
        StartupEntryRow? row = StartupEntryList.SelectedItem as StartupEntryRow;
        // A null selection fails the property pattern, so with no row selected both toggle buttons
        // end up disabled.
        EnableStartupEntryButton.IsEnabled = idle && row is { CanToggle: true, Entry.Enabled: false };
        DisableStartupEntryButton.IsEnabled = idle && row is { CanToggle: true, Entry.Enabled: true };
        CopyStartupCommandButton.IsEnabled = idle && row is not null && row.Command.Length > 0;
        OpenStartupFileButton.IsEnabled = idle && row is { CanOpenFile: true };
    }

    /// <summary>
    /// async void handler, so it only awaits LoadStartupAsync and adds no logic of its own.
    /// </summary>
    private async void RefreshStartupButton_Click(object sender, RoutedEventArgs e) => await LoadStartupAsync();

    private void StartupEntryList_SelectionChanged(object sender, SelectionChangedEventArgs e) => UpdateStartupActionButtons();

    private async void EnableStartupEntryButton_Click(object sender, RoutedEventArgs e) => await SetSelectedStartupEntryEnabledAsync(true);

    private async void DisableStartupEntryButton_Click(object sender, RoutedEventArgs e) => await SetSelectedStartupEntryEnabledAsync(false);

    private void CopyStartupCommandButton_Click(object sender, RoutedEventArgs e)
    {
        // The selection is checked again at click time, so an empty command is never copied even
        // if the button state is stale.
        if (StartupEntryList.SelectedItem is StartupEntryRow { Command.Length: > 0 } row)
            CopyTextToClipboard(row.Command);
    }

    /// <summary>
    /// Opens Explorer on the entry's folder with its file selected.
    /// </summary>
    private async void OpenStartupFileButton_Click(object sender, RoutedEventArgs e)
    {
        if (StartupEntryList.SelectedItem is not StartupEntryRow { CanOpenFile: true } row)
            return;

        try
        {
            // The path is wrapped in quotes so that Explorer's /select switch takes paths with
            // spaces as one argument.
            Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{row.ExecutablePath}\"") { UseShellExecute = false });
        }
        catch (Exception ex)
        {
            // Any launch failure is shown in a dialog instead of escaping this async void handler.
            await ShowSimpleDialogAsync("Could not open the file location", ex.Message);
        }
    }
}
