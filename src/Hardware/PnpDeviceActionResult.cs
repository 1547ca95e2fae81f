using System.Text;

namespace Hardware;

/// <summary>
/// Outcome of one device or driver action. Exit code 3010 is a success that needs a restart; a
/// request refused before pnputil ran has exit code -1 and an empty command.
/// </summary>
public sealed record PnpDeviceActionResult(bool Success, string Operation, int ExitCode, string Output, string Error, string Command)
{
	public bool RestartRequired => ExitCode == 3010;

	internal static PnpDeviceActionResult FromRun(string operation, PnpUtilResult run)
	{
		return new PnpDeviceActionResult(run.Success, operation, run.ExitCode, run.Output, run.Error, run.Command);
	}

	internal static PnpDeviceActionResult Refused(string operation, string reason)
	{
		return new PnpDeviceActionResult(false, operation, -1, "", reason, "");
	}

	/// <summary>
	/// The text the result dialog shows: operation, command, exit code, a restart note when one
	/// is needed, then pnputil's output and error text.
	/// </summary>
	public string Describe()
	{
		StringBuilder text = new();
		text.AppendLine("Operation: " + Operation);
		if (Command.Length > 0)
		{
			text.AppendLine("Command: pnputil " + Command);
			text.AppendLine("Exit code: " + ExitCode);
		}

		if (RestartRequired)
		{
			text.AppendLine("Windows needs a restart to finish this change.");
		}

		if (!string.IsNullOrWhiteSpace(Output))
		{
			text.AppendLine().AppendLine(Output);
		}

		if (!string.IsNullOrWhiteSpace(Error))
		{
			text.AppendLine().AppendLine(Error);
		}

		return text.ToString().Trim();
	}
}
