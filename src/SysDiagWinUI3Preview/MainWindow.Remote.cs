/*
 * Lets the user pick a returned ZIP through a native file dialog, inspects it off the UI thread
 * and shows each expected section's status, the missing sections and a health summary.
 * SetRemoteBusy sets the spinner, both buttons and the page loading state together, before and
 * after the inspection. ApplyRemoteBundleInspection maps each section to a RemoteBundleSectionRow,
 * colours it by status and fills the summary and health texts.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using SystemServices.Remote;
using WinRT.Interop;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// One expected section of an inspected SysDiag-remote bundle.
    /// </summary>
    public sealed record RemoteBundleSectionRow(string Name, string Status, string Detail, SolidColorBrush StatusBrush);

    /// <summary>
    /// Turns the spinner on and both buttons off while a package is built or a bundle read, and
    /// back.
    /// </summary>
    private void SetRemoteBusy(bool busy, string message)
    {
        RemoteProgress.IsActive = busy;
        RemoteProgress.Visibility = busy ? Visibility.Visible : Visibility.Collapsed;
        // Both buttons share one busy state, so neither can start while the other's work runs.
        CreateRemotePackageButton.IsEnabled = !busy;
        InspectRemoteBundleButton.IsEnabled = !busy;
        SetPageLoading(RemotePage, "Remote", busy, message, "", AssistantPoseExplain);
    }

    /// <summary>
    /// Opens a returned SysDiag-remote ZIP and shows its found, failed and missing sections and
    /// the health summary; a ZIP that cannot be read leaves the last inspection on the page.
    /// </summary>
    private async void InspectRemoteBundleButton_Click(object sender, RoutedEventArgs e)
    {
        // The filter is NUL-separated description and pattern pairs ending in a double NUL, as
        // Win32 file dialogs take it.
        string? path = NativeFileDialogs.Show(
            WindowNative.GetWindowHandle(this),
            "Inspect SysDiag-remote bundle",
            "",
            "ZIP archive (*.zip)\0*.zip\0All files (*.*)\0*.*\0\0",
            "zip",
            save: false);
        // A null path means no file was chosen; the page is left untouched.
        if (path == null)
        {
            return;
        }

        SetRemoteBusy(true, "Inspecting remote bundle...");
        try
        {
            // Inspect runs on the thread pool; the result is applied on the UI thread after the
            // await.
            ApplyRemoteBundleInspection(await Task.Run(() => RemoteBundleInspector.Inspect(path)));
            LastUpdatedText.Text = $"Remote bundle inspected {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            // Only the status and meta texts change on failure, so the section rows and health
            // panel of the previous inspection stay visible.
            RemoteBundleStatusText.Text = "Bundle could not be read";
            RemoteBundleStatusText.Foreground = CriticalBrush;
            RemoteBundleMetaText.Text = ex.Message;
            await ShowSimpleDialogAsync("Remote bundle inspection failed", ex.Message);
        }
        finally
        {
            // Runs after the error dialog closes, so the buttons come back only then.
            SetRemoteBusy(false, "");
        }
    }

    private void ApplyRemoteBundleInspection(RemoteBundleInspection inspection)
    {
        List<RemoteBundleSectionRow> rows = inspection.Sections.Select(section => new RemoteBundleSectionRow(
            section.Name,
            section.Status,
            section.Status switch
            {
                "Found" => $"{section.FileName} | {FormatBytes((ulong)Math.Max(0, section.SizeBytes))}",
                "Failed" => $"{section.FileName}: {section.Note}",
                _ => $"{section.FileName} is not in the bundle"
            },
            section.Status == "Found" ? HealthyBrush : section.Status == "Failed" ? WarningBrush : CriticalBrush)).ToList();
        int found = rows.Count(row => row.Status == "Found");
        IReadOnlyList<RemoteBundleSection> missing = inspection.Missing;

        RemoteSummaryGrid.Visibility = Visibility.Visible;
        RemoteBundleSectionList.ItemsSource = rows;
        RemoteSectionsEmptyText.Text = "None of the expected sections is in this ZIP.";
        // The empty note shows only when no section was found, even if failed or missing rows are
        // listed.
        RemoteSectionsEmptyText.Visibility = found == 0 ? Visibility.Visible : Visibility.Collapsed;
        RemoteBundleStatusText.Text = inspection.IsSysDiagRemote ? "SysDiag-remote bundle" : "Not a SysDiag-remote bundle (no SysDiag-remote manifest)";
        RemoteBundleStatusText.Foreground = inspection.IsSysDiagRemote ? HealthyBrush : WarningBrush;
        RemoteBundleMetaText.Text = $"{inspection.ComputerName} | collected {inspection.CollectedAt} | {found} of {rows.Count} sections";
        // The missing count comes from the inspection's own list, not from the rows.
        RemoteMissingText.Text = missing.Count == 0 ? "No sections missing" : $"{missing.Count} section(s) missing or failed";
        RemoteMissingText.Foreground = missing.Count == 0 ? HealthyBrush : WarningBrush;
        RemoteMissingMetaText.Text = missing.Count == 0
            ? "Every expected section was collected."
            : string.Join(", ", missing.Select(section => section.Name)) + ". An older collector or a failed step leaves sections out; create a fresh package.";
        RemoteHealthPanel.Visibility = Visibility.Visible;
        RemoteHealthTitleText.Text = inspection.Health.Title;
        RemoteHealthTitleText.Foreground = ProblemSeverityBrush(inspection.Health.Severity);
        RemoteHealthDetailsText.Text = inspection.Health.Details;
        RemoteHealthActionText.Text = inspection.Health.Action;
        RemoteSummaryText.Text = $"Inspected {Path.GetFileName(inspection.FilePath)}.";
    }
}
