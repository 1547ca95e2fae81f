using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Services;

/// <summary>
/// Runs sc.exe for the settings that Win32_Service cannot change (description, delayed start,
/// recovery).
/// </summary>
internal static class ScCommand
{
	/// <summary>
	/// Runs sc.exe against the target and returns its exit code (sc's Win32 error code, 0 on
	/// success) with its output; throws when sc.exe cannot be started.
	/// </summary>
	public static (int ExitCode, string Output) Run(ServiceTarget target, params string[] arguments)
	{
		using Process process = new()
		{
			StartInfo = new ProcessStartInfo
			{
				FileName = "sc.exe",
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				CreateNoWindow = true,
			},
		};
		foreach (string argument in target.ScArguments(arguments))
		{
			process.StartInfo.ArgumentList.Add(argument);
		}
		process.Start();
		// Standard error is read in the background so neither pipe can fill and stall sc.exe.
		Task<string> error = process.StandardError.ReadToEndAsync();
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return (process.ExitCode, (output + error.Result).Trim());
	}

	/// <summary>
	/// A result from sc.exe's exit code and output; sc reads back no state, so State and
	/// StartMode stay empty.
	/// </summary>
	public static ServiceOperationResult ToResult(int exitCode, string output) =>
		new(exitCode == 0, unchecked((uint)exitCode), Summarize(output), string.Empty, string.Empty);

	/// <summary>
	/// sc.exe prints "[SC] Function SUCCESS" or "[SC] Function FAILED code:" and the system
	/// message on separate lines; the summary joins the non-blank lines with spaces.
	/// </summary>
	public static string Summarize(string output) =>
		string.Join(" ", output.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0));
}
