using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SystemServices.Reliability;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The Reliability page: the stability index, the findings, and the records filtered, then grouped
/// by category, product, source and event id, with the raw records of a group a click away.
/// </summary>
public sealed partial class MainWindow : Window
{
    private bool hasLoadedReliability;
    private bool isLoadingReliability;
    private List<ReliabilityRecordInfo> reliabilityRecords = [];
    private List<ReliabilityRecordRow> reliabilityRecordRows = [];

    /// <summary>
    /// The matching records of one group, newest first; time, severity and message are the newest
    /// one's.
    /// </summary>
    public sealed record ReliabilityRecordRow(
        DateTime? TimeGenerated,
        string Severity,
        string Category,
        string ProductName,
        string SourceName,
        string EventIdText,
        string Message,
        IReadOnlyList<ReliabilityRecordInfo> Records)
    {
        public string Heading => $"{Records.Count}× {Category}: {(ProductName.Length > 0 ? ProductName : SourceName)}";
        public string Meta => $"{Severity} · {SourceName} event {EventIdText} · latest {FormatDateTime(TimeGenerated)}";

        /// <summary>
        /// Filters the records (newest first), each as a row of its own, then groups the matching
        /// ones by category, product, source and event id, so a group counts only matching records.
        /// </summary>
        internal static List<ReliabilityRecordRow> Group(IEnumerable<ReliabilityRecordInfo> records, Func<ReliabilityRecordRow, bool> matches) => records
            .Select(record => new ReliabilityRecordRow(record.TimeGenerated, record.Severity, record.Category, record.ProductName, record.SourceName,
                record.EventIdentifier.ToString(), record.Message, [record]))
            .Where(matches)
            .GroupBy(row => (row.Category, row.ProductName, row.SourceName, row.EventIdText))
            .Select(group => group.First() with { Records = group.SelectMany(row => row.Records).ToList() })
            .ToList();
    }

    private async void RefreshReliabilityButton_Click(object sender, RoutedEventArgs e) => await RefreshReliabilityPage();

    private void ReliabilityFilter_Changed(object sender, object e) => ApplyReliabilityFilter();

    /// <summary>
    /// The filters fire while the view loads; the count text is connected after all of them.
    /// </summary>
    private void ApplyReliabilityFilter()
    {
        if (ReliabilityRecordCountText is null)
        {
            return;
        }

        int days = int.TryParse((ReliabilityDateRangeFilter.SelectedItem as ComboBoxItem)?.Tag as string, out int value) ? value : 0;
        var filter = new ReliabilityFilter
        {
            severity = ReadFilterChoice(ReliabilitySeverityFilter, "All severities"),
            category = ReadFilterChoice(ReliabilityCategoryFilter, "All categories"),
            earliest = days > 0 ? DateTime.Now.AddDays(-days) : null,
            search = ReliabilitySearchBox.Text.Trim()
        };
        List<ReliabilityRecordRow> shown = ReliabilityRecordRow.Group(reliabilityRecords, filter.Matches);
        ReliabilityRecordList.ItemsSource = shown;
        ReliabilityRecordCountText.Text = $"{shown.Count} of {reliabilityRecordRows.Count} groups shown, {shown.Sum(row => row.Records.Count)} records";
    }

    /// <summary>
    /// Shows the raw records of the row's group, newest first.
    /// </summary>
    private async void ReliabilityActionButton_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is ReliabilityRecordRow row)
        {
            await ShowTextDialogAsync(row.Heading, string.Join("\n\n", row.Records.Select(record =>
                $"{FormatDateTime(record.TimeGenerated)} · {record.LogFile} · {record.User}\n{record.Message}")));
        }
    }

    private void ApplyReliabilityHistory(ReliabilityHistoryInfo info)
    {
        List<ReliabilityRecordInfo> records = info.Records;
        ReliabilityStabilitySample? latest = info.StabilitySamples.LastOrDefault();
        double index = latest?.SystemStabilityIndex ?? 0;
        ReliabilityScoreText.Text = latest is null ? "Unavailable" : $"{index:0.0} / 10";
        ReliabilityScoreText.Foreground = latest is null ? MutedBrush : index < 3 ? CriticalBrush : index < 5 ? WarningBrush : HealthyBrush;
        ReliabilityScoreMetaText.Text = latest is null ? "No stability index samples" : $"Stability index of {FormatDateTime(latest.TimeGenerated)}, {info.StabilitySamples.Count} samples";
        ReliabilityUpdateText.Text = $"{records.Count(record => record.Category == "Update failure")} update failure(s)";
        ReliabilityAppFailureText.Text = $"{records.Count(record => record.Category == "Application failure")} application failure(s)";
        ReliabilityCriticalText.Text = $"{records.Count(record => record.Severity == "Critical")} critical record(s)";
        ReliabilityFinding? top = info.Findings.FirstOrDefault();
        ReliabilityOverallText.Text = top?.Title ?? "No reliability records";
        ReliabilityOverallText.Foreground = ProblemSeverityBrush(top?.Severity ?? "");
        ReliabilityWarningText.Text = info.Warnings.Count == 0 ? $"{records.Count} records read from Reliability Monitor." : string.Join(" | ", info.Warnings);

        ReliabilityFindingList.ItemsSource = info.Findings.Select(finding => new ReliabilityFindingRow(finding.Severity, finding.Title, finding.Detail,
            finding.Recommendation, finding.Evidence, ProblemSeverityBrush(finding.Severity))).ToList();
        ReliabilityFindingsTab.Header = $"Findings ({info.Findings.Count})";
        reliabilityRecords = records;
        reliabilityRecordRows = ReliabilityRecordRow.Group(records, _ => true);
        ReliabilityRecordsTab.Header = $"Records ({reliabilityRecordRows.Count} groups)";
        ApplyReliabilityFilter();
    }
}
