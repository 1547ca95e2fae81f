using WinUpdates;

namespace SysDiagWinUI3Preview;

/// <summary>Dialog texts for the results of Windows Update and application update operations.</summary>
public static class ComponentStatusText
{
    /// <summary>
    /// The result text; then "Restart the computer to finish." when a restart is required and the
    /// text does not mention one; then "Error code 0x…" with the issue catalog's explanation when
    /// HResult is not 0 and the text does not already name the code.
    /// </summary>
    public static string FormatOperationResult(UpdateOperationResult result)
    {
        List<string> lines = [result.Result];
        if (result.RestartRequired && !result.Result.Contains("restart", StringComparison.OrdinalIgnoreCase))
        {
            lines.Add("Restart the computer to finish.");
        }

        string code = $"0x{result.HResult:X8}";
        if (result.HResult != 0 && !result.Result.Contains(code, StringComparison.OrdinalIgnoreCase))
        {
            string? explanation = UpdateIssueCatalog.Describe(result.HResult);
            lines.Add(explanation is null ? $"Error code {code}." : $"Error code {code}: {explanation}");
        }

        return string.Join(Environment.NewLine, lines);
    }
}
