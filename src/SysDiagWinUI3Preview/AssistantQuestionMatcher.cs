using System.Text.RegularExpressions;

namespace SysDiagWinUI3Preview;

/// <summary>
/// One page as the assistant knows it: its tag, its names (tag and tour target element names) and
/// its tour narrative.
/// </summary>
internal sealed record AssistantPageText(string Tag, string Names, string Narrative);

internal static class AssistantQuestionMatcher
{
    /// <summary>
    /// The tag of the page whose texts share most with the question, or null when none shares a
    /// word. Words of three or more letters count (longer ones without a trailing "s"), matched
    /// inside the texts ignoring case; a word scores 1 / the number of pages whose narrative holds
    /// it and 2 / the number whose names hold it, so words that many pages use weigh little.
    /// </summary>
    public static string? FindPage(string question, IReadOnlyList<AssistantPageText> pages)
    {
        double[] scores = new double[pages.Count];
        IEnumerable<string> words = Regex.Split(question.ToLowerInvariant(), "[^a-z0-9]+")
            .Where(word => word.Length >= 3)
            .Select(word => word.Length > 4 && word.EndsWith('s') ? word[..^1] : word)
            .Distinct();
        foreach (string word in words)
        {
            for (int weight = 1; weight <= 2; weight++)
            {
                int[] hits = Enumerable.Range(0, pages.Count)
                    .Where(i => (weight == 1 ? pages[i].Narrative : pages[i].Names).Contains(word, StringComparison.OrdinalIgnoreCase))
                    .ToArray();
                foreach (int i in hits)
                {
                    scores[i] += (double)weight / hits.Length;
                }
            }
        }

        int best = scores.Length == 0 ? -1 : Array.IndexOf(scores, scores.Max());
        return best >= 0 && scores[best] > 0 ? pages[best].Tag : null;
    }
}
