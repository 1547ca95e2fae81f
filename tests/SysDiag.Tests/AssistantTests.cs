using SysDiagWinUI3Preview;

namespace SysDiag.Tests;

public class AssistantTests
{
    /// <summary>
    /// What the panel gives the matcher: each page of the window (in the order of its page list)
    /// that has a narrative of its own, named by its tag and tour targets.
    /// </summary>
    private static readonly AssistantPageText[] Pages =
    [
        .. "Overview Hardware Performance Power Storage Gpu Pcie Services Updates Repair Timeline Network Security Startup Reliability Dumps Support Remote Plugins About Events".Split(' ')
            .Select(tag => (Tag: tag, Text: MainWindow.GetAssistantPageTourNarrative(tag)))
            .Where(page => page.Text != MainWindow.GetAssistantPageTourNarrative(""))
            .Select(page => new AssistantPageText(
                page.Tag,
                string.Join(" ", page.Tag, MainWindow.GetAssistantTourTargetElementName(page.Tag, 0), MainWindow.GetAssistantTourTargetElementName(page.Tag, 1), MainWindow.GetAssistantTourTargetElementName(page.Tag, 2)),
                string.Join(" ", page.Text.StartTitle, page.Text.StartMessage, page.Text.StartHint, page.Text.DetailTitle, page.Text.DetailMessage, page.Text.DetailHint,
                    page.Text.ActionTitle, page.Text.ActionMessage, page.Text.ActionHint, page.Text.StartTarget, page.Text.DetailTarget, page.Text.ActionTarget)))
    ];

    /// <summary>
    /// The examples the panel offers for an empty question lead to their pages, and so does a
    /// question whose common words weigh more on another page.
    /// </summary>
    [Fact]
    public void Questions_go_to_the_page_whose_texts_share_their_rarest_words_and_others_to_none()
    {
        string[] questions = ["how do crash dumps work?", "why would Windows Update fail?", "what does services.msc do?", "how does disk manager decide what is safe?", "why does Windows show a blue screen?", "hello"];

        Assert.Equal(["Dumps", "Updates", "Services", "Storage", "Dumps", null], questions.Select(question => AssistantQuestionMatcher.FindPage(question, Pages)));
    }
}
