using Hardware;
using SystemServices.Correlation;

namespace SysDiag.Tests;

public class TimelineTests
{
    /// <summary>
    /// A fixed base time keeps every offset and reference time deterministic.
    /// </summary>
    private static readonly DateTime T0 = new(2024, 5, 1, 12, 0, 0);

    /// <summary>
    /// Items sit the given number of hours from T0. The default title makes each one distinct.
    /// </summary>
    private static CorrelationTimelineItem Item(double hours, string category, string severity = "Error", string title = "") =>
        new(T0.AddHours(hours), category, severity, title.Length > 0 ? title : category + " " + hours, "detail", "source", "evidence " + hours, "");

    private static List<string> Titles(params CorrelationTimelineItem[] items) =>
        new ProblemCorrelationTimeline(items).Insights.Select(insight => insight.Title).ToList();

    [Theory]
    [InlineData("System", "Service Control Manager", 7031, "", "Service failure")]
    [InlineData("System", "Microsoft-Windows-Kernel-Power", 41, "", "Crash / unexpected shutdown")]
    [InlineData("Application", "Application Error", 1000, "Faulting module on disk", "Storage")]
    [InlineData("Application", "Application Error", 1000, "Faulting module app.dll", "Application crash")]
    [InlineData("Setup", "Microsoft-Windows-Servicing", 3, "", "Windows Update")]
    [InlineData("System", "Microsoft-Windows-Kernel-PnP", 219, "", "Device / driver")]
    [InlineData("System", "Microsoft-Windows-Time-Service", 36, "", null)]
    public void Events_are_classified_by_provider_id_and_text(string log, string provider, int id, string message, string? category)
    {
        Assert.Equal(category, ProblemCorrelationTimeline.ClassifyEvent(log, provider, id, message));
    }

    [Fact]
    public void A_crash_links_the_update_within_a_day_and_storage_within_two_hours_but_not_a_device_13_hours_before()
    {
        // The update is 20 hours before the crash, within a day, and linked. The storage event is
        // 1.5 hours after it, within two hours, and linked. The device event at 13 hours is not
        // linked.
        var timeline = new ProblemCorrelationTimeline([Item(-13, "Device Manager"), Item(-20, "Windows Update", "Info"), Item(1.5, "Storage"), Item(0, "Crash dump", "Critical")]);

        Assert.Equal(["Crash followed a Windows Update event", "Storage event near crash time"], timeline.Insights.Select(insight => insight.Title).Order());
        Assert.Contains("20 hours after", timeline.Insights.Single(insight => insight.Title.StartsWith("Crash followed")).Detail);
        // Linked insights take the crash's severity.
        Assert.All(timeline.Insights, insight => Assert.Equal("Critical", insight.Severity));
    }

    [Fact]
    public void Three_service_failures_within_30_minutes_form_one_cluster_and_two_do_not()
    {
        // The four failures are 18, 24 and 18 minutes apart and yield exactly one cluster insight.
        // Two failures alone give only the fallback title used when nothing correlates.
        Assert.Equal(["Service failures are clustered"], Titles(Item(0, "Service failure"), Item(0.3, "Service failure"), Item(0.7, "Service failure"), Item(1, "Service failure")));
        Assert.Equal(["No strong relationship detected yet"], Titles(Item(0, "Service failure"), Item(0.4, "Service failure")));
    }

    [Fact]
    public void Update_failures_give_an_insight_each_for_the_six_oldest_and_repeated_storage_one_more()
    {
        // Eight daily Critical update failures plus an exact duplicate of the first one; the
        // duplicate is dropped, so 11 inputs give 10 items.
        CorrelationTimelineItem[] failures = Enumerable.Range(0, 8).Select(day => Item(day * 24, "Windows Update", "Critical")).ToArray();
        var timeline = new ProblemCorrelationTimeline([.. failures, failures[0], Item(-100, "Storage"), Item(-200, "Storage")]);

        Assert.Equal(10, timeline.Items.Count);
        // Only the six oldest failures get an insight each.
        Assert.Equal(Enumerable.Range(0, 6).Select(day => T0.AddDays(day)), timeline.Insights.Where(insight => insight.Title.StartsWith("Windows Update")).Select(insight => insight.ReferenceTime).Order());
        // Two storage events 100 hours apart give one insight, dated at the later of the two.
        Assert.Equal(T0.AddHours(-100), timeline.Insights.Single(insight => insight.Title.StartsWith("Repeated storage")).ReferenceTime);
    }

    [Fact]
    public void Timeline_devices_are_grouped_by_severity()
    {
        static PnpDevice Device(string id, uint code) => new(id, id, "", "Display", "svc", "OK", "True", "Unknown", code,
            PnpProblemCode.GetSeverity(code), PnpProblemCode.GetMessage(code), "oem1.inf", "", "", true, PcieLinkInfo.Unknown);

        // Code 0 is grouped as Healthy and code 22 as Warning. An unknown link is shown as
        // "Unknown".
        var groups = PcieInfo.GroupBySeverity([Device("a", 0), Device("b", 22), Device("c", 0)]);

        Assert.Equal(2, groups["Healthy"].Count);
        Assert.Equal(22u, Assert.Single(groups["Warning"]).ConfigCode);
        Assert.Equal("Unknown", groups["Warning"][0].CurrentLink);
    }
}
