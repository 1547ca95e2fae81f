/*
 * Checks that Plug and Play problem codes map to a severity, a message and a recommended action,
 * including the fallback for a code without a known entry.
 */
using Hardware;

namespace SysDiag.Tests;

public class PnpProblemCodeTests
{
    /// <summary>
    /// One code per tier: 0 is healthy, 22 is a warning, 28 is critical, and 45 falls into the
    /// error tier.
    /// </summary>
    [Theory]
    [InlineData(0u, "Healthy")]
    [InlineData(22u, "Warning")]
    [InlineData(28u, "Critical")]
    [InlineData(45u, "Error")]
    public void Severity_follows_the_code_tier(uint code, string expected)
    {
        Assert.Equal(expected, PnpProblemCode.GetSeverity(code));
    }

    [Fact]
    public void Message_of_a_known_code_names_it_and_an_unknown_code_interpolates_its_value()
    {
        // A known code gets its own sentence, and an unknown one gets generic text. Either way the
        // number is appended in parentheses.
        Assert.Equal("Windows cannot load the driver for this device. (2)", PnpProblemCode.GetMessage(2));
        Assert.Equal("Unknown Plug and Play configuration result. (45)", PnpProblemCode.GetMessage(45));
    }

    [Fact]
    public void Recommended_action_of_an_unknown_code_is_not_empty()
    {
        Assert.Equal("No action needed.", PnpProblemCode.GetRecommendedAction(0));
        Assert.False(string.IsNullOrWhiteSpace(PnpProblemCode.GetRecommendedAction(45)));
    }
}
