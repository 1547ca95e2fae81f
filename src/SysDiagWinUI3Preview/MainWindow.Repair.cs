/*
 * Shows readiness cards from a RepairCenterInfo, keeps the action catalogue in repairActionRows
 * and filters it into the list, and runs an action after a confirmation. ApplyRepairStatus fills
 * the cards and rebuilds repairActionRows, then reapplies the filters; filter changes reapply them
 * to the stored rows. RepairActionButton_Click looks up the action by the clicked element's Tag,
 * confirms it and runs it through RepairActionRunner. It passes the result to ShowRepairResult,
 * which writes both the result panel and the last-result card.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using SystemServices.Repair;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The Repair page: readiness cards, the action catalogue with its filters, and running an
/// action from a fixed button or a row (each button's Tag is the action id).
/// </summary>
public sealed partial class MainWindow : Window
{
    /// <summary>
    /// A flat copy of one catalogue action for binding; when run, Id is looked up again in
    /// RepairActionCatalog.
    /// </summary>
    public sealed record RepairActionRow(
        string Name,
        string Area,
        string Risk,
        string Description,
        string Details,
        string Id);

    /// <summary>
    /// The unfiltered source for every filter pass; it is replaced as a whole each time a status is
    /// applied.
    /// </summary>
    private List<RepairActionRow> repairActionRows = [];
    private bool hasLoadedRepair;
    private bool isLoadingRepair;

    private async void RefreshRepairStatusButton_Click(object sender, RoutedEventArgs e) => await RefreshRepairPage();

    private void RepairActionFilter_Changed(object sender, object e) => ApplyRepairActionFilter();

    /// <summary>
    /// The filters can fire while the view loads, before every element is connected.
    /// </summary>
    private void ApplyRepairActionFilter()
    {
        if (RepairActionList is null || RepairSearchBox is null || RepairCategoryFilter is null || RepairRiskFilter is null)
        {
            return;
        }

        var filter = new RepairActionFilter
        {
            category = ReadFilterChoice(RepairCategoryFilter, "All categories"),
            risk = ReadFilterChoice(RepairRiskFilter, "All risks"),
            search = RepairSearchBox.Text.Trim()
        };
        // Each pass builds a new list from the stored rows, so narrowing and widening a filter
        // both work without reloading.
        RepairActionList.ItemsSource = repairActionRows.Where(filter.Matches).ToList();
    }

    /// <summary>
    /// Falls back to the given all-choice text when nothing is selected or the item's content is
    /// not a string.
    /// </summary>
    private static string ReadFilterChoice(ComboBox box, string all) => (box.SelectedItem as ComboBoxItem)?.Content as string ?? all;

    private void ApplyRepairStatus(RepairCenterInfo info)
    {
        RepairAdminStatusText.Text = info.IsAdministrator ? "Administrator" : "Standard user";
        RepairAdminStatusText.Foreground = info.IsAdministrator ? HealthyBrush : WarningBrush;
        // The restore point status is appended whether or not the process is elevated.
        RepairAdminMetaText.Text = (info.IsAdministrator ? "Repairs can run." : "Most repairs need SysDiag started as administrator.") + " " + info.RestorePointStatus;

        RepairDismStatusText.Text = info.Dism.Status;
        RepairDismStatusText.Foreground = RepairLevelBrush(info.Dism.Level);
        RepairDismMetaText.Text = info.Dism.Detail;

        // A detection error takes precedence over reasons; for example, reasons A and B give
        // "Restart pending: A, B.".
        string restart = info.PendingRestartError.Length > 0
            ? "Pending restart unknown: " + info.PendingRestartError
            : info.PendingRestartReasons.Count > 0 ? "Restart pending: " + string.Join(", ", info.PendingRestartReasons) + "." : "No restart pending.";
        RepairCbsStatusText.Text = info.Cbs.Status;
        RepairCbsStatusText.Foreground = RepairLevelBrush(info.Cbs.Level);
        RepairCbsMetaText.Text = info.Cbs.Detail + " " + restart;

        // A result stored in the status is shown in full; otherwise both panels get placeholders.
        if (info.LastResult is { } last)
        {
            ShowRepairResult(last);
        }
        else
        {
            RepairLastResultText.Text = "No repair run yet";
            RepairLastResultMetaText.Text = "Results of repairs run from this page are kept here.";
            RepairResultTitle.Text = "No repair run yet";
            RepairResultText.Text = "Pick a repair; its risk and effects are shown before anything runs.";
            RepairResultMeta.Text = "";
        }

        repairActionRows = info.Actions.Select(action => new RepairActionRow(action.Name, action.Area, action.Risk, action.Description, action.Details, action.Id)).ToList();
        // Reapplied so the current filter choices survive a refresh of the catalogue.
        ApplyRepairActionFilter();
    }

    /// <summary>
    /// Any level other than the three named ones is shown muted.
    /// </summary>
    private Brush RepairLevelBrush(RepairHealthLevel level) => level switch
    {
        RepairHealthLevel.Healthy => HealthyBrush,
        RepairHealthLevel.Warning => WarningBrush,
        RepairHealthLevel.Critical => CriticalBrush,
        _ => MutedBrush
    };

    private void ShowRepairResult(RepairRunResult result)
    {
        string title = result.ActionName + (result.Success ? " completed" : " failed");
        // Empty parts are dropped so no blank " · " pieces appear; for example, a 125-second run
        // gives "took 0:02:05".
        string meta = string.Join(" · ", new[]
        {
            $"Exit code {result.ExitCode}",
            FormatDateTime(result.Finished),
            $"took {result.Duration:h\\:mm\\:ss}",
            result.RestartRequired ? "restart required" : "",
            result.RestorePointNote,
            result.Command
        }.Where(part => part.Length > 0));
        RepairResultTitle.Text = title;
        RepairResultTitle.Foreground = result.Success ? HealthyBrush : CriticalBrush;
        // The tool's output is preferred, and the summary is used only when the output is empty.
        RepairResultText.Text = result.Output.Length > 0 ? result.Output : result.Summary;
        RepairResultMeta.Text = meta;
        RepairLastResultText.Text = title + ": " + result.Summary;
        RepairLastResultText.Foreground = result.Success ? HealthyBrush : CriticalBrush;
        RepairLastResultMetaText.Text = meta;
    }

    /// <summary>
    /// Confirms with the action's risk and effects (offering a restore point where the catalogue
    /// says so), runs it and shows its output; the page stays untouchable while it runs.
    /// </summary>
    private async void RepairActionButton_Click(object sender, RoutedEventArgs e)
    {
        // A missing Tag or an id not in the catalogue ends the click silently.
        if ((sender as FrameworkElement)?.Tag is not string id || RepairActionCatalog.Find(id) is not { } action)
        {
            return;
        }

        // The restore point choice is offered only when the action supports it, and its checked
        // state comes back in answer.Checked; High risk gets the red primary button.
        ConfirmDialogResult answer = await ShowConfirmDialogAsync(
            $"Run \"{action.Name}\"?",
            $"{action.Description}\n\nRisk: {action.Risk}\n{action.Details}",
            "Run",
            action.OffersRestorePoint ? "Create a restore point first" : null,
            action.Risk == "High");
        if (!answer.Confirmed)
        {
            return;
        }

        RepairProgress.IsActive = true;
        RepairProgress.Visibility = Visibility.Visible;
        RepairResultTitle.Text = $"Running {action.Name}...";
        RepairResultTitle.Foreground = WarningBrush;
        RepairResultText.Text = "Some repairs take several minutes; the output appears when the tool ends.";
        RepairResultMeta.Text = action.Details;
        SetPageLoading(RepairPage, "Repair", true, $"Running {action.Name}...", action.Details, AssistantPoseThinking);
        try
        {
            // Elevation is checked at run time and passed with the restore point choice to the
            // runner.
            ShowRepairResult(await RepairActionRunner.RunAsync(action, answer.Checked, RepairCenterInfo.IsProcessElevated()));
        }
        catch (Exception ex)
        {
            // The meta line keeps the action details set before the run.
            RepairResultTitle.Text = action.Name + " failed";
            RepairResultText.Text = ex.Message;
            await ShowSimpleDialogAsync("Repair failed", ex.Message);
        }
        finally
        {
            RepairProgress.IsActive = false;
            RepairProgress.Visibility = Visibility.Collapsed;
            // The finally block clears the loading state with the calm pose after success or
            // failure alike.
            SetPageLoading(RepairPage, "Repair", false, "", "", AssistantPoseCalm);
        }
    }
}
