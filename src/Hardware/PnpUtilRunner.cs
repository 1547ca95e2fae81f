/*
 * Runs pnputil.exe without a window and collects its standard output and error into a
 * PnpUtilResult, trimming both and recording the command as the arguments joined by spaces. An
 * exception from setup, start or waiting does not propagate; it becomes a failed result with exit
 * code -1 and the exception message as the error.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Hardware;

internal static class PnpUtilRunner
{
	public static async Task<PnpUtilResult> RunAsync(params string[] arguments)
	{
		try
		{
			using Process process = new()
			{
				StartInfo = new ProcessStartInfo
				{
					FileName = "pnputil.exe",
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					CreateNoWindow = true,
				},
			};
			foreach (string argument in arguments)
			{
				// ArgumentList passes each argument separately and quotes it as needed, so values
				// containing spaces stay whole.
				process.StartInfo.ArgumentList.Add(argument);
			}

			StringBuilder output = new();
			StringBuilder error = new();
			process.OutputDataReceived += (_, e) => { if (e.Data is not null) output.AppendLine(e.Data); };
			// A null Data marks the end of a stream, so it is skipped instead of adding an empty
			// line.
			process.ErrorDataReceived += (_, e) => { if (e.Data is not null) error.AppendLine(e.Data); };
			process.Start();
			// Asynchronous reading starts right after Start, so the output is read while the
			// process runs rather than only after it exits.
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			await process.WaitForExitAsync();
			return new PnpUtilResult(IsSuccessExitCode(process.ExitCode), process.ExitCode, output.ToString().Trim(), error.ToString().Trim(), string.Join(" ", arguments));
		}
		catch (Exception exception)
		{
			return new PnpUtilResult(false, -1, "", exception.Message, string.Join(" ", arguments));
		}
	}

	/// <summary>
	/// 0 is success and 3010 (ERROR_SUCCESS_REBOOT_REQUIRED) success that needs a restart; any
	/// other code, 259 (nothing matched or a better driver is installed) included, is a failure.
	/// </summary>
	internal static bool IsSuccessExitCode(int exitCode) => exitCode is 0 or 3010;
}
