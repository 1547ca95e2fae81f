using System.Text.RegularExpressions;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Win32;
using SystemServices.Power;

namespace SysDiagWinUI3Preview;

/// <summary>
/// A crash dump's stop code, as text ("0x0000009C" or a name).
/// </summary>
public sealed record MinidumpCrash(string StopCode);

/// <summary>
/// What one press of the urgent battery button does: write the guidance level for AC and/or DC
/// on the active scheme, or (baseline) remove the Group Policy overrides of the setting.
/// </summary>
public sealed record BatteryUrgentAction(bool OnAc, bool OnDc, bool IsBaseline);

/// <summary>
/// The active scheme's critical battery level for AC and DC (null when unread), whether both
/// match the guidance level, and whether no Group Policy override of the setting is present.
/// </summary>
public sealed record BatteryUrgentActionState(int? AcPolicy, int? DcPolicy, bool GuidanceApplied, bool PlatformDefaultInUse);

public sealed record BatteryUrgentCommandResult(bool Success, string Output);

public enum InfoBarLevel
{
    Hidden,
    Informational,
    Warning
}

public static class InfoBarService
{
    /// <summary>
    /// Hidden closes the bar; Informational and Warning open it with that severity.
    /// </summary>
    public static void SetLevel(InfoBar infoBar, InfoBarLevel level)
    {
        infoBar.IsOpen = level != InfoBarLevel.Hidden;
        if (level != InfoBarLevel.Hidden)
        {
            infoBar.Severity = level == InfoBarLevel.Warning ? InfoBarSeverity.Warning : InfoBarSeverity.Informational;
        }
    }
}

/// <summary>
/// The urgent battery level: the critical battery level (powercfg SUB_BATTERY BATLEVELCRIT, in
/// percent) of the active power scheme, its guidance value, and the Group Policy values that
/// override it (HKLM\SOFTWARE\Policies\Microsoft\Power\PowerSettings\{setting}).
/// </summary>
internal static class BatteryUrgentPolicy
{
    public const int GuidanceLevelPercent = 5;
    private const string SettingArguments = "SCHEME_CURRENT SUB_BATTERY BATLEVELCRIT";
    private const string PolicyKey = @"SOFTWARE\Policies\Microsoft\Power\PowerSettings\9a66d8d7-4ff7-4ef9-b5a2-5a326ca2a469";

    /// <summary>
    /// Reads the AC and DC values of powercfg /query for the setting. The English lines
    /// "Current AC/DC Power Setting Index: 0x..." are used; otherwise (localised output) the last
    /// two hex values, provided the five of a full setting block (minimum, maximum, increment,
    /// AC, DC) are there. A missing value is null.
    /// </summary>
    public static (int? Ac, int? Dc) ParseSettingIndexes(string output)
    {
        static int? Hex(Match match) => match.Success ? Convert.ToInt32(match.Groups[1].Value, 16) : null;

        int? ac = Hex(Regex.Match(output, @"Current AC Power Setting Index:\s*0x([0-9a-fA-F]+)", RegexOptions.IgnoreCase));
        int? dc = Hex(Regex.Match(output, @"Current DC Power Setting Index:\s*0x([0-9a-fA-F]+)", RegexOptions.IgnoreCase));
        if (ac is null && dc is null)
        {
            List<Match> values = Regex.Matches(output, @":\s*0x([0-9a-fA-F]+)\s*$", RegexOptions.Multiline).ToList();
            if (values.Count >= 5)
            {
                ac = Hex(values[^2]);
                dc = Hex(values[^1]);
            }
        }

        return (ac, dc);
    }

    public static BatteryUrgentActionState BuildState(int? ac, int? dc, bool policyOverridesPresent)
    {
        return new BatteryUrgentActionState(ac, dc, ac == GuidanceLevelPercent && dc == GuidanceLevelPercent, !policyOverridesPresent);
    }

    /// <summary>
    /// The action the button offers for a state: while the guidance is not met, write it where it
    /// differs (AC, DC or both); once it is met, the baseline action that removes remaining
    /// policy overrides.
    /// </summary>
    public static BatteryUrgentAction NextAction(BatteryUrgentActionState state)
    {
        return state.GuidanceApplied
            ? new BatteryUrgentAction(false, false, true)
            : new BatteryUrgentAction(state.AcPolicy != GuidanceLevelPercent, state.DcPolicy != GuidanceLevelPercent, false);
    }

    /// <summary>
    /// The powercfg calls that write the guidance level for the action's sides on the active
    /// scheme, then re-apply the scheme so the change takes effect. None when no side is set.
    /// </summary>
    public static List<string> BuildApplyArguments(BatteryUrgentAction action)
    {
        List<string> arguments = new();
        if (action.OnAc) arguments.Add($"/setacvalueindex {SettingArguments} {GuidanceLevelPercent}");
        if (action.OnDc) arguments.Add($"/setdcvalueindex {SettingArguments} {GuidanceLevelPercent}");
        if (arguments.Count > 0) arguments.Add("/setactive SCHEME_CURRENT");
        return arguments;
    }

    /// <summary>
    /// Queries the active scheme and the policy key. Throws when powercfg fails, with its output
    /// as the message.
    /// </summary>
    public static BatteryUrgentActionState GetState()
    {
        CommandResult result = PowerCommandRunner.Run("powercfg.exe", $"/query {SettingArguments}");
        if (result.ExitCode != 0)
        {
            throw new InvalidOperationException($"powercfg /query failed ({result.ExitCode}): {result.Output}");
        }

        (int? ac, int? dc) = ParseSettingIndexes(result.Output);
        using RegistryKey? policy = Registry.LocalMachine.OpenSubKey(PolicyKey);
        bool overrides = policy?.GetValue("ACSettingIndex") is not null || policy?.GetValue("DCSettingIndex") is not null;
        return BuildState(ac, dc, overrides);
    }

    /// <summary>
    /// Runs <see cref="BuildApplyArguments"/> in order and stops at the first failure; the
    /// output lists each command with its exit code and output.
    /// </summary>
    public static BatteryUrgentCommandResult ApplyByActiveScheme(BatteryUrgentAction action)
    {
        List<string> lines = new();
        foreach (string arguments in BuildApplyArguments(action))
        {
            CommandResult result = PowerCommandRunner.Run("powercfg.exe", arguments);
            lines.Add($"powercfg {arguments} -> exit {result.ExitCode}" + (result.Output.Length > 0 ? $": {result.Output}" : ""));
            if (result.ExitCode != 0)
            {
                return new BatteryUrgentCommandResult(false, string.Join(Environment.NewLine, lines));
            }
        }

        return new BatteryUrgentCommandResult(true, lines.Count == 0 ? "Nothing to apply." : string.Join(Environment.NewLine, lines));
    }

    /// <summary>
    /// Deletes the ACSettingIndex and DCSettingIndex policy values (administrator rights needed).
    /// A missing key counts as success.
    /// </summary>
    public static BatteryUrgentCommandResult RemovePolicyOverrides()
    {
        try
        {
            using RegistryKey? policy = Registry.LocalMachine.OpenSubKey(PolicyKey, writable: true);
            if (policy is null)
            {
                return new BatteryUrgentCommandResult(true, "No policy override is present.");
            }

            policy.DeleteValue("ACSettingIndex", throwOnMissingValue: false);
            policy.DeleteValue("DCSettingIndex", throwOnMissingValue: false);
            return new BatteryUrgentCommandResult(true, $@"Removed the policy overrides under HKLM\{PolicyKey}.");
        }
        catch (Exception exception)
        {
            return new BatteryUrgentCommandResult(false, $"The policy overrides could not be removed: {exception.Message}");
        }
    }
}
