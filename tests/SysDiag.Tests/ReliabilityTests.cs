/*
 * Checks the reliability-history logic: how an event record gets its category and severity, how
 * failures and stability samples become findings, and how the window's record filter trims grouped
 * rows by date. Record builds each fixture through the same Classify method under test, so
 * fixtures carry whatever category and severity the classifier gives. Sample places stability
 * samples on the same fixed day axis.
 */
using SystemServices.Reliability;
using SysDiagWinUI3Preview;

namespace SysDiag.Tests;

public class ReliabilityTests
{
    /// <summary>
    /// Fixed reference moment. Every record and sample is placed by a day offset from it, so
    /// results never depend on the current clock.
    /// </summary>
    private static readonly DateTime T0 = new(2024, 5, 1, 12, 0, 0);

    /// <summary>
    /// Category and severity come from Classify, not from the caller. A change to the
    /// classification rules therefore also changes which records count as failures in the findings
    /// tests.
    /// </summary>
    private static ReliabilityRecordInfo Record(int day, string source, uint id, string product = "", string message = "")
    {
        (string category, string severity) = ReliabilityHistoryInfo.Classify(source, id, message);
        return new ReliabilityRecordInfo(T0.AddDays(day), category, severity, product, source, id, "Application", message, "", "PC");
    }

    /// <summary>
    /// Only the day offset and the index vary; the other time positions are derived from the same
    /// offset.
    /// </summary>
    private static ReliabilityStabilitySample Sample(int day, double index) => new(T0.AddDays(day), T0.AddDays(day - 1), T0.AddDays(day), index);

    /// <summary>
    /// Some rows share source and id and differ only in message: for Windows Error Reporting, the
    /// message text alone picks Hardware or Miscellaneous failure. The MsiInstaller and
    /// WindowsUpdateClient rows differ only by event id.
    /// </summary>
    [Theory]
    [InlineData("Microsoft-Windows-Kernel-Power", 41u, "", "Windows failure", "Critical")]
    [InlineData("EventLog", 6008u, "", "Windows failure", "Critical")]
    [InlineData("Application Hang", 1002u, "", "Application failure", "Critical")]
    [InlineData("Windows Error Reporting", 1001u, "Event Name: LiveKernelEvent", "Hardware failure", "Critical")]
    [InlineData("Windows Error Reporting", 1001u, "Event Name: APPCRASH", "Miscellaneous failure", "Warning")]
    [InlineData("Microsoft-Windows-WindowsUpdateClient", 20u, "", "Update failure", "Warning")]
    [InlineData("Microsoft-Windows-WindowsUpdateClient", 19u, "", "Windows Update", "Info")]
    [InlineData("MsiInstaller", 11708u, "", "Install failure", "Warning")]
    [InlineData("MsiInstaller", 11707u, "Installation completed successfully.", "Software change", "Info")]
    [InlineData("Microsoft-Windows-UserPnp", 20001u, "", "Driver change", "Info")]
    [InlineData("Microsoft-Windows-Setup", 1u, "", "Other", "Info")]
    public void Records_are_classified_by_source_and_event_id(string source, uint id, string message, string category, string severity)
    {
        Assert.Equal((category, severity), ReliabilityHistoryInfo.Classify(source, id, message));
    }

    [Fact]
    public void Findings_group_failures_by_category_with_the_most_frequent_products_and_flag_a_low_index()
    {
        ReliabilityRecordInfo[] records =
        [
            Record(3, "Application Error", 1000, "app.exe"), Record(2, "Application Error", 1000, "tool.exe"), Record(1, "Application Error", 1000, "app.exe"),
            Record(0, "Microsoft-Windows-WindowsUpdateClient", 20, "KB1"), Record(0, "Microsoft-Windows-WindowsUpdateClient", 19, "KB2")
        ];

        // The three Application Error records and the id 20 update record are failures. The id 19
        // update record classifies as Info and adds no finding.
        List<ReliabilityFinding> findings = ReliabilityHistoryInfo.BuildFindings(records, [Sample(0, 8), Sample(1, 4.2)]);

        // Failure categories come first, Application failure (3) before Update failure (1), and
        // the stability finding last. It reports 4.2, which is both the later and the lower of the
        // two samples.
        Assert.Equal(["Application failure: 3 record(s)", "Update failure: 1 record(s)", "Stability index is low: 4.2 of 10"], findings.Select(finding => finding.Title));
        // app.exe occurs twice and tool.exe once, so products are listed by count, highest first,
        // with the count in brackets.
        Assert.StartsWith("Most often: app.exe (2), tool.exe (1). Latest ", findings[0].Detail);
        // An index of 4.2 gives a Warning, while the next line shows 2.9 alone gives Critical, so
        // the low-index severity depends on how low the value is.
        Assert.Equal(["Critical", "Warning", "Warning"], findings.Select(finding => finding.Severity));
        Assert.Equal("Critical", ReliabilityHistoryInfo.BuildFindings([], [Sample(0, 2.9)]).Single().Severity);
    }

    [Fact]
    public void Records_without_failures_give_one_info_finding_and_no_records_none()
    {
        // A lone Info record with a sample gives one "No failures recorded" finding. With no
        // records and no samples there is no finding at all.
        Assert.Equal("No failures recorded", ReliabilityHistoryInfo.BuildFindings([Record(0, "MsiInstaller", 11707)], [Sample(0, 9)]).Single().Title);
        Assert.Empty(ReliabilityHistoryInfo.BuildFindings([], []));
    }

    [Fact]
    public void A_date_filter_keeps_only_the_records_of_a_group_in_range()
    {
        // Only earliest narrows anything here; the "All ..." choices and the empty search match
        // every record.
        var filter = new MainWindow.ReliabilityFilter { severity = "All severities", category = "All categories", earliest = T0.AddDays(-7), search = "" };

        // Both records share source and id, so they form one group. The filter's Matches is passed
        // in as a predicate over that group's records.
        List<MainWindow.ReliabilityRecordRow> rows = MainWindow.ReliabilityRecordRow.Group([Record(0, "Application Hang", 1002), Record(-40, "Application Hang", 1002)], filter.Matches);

        // The day -40 record falls before earliest (day -7) and is dropped, so the single group
        // keeps only the T0 record.
        Assert.Equal(T0, Assert.Single(Assert.Single(rows).Records).TimeGenerated);
    }
}
