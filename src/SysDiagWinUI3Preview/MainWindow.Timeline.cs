/*
 * Turns a correlated problem timeline into the Timeline page's two lists and its header texts.
 * ApplyCorrelationTimeline maps each event and each insight into a row record with a formatted
 * time and a severity brush from ProblemSeverityBrush. It then writes the time window, the counts
 * and the source warnings, and the refresh button reloads the page through LoadTimelineAsync.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using SystemServices.Correlation;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The Timeline page: the correlated problem events of every source, newest first, and the
/// insights drawn from them.
/// </summary>
public sealed partial class MainWindow : Window
{
    private bool hasLoadedTimeline;
    private bool isLoadingTimeline;

    public sealed record TimelineEventRow(string Time, string Severity, string Category, string Title, string Detail, string Source, string Evidence, string Reference, SolidColorBrush SeverityBrush);

    public sealed record TimelineInsightRow(string Time, string Severity, string Title, string Detail, string Evidence, string Recommendation, SolidColorBrush SeverityBrush);

    private async void RefreshTimelineButton_Click(object sender, RoutedEventArgs e) => await LoadTimelineAsync();

    private void ApplyCorrelationTimeline(ProblemCorrelationTimeline timeline)
    {
        IReadOnlyList<CorrelationTimelineItem> items = timeline.Items;
        IReadOnlyList<CorrelationInsight> insights = timeline.Insights;
        // Rows keep the timeline's order, so the list shows newest first; ToList makes the list a
        // fixed snapshot of this timeline.
        TimelineEventList.ItemsSource = items.Select(item => new TimelineEventRow(FormatDateTime(item.Time), item.Severity, item.Category, item.Title,
            item.Detail, item.Source, item.Evidence, item.Reference, ProblemSeverityBrush(item.Severity))).ToList();
        TimelineInsightList.ItemsSource = insights.Select(insight => new TimelineInsightRow(FormatDateTime(insight.ReferenceTime), insight.Severity,
            insight.Title, insight.Detail, insight.Evidence, insight.Recommendation, ProblemSeverityBrush(insight.Severity))).ToList();
        // The window assumes newest-first order: the last item is the oldest and the first is the
        // newest, so it reads oldest to newest.
        TimelineWindowText.Text = items.Count == 0
            ? "No problem events found"
            : $"{FormatDateTime(items[^1].Time)} to {FormatDateTime(items[0].Time)}";
        // The shown count is the item list's length, while the three severity totals come from the
        // timeline itself, which is why they say collected.
        TimelineEventCountText.Text = $"{items.Count} events shown: {timeline.CriticalCount} critical, {timeline.ErrorCount} errors, {timeline.WarningCount} warnings collected";
        TimelineInsightCountText.Text = $"{insights.Count} insight(s)";
        TimelineWarningText.Text = timeline.Warnings.Count == 0
            ? $"Every source was read at {FormatDateTime(timeline.CollectedAt)}."
            : "Some sources could not be read: " + string.Join(" | ", timeline.Warnings);
        // Muted when every source was read and the warning brush when any failed, so the colour
        // matches the text above.
        TimelineWarningText.Foreground = timeline.Warnings.Count == 0 ? MutedBrush : WarningBrush;
    }

    /// <summary>The brush of a severity on every page: Critical or Error, Warning, Healthy, anything else muted.</summary>
    private SolidColorBrush ProblemSeverityBrush(string severity) => severity switch
    {
        "Critical" or "Error" => CriticalBrush,
        "Warning" => WarningBrush,
        "Healthy" => HealthyBrush,
        _ => MutedBrush
    };
}
