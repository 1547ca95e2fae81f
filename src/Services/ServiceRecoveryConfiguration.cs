using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Services;

/// <summary>
/// What Windows does when a service fails, as the Recovery tab of services.msc shows it: an
/// action (one of ServiceRecoveryConfiguration.ActionNames) for the first, second and later
/// failures, the days after which the failure count resets, the minutes before an action
/// runs, the program to run and whether stops with errors count as failures.
/// </summary>
public sealed record ServiceRecoverySettings(
	string ServiceName,
	string FirstFailureAction,
	string SecondFailureAction,
	string SubsequentFailureAction,
	int ResetFailCountDays,
	int RestartServiceMinutes,
	string ProgramPath,
	string ProgramArguments,
	bool ActionsOnNonCrashFailures);

/// <summary>
/// Reads and changes the failure actions of a service of the target with sc.exe (qfailure,
/// qfailureflag, failure, failureflag).
/// </summary>
public sealed class ServiceRecoveryConfiguration(ServiceTarget target)
{
	public const string NoAction = "Take No Action";
	public const string RestartService = "Restart the Service";
	public const string RunProgram = "Run a Program";
	public const string RestartComputer = "Restart the Computer";

	public static IReadOnlyList<string> ActionNames { get; } = [NoAction, RestartService, RunProgram, RestartComputer];

	/// <summary>
	/// Throws InvalidOperationException with sc's message when the failure actions cannot be
	/// read; an unreadable failure flag counts as off.
	/// </summary>
	public ServiceRecoverySettings Get(string serviceName)
	{
		(int exitCode, string output) = ScCommand.Run(target, "qfailure", serviceName);
		if (exitCode != 0)
		{
			throw new InvalidOperationException(ScCommand.Summarize(output));
		}
		(int flagExitCode, string flagOutput) = ScCommand.Run(target, "qfailureflag", serviceName);
		return Parse(serviceName, output, flagExitCode == 0 ? flagOutput : string.Empty);
	}

	/// <summary>
	/// Writes the actions, reset period and program with "sc failure", then the flag with
	/// "sc failureflag"; stops at the first sc failure.
	/// </summary>
	public ServiceOperationResult Apply(ServiceRecoverySettings settings)
	{
		(int exitCode, string output) = ScCommand.Run(target, BuildFailureArguments(settings));
		if (exitCode == 0)
		{
			(exitCode, output) = ScCommand.Run(target, "failureflag", settings.ServiceName, settings.ActionsOnNonCrashFailures ? "1" : "0");
		}
		return ScCommand.ToResult(exitCode, output);
	}

	/// <summary>
	/// Reads "sc qfailure" and "sc qfailureflag" output. Each "ACTION -- Delay = n
	/// milliseconds" line is one action (RESTART, RUN PROCESS, REBOOT, anything else none);
	/// failures beyond the listed actions repeat the last one, as the service control manager
	/// does. The delay of the first restart action gives the minutes (1 when there is none).
	/// </summary>
	internal static ServiceRecoverySettings Parse(string serviceName, string failureOutput, string flagOutput)
	{
		long resetSeconds = 0;
		string command = string.Empty;
		List<(string Action, long DelayMilliseconds)> actions = [];
		foreach (string line in failureOutput.Split('\n'))
		{
			string value = line.Contains(':') ? line[(line.IndexOf(':') + 1)..].Trim() : string.Empty;
			if (line.TrimStart().StartsWith("RESET_PERIOD", StringComparison.Ordinal))
			{
				long.TryParse(value, out resetSeconds);
			}
			else if (line.TrimStart().StartsWith("COMMAND_LINE", StringComparison.Ordinal))
			{
				command = value;
			}
			Match action = Regex.Match(line, @"([A-Z][A-Z ]*?)\s*--\s*Delay\s*=\s*(\d+)");
			if (action.Success)
			{
				actions.Add((ActionName(action.Groups[1].Value), long.Parse(action.Groups[2].Value)));
			}
		}

		string At(int index) => actions.Count == 0 ? NoAction : actions[Math.Min(index, actions.Count - 1)].Action;
		long restartDelay = actions.Where(action => action.Action == RestartService).Select(action => action.DelayMilliseconds).FirstOrDefault(60000);
		(string path, string arguments) = SplitCommand(command);
		return new ServiceRecoverySettings(
			serviceName,
			At(0),
			At(1),
			At(2),
			(int)Math.Min(resetSeconds / 86400, int.MaxValue),
			(int)Math.Min(restartDelay / 60000, int.MaxValue),
			path,
			arguments,
			flagOutput.Contains("TRUE", StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// The "sc failure" arguments: reset= in seconds, actions= as action/delay pairs (restart,
	/// run, reboot, or an empty action for none, all after the restart minutes; "" when all
	/// three are none) and command= with the program quoted when it holds a space.
	/// </summary>
	internal static string[] BuildFailureArguments(ServiceRecoverySettings settings)
	{
		long delay = Math.Max(settings.RestartServiceMinutes, 0) * 60000L;
		string[] tokens = new[] { settings.FirstFailureAction, settings.SecondFailureAction, settings.SubsequentFailureAction }
			.Select(action => action switch { RestartService => "restart", RunProgram => "run", RestartComputer => "reboot", _ => string.Empty })
			.ToArray();
		string actions = tokens.All(token => token.Length == 0)
			? string.Empty
			: string.Join("/", tokens.Select(token => token + "/" + (token.Length == 0 ? 0 : delay)));
		string program = settings.ProgramPath.Trim();
		string command = program.Length == 0
			? string.Empty
			: (program.Contains(' ') ? $"\"{program}\"" : program) + (settings.ProgramArguments.Trim().Length == 0 ? string.Empty : " " + settings.ProgramArguments.Trim());
		return ["failure", settings.ServiceName, "reset=", (Math.Max(settings.ResetFailCountDays, 0) * 86400L).ToString(), "actions=", actions, "command=", command];
	}

	private static string ActionName(string scAction) => scAction.Trim() switch
	{
		"RESTART" => RestartService,
		"REBOOT" => RestartComputer,
		string text when text.StartsWith("RUN", StringComparison.Ordinal) => RunProgram,
		_ => NoAction,
	};

	/// <summary>
	/// Splits a command line into the program (unquoted) and its arguments; an unquoted
	/// program ends at the first space.
	/// </summary>
	private static (string Path, string Arguments) SplitCommand(string command)
	{
		command = command.Trim();
		if (command.StartsWith('"'))
		{
			int end = command.IndexOf('"', 1);
			return end < 0 ? (command.Trim('"'), string.Empty) : (command[1..end], command[(end + 1)..].Trim());
		}
		int space = command.IndexOf(' ');
		return space < 0 ? (command, string.Empty) : (command[..space], command[(space + 1)..].Trim());
	}
}
