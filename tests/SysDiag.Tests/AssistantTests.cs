using SysDiagWinUI3Preview;

namespace SysDiag.Tests;

public class AssistantTests
{
    private static readonly AssistantPageText[] Pages =
    [
        new("Dumps", "Dumps DumpList AnalyzeDumpsButton", "Crash dumps are crash evidence. After a blue screen Windows can write a dump file."),
        new("Events", "Events EventList", "Windows records warnings, errors, crashes, update events and driver messages."),
        new("Updates", "Updates UpdateSummaryGrid UpdateTabs", "Windows Update shows what installed, what failed and what is waiting."),
    ];

    [Theory]
    [InlineData("how do crash dumps work?", "Dumps")]
    [InlineData("why would Windows Update fail?", "Updates")]
    [InlineData("EVENTLIST?", "Events")]
    [InlineData("hello", null)]
    [InlineData("", null)]
    public void Question_goes_to_the_page_whose_texts_share_its_rarest_words(string question, string? page) =>
        Assert.Equal(page, AssistantQuestionMatcher.FindPage(question, Pages));
}
